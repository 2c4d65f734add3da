/*
 * Keeps exactly one entry of objects active and shows its name in text; NextCamera steps to the
 * next entry, wrapping from the last back to index 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraSwitch : MonoBehaviour
{
    public GameObject[] objects;
    public Text text;

    int m_CurrentActiveObject;

    void OnEnable()
    {
        text.text = objects[m_CurrentActiveObject].name;
    }

    public void NextCamera()
    {
        var index = m_CurrentActiveObject + 1 >= objects.Length ? 0 : m_CurrentActiveObject + 1;
        for (int i = 0; i < objects.Length; i++)
            objects[i].SetActive(i == index);
        m_CurrentActiveObject = index;
        text.text = objects[m_CurrentActiveObject].name;
    }

}

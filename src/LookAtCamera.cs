/*
 * Copies the main camera's rotation each frame, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtCamera : MonoBehaviour
{
    Camera cam;

    void Awake()
    {
        cam = Camera.main;
    }

    void Update()
    {
        transform.eulerAngles = cam.transform.eulerAngles;
    }
}

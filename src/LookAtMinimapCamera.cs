/*
 * Copies the rotation of the camera on the object named MinimapCamera each frame, in edit mode
 * too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtMinimapCamera : MonoBehaviour
{
    Camera minimapCamera;

    void Awake()
    {
        minimapCamera = GameObject.Find("MinimapCamera").GetComponent<Camera>();
    }

    void Update()
    {
        transform.eulerAngles = minimapCamera.transform.eulerAngles;
    }
}

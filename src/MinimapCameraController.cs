/*
 * Places this object over one of four corners chosen by a client ID, using the same 0 to 3 order
 * as CameraController.SetCamera.
 */
using UnityEngine;

public class MinimapCameraController : MonoBehaviour
{
    public Camera minimapCamera;
    void Start()
    {
        // Replaces any camera set in the inspector with the one on the object named MinimapCamera.
        minimapCamera = GameObject.Find("MinimapCamera").GetComponent<Camera>();
    }

    public void SetMinimapCamera(int clientID)
    {
        // Each ID sets x and z to plus or minus 72 and keeps the current height; other IDs only
        // log and leave the position unchanged.
        if(clientID == 0)
        {
            var camPos = gameObject.transform.position;
            camPos.x = 72f;
            camPos.z = -72f;
            transform.position = camPos;
        }
        else if(clientID == 1)
        {
            var camPos = gameObject.transform.position;
            camPos.x = -72f;
            camPos.z = -72f;
            transform.position = camPos;
        }
        else if(clientID == 2)
        {
            var camPos = gameObject.transform.position;
            camPos.x = -72f;
            camPos.z = 72f;
            transform.position = camPos;
        }
        else if(clientID == 3)
        {
            var camPos = gameObject.transform.position;
            camPos.x = 72f;
            camPos.z = 72f;
            transform.position = camPos;
        }
        else
            Debug.Log("MAJOR issue minimap camera or too many players connected");
    }

    void Update()
    {
        
    }
}

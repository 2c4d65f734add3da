/*
 * Drives the player's camera. Awake hides the HUD and switches the main camera off. SetCamera
 * later turns both on and places the view at one of four corner start poses picked by a client ID,
 * and EnableCamera unlocks edge panning. Each frame Update pans, zooms and rotates. Rotate stores
 * the current heading in facing, and Move reads it to turn screen-edge directions into world x/z
 * motion, so panning follows the view. Zoom slides the main camera along its own forward axis
 * between two distance limits.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Main camera, cached in Awake; SetCamera enables it and Zoom moves it.
    /// </summary>
    private Camera cam;

    /// <summary>
    /// Width in pixels of the band along each screen border where the mouse triggers panning.
    /// </summary>
    public float edgeSize = 30.0f;
    /// <summary>
    /// World units per second for edge panning at a pure axis heading, scaled by Time.deltaTime.
    /// </summary>
    public float panSpeed = 28.0f;
    /// <summary>
    /// Multipliers on the Mouse X and Mouse Y axis input that Rotate adds to yaw and pitch.
    /// </summary>
    public float rotationSpeedH = 10.0f;
    public float rotationSpeedV = 10.0f;
    /// <summary>
    /// Scale from scroll input to distance moved; at the default of 0, scrolling moves nothing.
    /// </summary>
    public float zoomSpeed = 0.0f;
    /// <summary>
    /// Zooming in is refused while the distance between this object and the main camera is below
    /// minZoomDist, and zooming out is refused while it is above maxZoomDist.
    /// </summary>
    public float minZoomDist = 0.0f;
    public float maxZoomDist = 0.0f;
    /// <summary>
    /// Move runs only while both flags are false; blockCamera starts true, so panning stays off
    /// until EnableCamera clears it.
    /// </summary>
    public bool dontMoveCamera = false;
    public bool blockCamera = true;

    /// <summary>
    /// Accumulated heading and tilt in degrees; pitch is negated into the x Euler angle, so moving
    /// the mouse up tilts the view upward.
    /// </summary>
    private float yaw = 0.0f;
    private float pitch = 0.0f;
    /// <summary>
    /// Camera heading in degrees as Unity reports it, from 0 up to 360, refreshed by SetCamera and
    /// Rotate and read by Move.
    /// </summary>
    private float facing = 0.0f;

    GameObject hud;

    /// <summary>
    /// Half-extents of the pan area around the world origin: x bounds world x and y bounds world z.
    /// </summary>
    public Vector2 panLimit;

    /// <summary>
    /// Start x and z chosen by SetCamera for the client.
    /// </summary>
    public float camFirstPlayerX = 0f;
    public float camFirstPlayerZ = 0f;

    /// <summary>
    /// Holds the same main camera as cam; Rotate reads its heading.
    /// </summary>
    Camera _camera;
    private void Awake()
    {
        _camera = Camera.main;
        hud = GameObject.Find("HUD");
        // The HUD stays hidden and the camera stays off until SetCamera runs.
        hud.SetActive(false);
        cam = Camera.main;

        if (cam != null)
        {
            cam.enabled = false;
        }
    }

    //Can be called with button or script
    public void EnableCamera()
    {
        dontMoveCamera = false;
        blockCamera = false;
    }

    /// <summary>
    /// Client IDs 0 to 3 each place the object at a corner, keeping its height, with a heading that
    /// looks toward the world origin. Any other ID only logs, which leaves the pose unchanged,
    /// although the HUD and the camera are still enabled.
    /// </summary>
    public void SetCamera(int clientID)
    {
        //Disable WaitingText
        Object.FindObjectOfType<Text>().enabled = false;
        
        //Enable HUD for all clients
        hud.SetActive(true);

        //Enable Camera 
        cam.enabled = true;

        //Position of all cameras are set to starting vlaues as per ClientID
        var camPos = gameObject.transform.position;
        if (clientID == 0)
        {
            camFirstPlayerX = 78f;
            camFirstPlayerZ = -77f;
            camPos.x = camFirstPlayerX;
            camPos.z = camFirstPlayerZ;
            transform.position = camPos;
            transform.eulerAngles = new Vector3(0f, -37f, 0f);
            // Unity reports eulerAngles from 0 up to 360, so a heading set as -37 reads back as
            // 323, which Move handles in its back-facing branch.
            facing = cam.transform.eulerAngles.y;
        }
        else if (clientID == 1)
        {
            camFirstPlayerX = -66f;
            camFirstPlayerZ = -72f;
            camPos.x = camFirstPlayerX;
            camPos.z = camFirstPlayerZ;
            transform.position = camPos;
            transform.eulerAngles = new Vector3(0f, 37f, 0f);
            facing = cam.transform.eulerAngles.y;
        }
        else if (clientID == 2)
        {
            camFirstPlayerX = -71f;
            camFirstPlayerZ = 74f;
            camPos.x = camFirstPlayerX;
            camPos.z = camFirstPlayerZ;
            transform.position = camPos;
            transform.eulerAngles = new Vector3(0f, 152f, 0f);
            facing = cam.transform.eulerAngles.y;
        }
        else if (clientID == 3)
        {
            camFirstPlayerX = 78f;
            camFirstPlayerZ = 77f;
            camPos.x = camFirstPlayerX;
            camPos.z = camFirstPlayerZ;
            transform.position = camPos;
            transform.eulerAngles = new Vector3(0f, -135f, 0f);
            facing = cam.transform.eulerAngles.y;
        }
        else
            Debug.Log("MAJOR Player Color Issue or too many players connected");
        // Rotation goes on from the heading set here
        yaw = transform.eulerAngles.y;
    }
    
    private void Update()
    {
        // Pan, then zoom, then rotate, so Move uses the facing that Rotate stored on the previous
        // frame.
        Move();
        Zoom();
        Rotate();
    }

    private void Rotate()
    {
        // If middle mouse button is hold down, rotation mode is active
        if (Input.GetMouseButton(2))
        {

            // Input is applied only while pitch is strictly between -131 and 44. Once pitch leaves
            // that range, from either side, the next frame sets it to 43 and applies nothing, so
            // holding the button keeps the tilt near 43.
            if (pitch > -131f && pitch < 44f)
            {
                yaw += rotationSpeedH * Input.GetAxis("Mouse X"); 
                pitch += rotationSpeedV * Input.GetAxis("Mouse Y");

                // Roll stays at zero, and facing is read back after the rotation so that panning
                // uses the new heading.
                transform.eulerAngles = new Vector3(-pitch, yaw, 0.0f);
                facing = _camera.transform.eulerAngles.y;
            }
            else
                pitch = 43f;
        }
    }

    private void Move()
    {
        // Each edge the mouse is near adds its own step, so at a corner two steps add together.
        if (dontMoveCamera == false && blockCamera == false)
        {
            var pos = transform.position;

            //Handle front-facing
            if (facing >= 0f && facing < 180f)
            {
                //RIGHT
                if (Input.mousePosition.x >= Screen.width - edgeSize)
                {
                    if (facing <= 90f)
                    {
                        // The step is shared linearly between two axes. At facing 45 both weights
                        // are 0.5, so the right edge moves +x and -z by half a step each, about
                        // 0.71 of a full step in length; facing 0 moves only +x and facing 90 only
                        // -z.
                        var facingPercentage0 = 1 - facing / 90f;
                        var facingPercentage90 = facing / 90f;
                        pos.x += panSpeed * Time.deltaTime * facingPercentage0;
                        pos.z -= panSpeed * Time.deltaTime * facingPercentage90;
                    }
                    else
                    {
                        // Weights are measured from 90 here: at facing 135 both are 0.5, so the
                        // right edge moves -x and -z by half a step each.
                        var facingPercentage90 = 1 - (facing - 90) / 90f;
                        var facingPercentage180 = (facing - 90) / 90f;
                        pos.x -= panSpeed * Time.deltaTime * facingPercentage180;
                        pos.z -= panSpeed * Time.deltaTime * facingPercentage90;
                    }
                }
                //LEFT
                if (Input.mousePosition.x <= edgeSize)
                {
                    if (facing <= 90f)
                    {
                        var facingPercentage0 = 1 - facing / 90f;
                        var facingPercentage90 = facing / 90f;
                        pos.x -= panSpeed * Time.deltaTime * facingPercentage0;
                        pos.z += panSpeed * Time.deltaTime * facingPercentage90;
                    }
                    else
                    {
                        var facingPercentage90 = 1 - (facing - 90) / 90f;
                        var facingPercentage180 = (facing - 90) / 90f;
                        pos.x += panSpeed * Time.deltaTime * facingPercentage180;
                        pos.z += panSpeed * Time.deltaTime * facingPercentage90;
                    }
                }
                //UP
                if (Input.mousePosition.y >= Screen.height - edgeSize)
                {
                    if (facing <= 90f)
                    {
                        // Up pushes along the view direction: at facing 0 that is +z, at facing 90
                        // it is +x.
                        var facingPercentage0 = 1 - facing / 90f;
                        var facingPercentage90 = facing / 90f;
                        pos.x += panSpeed * Time.deltaTime * facingPercentage90;
                        pos.z += panSpeed * Time.deltaTime * facingPercentage0;
                    }
                    else
                    {
                        var facingPercentage90 = 1 - (facing - 90) / 90f;
                        var facingPercentage180 = (facing - 90) / 90f;
                        pos.x += panSpeed * Time.deltaTime * facingPercentage90;
                        pos.z -= panSpeed * Time.deltaTime * facingPercentage180;
                    }
                }
                //DOWN
                if (Input.mousePosition.y <= edgeSize)
                {
                    if (facing <= 90f)
                    {
                        var facingPercentage0 = 1 - facing / 90f;
                        var facingPercentage90 = facing / 90f;
                        pos.x -= panSpeed * Time.deltaTime * facingPercentage90;
                        pos.z -= panSpeed * Time.deltaTime * facingPercentage0;
                    }
                    else
                    {
                        var facingPercentage90 = 1 - (facing - 90) / 90f;
                        var facingPercentage180 = (facing - 90) / 90f;
                        pos.x -= panSpeed * Time.deltaTime * facingPercentage90;
                        pos.z += panSpeed * Time.deltaTime * facingPercentage180;
                    }
                }
            }
            //Handle back-facing
            else
            {
                //RIGHT
                if (Input.mousePosition.x >= Screen.width - edgeSize)
                {
                    if (facing <= 270f)
                    {
                        // The blend restarts at 180: facing 180 puts the full right-edge step on
                        // -x, and facing 270 puts it on +z.
                        var facingPercentage180 = 1 - (facing - 180) / 90f;
                        var facingPercentage270 = (facing - 180) / 90f;
                        pos.x -= panSpeed * Time.deltaTime * facingPercentage180;
                        pos.z += panSpeed * Time.deltaTime * facingPercentage270;
                    }
                    else
                    {
                        // Weights are measured from 270: at facing 315 both are 0.5, so the right
                        // edge moves +x and +z by half a step each.
                        var facingPercentage270 = 1 - (facing - 90 - 180) / 90f;
                        var facingPercentage360 = (facing - 90 - 180) / 90f;
                        pos.x += panSpeed * Time.deltaTime * facingPercentage360;
                        pos.z += panSpeed * Time.deltaTime * facingPercentage270;
                    }
                }
                //LEFT
                if (Input.mousePosition.x <= edgeSize)
                {
                    if (facing <= 270f)
                    {
                        var facingPercentage180 = 1 - (facing - 180) / 90f;
                        var facingPercentage270 = (facing - 180) / 90f;
                        pos.x += panSpeed * Time.deltaTime * facingPercentage180;
                        pos.z -= panSpeed * Time.deltaTime * facingPercentage270;
                    }
                    else
                    {
                        var facingPercentage270 = 1 - (facing - 90 - 180) / 90f;
                        var facingPercentage360 = (facing - 90 - 180) / 90f;
                        pos.x -= panSpeed * Time.deltaTime * facingPercentage360;
                        pos.z -= panSpeed * Time.deltaTime * facingPercentage270;
                    }
                }
                //UP
                if (Input.mousePosition.y >= Screen.height - edgeSize)
                {
                    if (facing <= 270f)
                    {
                        var facingPercentage180 = 1 - (facing - 180) / 90f;
                        var facingPercentage270 = (facing - 180) / 90f;
                        pos.x -= panSpeed * Time.deltaTime * facingPercentage270;
                        pos.z -= panSpeed * Time.deltaTime * facingPercentage180;
                    }
                    else
                    {
                        var facingPercentage270 = 1 - (facing - 90 - 180) / 90f;
                        var facingPercentage360 = (facing - 90 - 180) / 90f;
                        pos.x -= panSpeed * Time.deltaTime * facingPercentage270;
                        pos.z += panSpeed * Time.deltaTime * facingPercentage360;
                    }
                }
                //DOWN
                if (Input.mousePosition.y <= edgeSize)
                {
                    if (facing <= 270f)
                    {
                        var facingPercentage180 = 1 - (facing - 180) / 90f;
                        var facingPercentage270 = (facing - 180) / 90f;
                        pos.x += panSpeed * Time.deltaTime * facingPercentage270;
                        pos.z += panSpeed * Time.deltaTime * facingPercentage180;
                    }
                    else
                    {
                        var facingPercentage270 = 1 - (facing - 90 - 180) / 90f;
                        var facingPercentage360 = (facing - 90 - 180) / 90f;
                        pos.x += panSpeed * Time.deltaTime * facingPercentage270;
                        pos.z -= panSpeed * Time.deltaTime * facingPercentage360;
                    }
                }
            }
            // Clamping runs on every enabled frame, even with the mouse away from the edges, so
            // with a zero panLimit the position stays pinned at x 0, z 0.
            pos.x = Mathf.Clamp(pos.x, -panLimit.x, panLimit.x);
            pos.z = Mathf.Clamp(pos.z, -panLimit.y, panLimit.y);
            transform.position = pos;
        }
    }

    private void Zoom()
    {
        // Mouse Scroll moves the camera along its forward axis (Zooming in/out)
        var zoomValue = Input.GetAxis("Mouse ScrollWheel");
        // The gauge for zoom is the distance between this object and the main camera.
        var tempDist = Vector3.Distance(transform.position, cam.transform.position);
        // Limits are checked before the step and the step is not trimmed, so the distance can pass
        // a limit by up to one step; only further steps in that direction are refused.
        if (tempDist < minZoomDist && zoomValue > 0.0f)
        {
            return;
        }
        if (tempDist > maxZoomDist && zoomValue < 0.0f)
        {
            return;
        }

        var camDir = cam.transform.forward;
        // Positive scroll input moves the camera forward by zoomValue times zoomSpeed, with no
        // Time.deltaTime scaling.
        cam.transform.position = cam.transform.position + camDir * (zoomValue * zoomSpeed);
    }

}

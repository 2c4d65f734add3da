using UnityEngine;

namespace UnityStandardAssets.SceneUtils
{
    // Used to move a game object of choice to mouse position when clicked
    // useful for placing spawn location and the ground or navigation target point
    public class PlaceTargetWithMouse : MonoBehaviour
    {
        // fairy dust moves off of surface normal by this amount to avoid Z fighting:
        public float surfaceOffset = 1.5f;
        // fairy dust will have this gameobject in the SendMessage( ) so that can receive messages:
        public GameObject setTargetOn;


        /// <summary>
        /// Acts only on the frame the left button goes down, not while it is held.
        /// </summary>
        void Update ()
        {          
            // on left mouse click
            if (!Input.GetMouseButtonDown(0))
                return;

            // Camera.main needs a camera tagged MainCamera. A click that hits no collider leaves
            // the object where it is. SendMessage expects the receiver to have a SetTarget method.
            RaycastHit hit;
            //Get raycast point on mouse position
            if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                return;

            // put the fairy dust on the point clicked on, offset along the surface normal
            transform.position = hit.point + hit.normal * surfaceOffset;


            //If there is a Gameobject to set
            if (setTargetOn != null)
                setTargetOn.SendMessage("SetTarget", transform);
        }
    }
}

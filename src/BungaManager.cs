/*
 * Handles clicks and hovers on this object. A click casts a ray from the main camera through the
 * mouse position and, if it hits any collider, asks the MonkeyPlayerManager found at Start to
 * create a monkey at the hit point for the local client. Hovering changes the shared cursor and
 * leaving resets it.
 */
using UnityEngine;
using Normal.Examples.Cube_Player.Scripts;

public class BungaManager : MonoBehaviour
{
    MonkeyPlayerManager monkeyPlayerManager;
    RaycastHit hit;



    // Start is called before the first frame update
    void Start()
    {
        monkeyPlayerManager = FindObjectOfType<MonkeyPlayerManager>();

    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnMouseDown()
    {
        // The monkey is placed where the ray hits, which may be a surface other than this object;
        // the owner ID comes from the RealtimeView on this object or a parent.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            monkeyPlayerManager.CreateMonkeyFromOutside(1, hit.point, GetComponentInParent<Normal.Realtime.RealtimeView>().ownerIDSelf);
    }

    void OnMouseEnter()
    {
        // Skipping the cursor change while the pointer is over UI keeps interface elements showing
        // their own cursor.
        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            CursorManager.Instance.SetCursorType(CursorManager.CursorType.CLICK);
        }
        
    }

    void OnMouseOver()
    {
            if (gameObject == null)
            {
                CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
            }
    }

    void OnMouseExit()
    {
        CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
    }


}

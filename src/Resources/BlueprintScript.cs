/*
 * Keeps this object on whatever layer-0 collider the mouse ray hits. On the first left click, it
 * has MonkeyPlayerManager paste an object at its position and rotation, then destroys itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Resources {
    public class BlueprintScript : MonoBehaviour {
        RaycastHit hit;
        Vector3 movePoint;
        private Camera _camera;

        void Awake() {
            _camera = Camera.main;
        }

        void Start() {
            if (Physics.Raycast(_camera.ScreenPointToRay(Input.mousePosition), out hit, 500, 1)) {
                transform.position = hit.point;
            }
        }

        void Update() {

            // Rays reach 500 units and mask 1 tests layer 0 only; a miss leaves the last position,
            // which a click then uses.
            if (Physics.Raycast(_camera.ScreenPointToRay(Input.mousePosition), out hit, 500, 1)) {
                transform.position = hit.point;
            }

            if (Input.GetMouseButtonDown(0)) {
                Normal.Examples.Cube_Player.Scripts.MonkeyPlayerManager.instance.PasteObject(transform.position, transform.rotation);

                Destroy(gameObject);
            }
        }
    }
}

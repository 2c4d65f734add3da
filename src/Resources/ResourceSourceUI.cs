/*
 * Shows popUpPanel while the mouse is over this object's collider and hides it when the mouse
 * leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Resources {
    public class ResourceSourceUI : MonoBehaviour {
        public GameObject popUpPanel;
        public ResourceSource resource;
        void OnMouseEnter() {
            // Entering while the pointer is over UI does not show the panel.
            if (!EventSystem.current.IsPointerOverGameObject())
                popUpPanel.SetActive(true);
        }

        private void OnMouseExit() {
            popUpPanel.SetActive(false);
        }

        public void OnResourceQuantityChange() {
            
        }
    }

}

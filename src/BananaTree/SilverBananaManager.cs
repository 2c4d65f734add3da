using Normal.Examples.Cube_Player.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BananaTree {
    /// <summary>
    /// Sets cursor 5 over the silver bananas of the tree this object belongs to.
    /// </summary>
    public class SilverBananaManager : MonoBehaviour {
        SilverBananaTreeManager bananaTreeManager;

        private void Awake() {
            bananaTreeManager = GetComponentInParent<SilverBananaTreeManager>();
        }
        private void OnMouseEnter() {
            if (!EventSystem.current.IsPointerOverGameObject())
                CursorManager.Instance.SetCursorType(5);
        }
        /// <summary>
        /// Runs every frame while hovering, so depletion resets the cursor without leaving and
        /// re-entering.
        /// </summary>
        private void OnMouseOver() {
            if (bananaTreeManager.bananaCount <= 0) {
                CursorManager.Instance.SetCursorType(0);
            }

            if (bananaTreeManager.bananaCount <= 0 && bananaTreeManager.woodCount <= 0) {
                CursorManager.Instance.SetCursorType(0);
            }
        }
        private void OnMouseExit() {
            CursorManager.Instance.SetCursorType(0);
        }
    }
}

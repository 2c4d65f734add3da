/*
 * Sets the cursor while the mouse is over a red tree's wood, reading the RedBananaTreeManager on
 * this object or a parent. Entering picks the wood cursor only while wood remains and the pointer
 * is not over UI. Staying over the collider resets to the default once wood runs out, and leaving
 * always resets it.
 */
using Normal.Examples.Cube_Player.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BananaTree {
    /// <summary>
    /// Wood cursor for red trees. Reads the RedBananaTreeManager of the tree this object belongs
    /// to.
    /// </summary>
    public class RedTreeWoodManager : MonoBehaviour {
        RedBananaTreeManager bananaTreeManager;

        private void Awake() {
            bananaTreeManager = GetComponentInParent<RedBananaTreeManager>();
        }

        private void OnMouseEnter() {

            // Checked before the UI test, so an empty tree shows the default cursor even when
            // entered over UI.
            if (bananaTreeManager.woodCount <= 0) {
                CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
                return;
            }

            if (!EventSystem.current.IsPointerOverGameObject())
                CursorManager.Instance.SetCursorType(CursorManager.CursorType.WOOD);
        }
        private void OnMouseOver() {
            if (bananaTreeManager.woodCount <= 0) {
                CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
            }
            if (bananaTreeManager.bananaCount <= 0 && bananaTreeManager.woodCount <= 0) {
                CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
            }
        }
        private void OnMouseExit() {
            CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
        }
    }
}

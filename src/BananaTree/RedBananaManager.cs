/*
 * Changes the cursor over a red tree's bananas from the counts in the RedBananaTreeManager on this
 * object or a parent. Entering asks for the red bananas cursor unless the pointer is over UI. Each
 * frame over an emptied tree resets to the default cursor, as does leaving.
 */
using Normal.Examples.Cube_Player.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BananaTree {
    /// <summary>
    /// Sets the red bananas cursor over the red bananas of the tree this object belongs to.
    /// </summary>
    public class RedBananaManager : MonoBehaviour {
        RedBananaTreeManager bananaTreeManager;

        private void Awake() {
            bananaTreeManager = GetComponentInParent<RedBananaTreeManager>();
        }
        private void OnMouseEnter() {
            // Counts are not checked here, so on an empty tree the next OnMouseOver call replaces
            // this cursor.
            if (!EventSystem.current.IsPointerOverGameObject())
                CursorManager.Instance.SetCursorType(CursorManager.CursorType.RED_BANANAS);
        }
        private void OnMouseOver() {
            if (bananaTreeManager.bananaCount <= 0) {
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

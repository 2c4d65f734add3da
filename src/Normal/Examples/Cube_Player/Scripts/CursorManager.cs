using UnityEngine;

namespace Normal.Examples.Cube_Player.Scripts
{
    /// <summary>
    /// Scene-wide cursor switcher. Hover handlers pass the CursorType of what is under the mouse.
    /// </summary>
    public class CursorManager : MonoBehaviour
    {
        public static CursorManager Instance;

        public enum CursorType
        {
            CURSOR = 0,
            BANANAS = 1,
            WOOD = 2,
            STONE = 3,
            RED_BANANAS = 4,
            SILVER_BANANAS = 5,
            CLICK = 6,
            ATTACK = 7
        }

        // One texture per cursor type, indexed by the type's number
        public Texture2D[] cursors = new Texture2D[8];

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// A type without a texture sets none, which is the system's default cursor.
        /// </summary>
        public void SetCursorType(CursorType type)
        {
            Texture2D texture = null;
            if ((int)type >= 0 && (int)type < cursors.Length)
                texture = cursors[(int)type];

            Cursor.SetCursor(texture, Vector2.zero, CursorMode.Auto);
        }
    }
}

// Part of the stand-in for the engine API: Input (set from outside for the next frame), KeyCode, Cursor, Screen.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pending = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), lastFrame = new HashSet<KeyCode>();
        static Dictionary<string, float> pendingAxes = new Dictionary<string, float>(), axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        // Stand-in extensions: input for the next frame (press) or until released (hold).
        public static void PressMouseButton(int button) => PressKey(KeyCode.Mouse0 + button);
        public static void HoldMouseButton(int button, bool held) => HoldKey(KeyCode.Mouse0 + button, held);
        public static void PressKey(KeyCode key) => pending.Add(key);
        public static void HoldKey(KeyCode key, bool isHeld) { if (isHeld) held.Add(key); else held.Remove(key); }
        public static void SetAxis(string axis, float value) => pendingAxes[axis] = value;

        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        /// <summary>
        /// An axis name that was never set for this frame gives 0 here, whereas Unity throws for an
        /// axis that is not set up in the input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

        internal static void BeginFrame()
        {
            down = new HashSet<KeyCode>(pending);
            pending.Clear();
            var now = new HashSet<KeyCode>(held);
            now.UnionWith(down);
            foreach (var k in now) if (!lastFrame.Contains(k)) down.Add(k);
            lastFrame = now;
            axes = pendingAxes;
            pendingAxes = new Dictionary<string, float>();
            EventSystem.pointerOverThisFrame = EventSystem.pointerOverNextFrame;
            EventSystem.pointerOverNextFrame = false;
        }

        internal static void EndFrame()
        {
            down.Clear();
            axes.Clear();
            EventSystem.pointerOverThisFrame = false;
        }

        internal static void Clear()
        {
            held.Clear(); pending.Clear(); down.Clear(); lastFrame.Clear();
            pendingAxes.Clear(); axes.Clear();
            mousePosition = Vector3.zero;
            EventSystem.pointerOverThisFrame = EventSystem.pointerOverNextFrame = false;
        }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        // Stand-in extension: the texture last passed to SetCursor.
        public static Texture2D current { get; internal set; }
        /// <summary>
        /// Only the texture is recorded; the hotspot and cursor mode are ignored.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => current = texture;
    }

    public static class Screen
    {
        /// <summary>
        /// Unlike Unity, which reports the current window or display size, this stub always returns
        /// 1280 by 720.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }
}

// Stands in for the Unity engine (Input and KeyCode). Not in Unity: the host presses keys with SetKey/SetMouseButton and points with SetPointer.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keys and mouse buttons as the host set them, latched once a frame: GetKeyDown is true in the first
    /// frame a key is held, GetKeyUp in the first frame it no longer is.</summary>
    public class Input
    {
        static readonly HashSet<KeyCode> hostKeys = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();
        static readonly bool[] hostButtons = new bool[3], buttons = new bool[3], buttonsBefore = new bool[3];

        public static void SetKey(KeyCode key, bool down) { if (down) hostKeys.Add(key); else hostKeys.Remove(key); }
        public static void SetMouseButton(int button, bool down) { if ((uint)button < 3) hostButtons[button] = down; }
        /// <summary>Not in Unity: where the pointer is, in world units (no screen is drawn); null when it points at nothing.</summary>
        public static void SetPointer(Vector2? worldPoint) { pointer = worldPoint; }
        internal static Vector2? pointer;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && heldBefore.Contains(key);
        public static bool GetMouseButton(int button) => (uint)button < 3 && buttons[button];
        public static bool GetMouseButtonDown(int button) => (uint)button < 3 && buttons[button] && !buttonsBefore[button];
        public static bool GetMouseButtonUp(int button) => (uint)button < 3 && !buttons[button] && buttonsBefore[button];

        internal static void Latch()
        {
            heldBefore.Clear(); heldBefore.UnionWith(held);
            held.Clear(); held.UnionWith(hostKeys);
            buttons.CopyTo(buttonsBefore, 0);
            hostButtons.CopyTo(buttons, 0);
        }

        internal static void Clear()
        {
            hostKeys.Clear(); held.Clear(); heldBefore.Clear(); pointer = null;
            System.Array.Clear(hostButtons); System.Array.Clear(buttons); System.Array.Clear(buttonsBefore);
        }
    }

    /// <summary>Unity's key codes (the usual keyboard keys and mouse buttons), with Unity's values.</summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }
}

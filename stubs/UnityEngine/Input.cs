// Stand-in for the Unity engine: keyboard and mouse state, set by the player through stand-in setters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27, Mouse0 = 323 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        // ---- stand-in setters (not Unity API) ----
        /// <summary>Stand-in only: presses or releases a key. GetKeyDown is true until the end of the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_Held.Add(key)) s_Down.Add(key);
            else if (!pressed) s_Held.Remove(key);
        }
        /// <summary>Stand-in only: moves the mouse (screen pixels) and presses or releases the left button.</summary>
        public static void SetMouse(Vector3 position, bool pressed)
        {
            mousePosition = position;
            SetKey(KeyCode.Mouse0, pressed);
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
        }
        internal static void ResetInput()
        {
            s_Held.Clear(); s_Down.Clear();
            mousePosition = Vector3.zero;
        }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
    }
}

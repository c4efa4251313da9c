// Stand-in for the engine's Input, fed by the host (EngineHost.PressKey / SetMouse): a pressed key
// is down (GetKeyDown and GetKey) during the next frame only; the mouse state holds until changed,
// and button down/up come from its change between frames. No touches, no axes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool pendingHeld, held, wasHeld;
        internal static Vector3 pendingMouse, mouse;

        // Called by EngineHost at the start of each frame.
        internal static void Latch()
        {
            keysDown = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();
            wasHeld = held;
            held = pendingHeld;
            mouse = pendingMouse;
        }

        internal static void Clear()
        {
            pendingKeys = new HashSet<KeyCode>();
            keysDown = new HashSet<KeyCode>();
            pendingHeld = held = wasHeld = false;
            pendingMouse = mouse = Vector3.zero;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            if (key == KeyCode.Mouse0) return GetMouseButtonDown(0);
            return keysDown.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            if (key == KeyCode.Mouse0) return GetMouseButton(0);
            return keysDown.Contains(key);
        }

        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }

        public static Vector3 mousePosition { get { return mouse; } }

        public static float GetAxis(string axisName) { return 0f; }

        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index)
        {
            throw new IndexOutOfRangeException("No touches here (touchCount is 0)");
        }
    }
}

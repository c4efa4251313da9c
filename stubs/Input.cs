// Stand-in for the engine's Input, fed by the host (EngineHost.PressKey / SetMouse): a pressed key
// is down (GetKeyDown) during the next frame only; the mouse state holds until changed, and
// button down/up come from its change between frames. No touches, no axes.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27, Space = 32,
        A = 97, D = 100, P = 112, R = 114, S = 115, W = 119,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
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

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }

        public static Vector3 mousePosition { get { return mouse; } }

        public static float GetAxis(string axisName) { return 0f; }
    }
}

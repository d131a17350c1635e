// Stand-in for the Unity engine: keyboard, mouse and touch input, set by the host between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _pendingDown = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _pendingUp = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Always 0 and an empty array, so no touch ever arrives; Unity reports touches on touch
        /// devices.
        /// </summary>
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];

        // A press or release shows as Down/Up in the next frame, even if both happen between two frames.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && _held.Add(key))
            {
                _pendingDown.Add(key);
            }
            else if (!down && _held.Remove(key))
            {
                _pendingUp.Add(key);
            }
        }

        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        internal static void NextFrame()
        {
            _down = _pendingDown;
            _up = _pendingUp;
            _pendingDown = new HashSet<KeyCode>();
            _pendingUp = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            _held.Clear();
            _pendingDown.Clear();
            _pendingUp.Clear();
            _down.Clear();
            _up.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended
    }

    public struct Touch
    {
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    // The keys the game reads, by the engine's numbers.
    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        F = 102,
        LeftControl = 306,
        Mouse0 = 323
    }
}

// Stand-in for Unity's UnityEngine.Input on a phone: touches and keys that the player sets for one frame
// (SetTouches, SetKeyDown, SetKeyUp); there is no mouse, so no mouse button is ever down.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        /// <summary>The touches of the next frame only.</summary>
        public static void SetTouches(params Touch[] touches) { current = (Touch[])touches.Clone(); }
        /// <summary>The key goes down in the next frame only.</summary>
        public static void SetKeyDown(KeyCode key) { down.Add(key); }
        /// <summary>The key goes up in the next frame only.</summary>
        public static void SetKeyUp(KeyCode key) { up.Add(key); }

        internal static void Clear()
        {
            current = new Touch[0];
            down.Clear();
            up.Clear();
        }

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }
}

// Stand-in for Unity's Input: the touches and released keys the host gives for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>
    /// Only these keys exist here, while Unity's KeyCode has many more; these keep Unity's numbers.
    /// </summary>
    public enum KeyCode { Space = 32, D = 100, F = 102, G, H, J = 106, U = 117 }

    public static class Input
    {
        static Touch[] current = new Touch[0];
        static HashSet<KeyCode> released = new HashSet<KeyCode>();

        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];

        /// <summary>Follows the first touch, and stays where it was last.</summary>
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyUp(KeyCode key) => released.Contains(key);

        internal static void BeginFrame(Touch[] touches, HashSet<KeyCode> keysUp)
        {
            current = touches;
            released = keysUp;
            if (touches.Length > 0) mousePosition = touches[0].position;
        }

        internal static void Reset()
        {
            current = new Touch[0];
            released = new HashSet<KeyCode>();
            mousePosition = Vector3.zero;
        }
    }
}

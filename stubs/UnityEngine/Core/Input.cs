// Stand-in for Unity's Input: the touches and released keys the host gives for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];
        static HashSet<KeyCode> released = new HashSet<KeyCode>();

        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];
        public static Touch[] touches => (Touch[])current.Clone();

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

// Stand-in for Unity: Input with no keyboard, mouse or touch screen attached.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Answers as if nothing were attached: no touches, and no key ever goes down or up.
    /// </summary>
    public static class Input
    {
        public static int touchCount
        {
            get { return 0; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        Alpha1 = 49,
        Alpha2 = 50,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        I = 105,
        J = 106,
        K = 107,
        S = 115,
        W = 119,
        F1 = 282
    }
}

// Part of the Unity engine stand-in (stubs/UnityEngine): Input. No keyboard, mouse or touch here:
// nothing is ever pressed, touchCount is 0, axes are 0.
using System;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Canceled = 4,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        A = 97, D = 100, S = 115, W = 119,
    }

    public static class Input
    {
        static readonly Touch[] s_NoTouches = new Touch[0];

        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return s_NoTouches; } }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }

        public static bool GetKey(KeyCode key) { return false; }

        /// <summary>
        /// Any name gives 0; Unity throws for an axis not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
    }
}

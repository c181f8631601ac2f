// Stands in for the engine's input (Input, Touch, TouchPhase, KeyCode); the host sets what is pressed.
using System;

namespace UnityEngine
{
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
        Escape = 27
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly bool[] Held = new bool[3];
        private static readonly bool[] Down = new bool[3];
        private static readonly bool[] Up = new bool[3];

        // Host-set state: the pointer, the scroll of this frame, the touches (when touchSupported).
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool touchSupported { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetMouseButton(int button) { return Held[button]; }
        public static bool GetMouseButtonDown(int button) { return Down[button]; }
        public static bool GetMouseButtonUp(int button) { return Up[button]; }
        // No keyboard: the host presses no keys.
        public static bool GetKeyDown(KeyCode key) { return false; }

        // Host: the button goes down this frame and stays held.
        public static void PressMouse(int button)
        {
            Down[button] = Held[button] = true;
        }

        // Host: the button comes up this frame.
        public static void ReleaseMouse(int button)
        {
            Held[button] = false;
            Up[button] = true;
        }

        // Host: after each frame, clears what lasts one frame (downs, ups, scroll).
        public static void EndFrame()
        {
            Array.Clear(Down);
            Array.Clear(Up);
            mouseScrollDelta = Vector2.zero;
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): time, input, screen, application, logging and the
// keyboard, fed by the start through Engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime
        {
            get { return Engine.FrameTime; }
        }

        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768 here, while Unity reports the actual screen or window size.
        /// </summary>
        public static int width
        {
            get { return 1024; }
        }

        public static int height
        {
            get { return 768; }
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        Android = 11
    }

    public static class Input
    {
        // Unity's default sensitivity of the "Mouse X"/"Mouse Y" axes.
        private const float MouseSensitivity = 0.1f;

        private static Vector3 nextPosition;
        private static bool nextHeld;
        private static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        private static Vector3 position;
        private static Vector3 previousPosition;
        private static bool held;
        private static bool down;
        private static bool up;
        private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition
        {
            get { return position; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 is tracked, so other buttons always give false here; Unity also
            // reports the right and middle buttons.
            return button == 0 && down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X":
                    return (position.x - previousPosition.x) * MouseSensitivity;
                case "Mouse Y":
                    return (position.y - previousPosition.y) * MouseSensitivity;
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        internal static void Set(Vector3 mouse, bool buttonHeld)
        {
            nextPosition = mouse;
            nextHeld = buttonHeld;
        }

        internal static void Press(KeyCode key)
        {
            nextKeys.Add(key);
        }

        // What the start set since the last frame becomes this frame's state.
        internal static void NextFrame()
        {
            previousPosition = position;
            position = nextPosition;
            down = nextHeld && !held;
            up = !nextHeld && held;
            held = nextHeld;
            keysDown = nextKeys;
            nextKeys = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            nextPosition = position = previousPosition = Vector3.zero;
            nextHeld = held = down = up = false;
            nextKeys.Clear();
            keysDown.Clear();
        }
    }

    public enum TouchScreenKeyboardType
    {
        URL = 3
    }

    public sealed class TouchScreenKeyboard
    {
        private TouchScreenKeyboard(string text)
        {
            this.text = text;
        }

        public string text { get; internal set; }

        public bool done { get; internal set; }

        // The player can't cancel it here: the start only types and closes it.
        public bool wasCanceled
        {
            get { return false; }
        }

        // The start fills the text of the open keyboard when the player types.
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            var keyboard = new TouchScreenKeyboard(text);
            Engine.Keyboard = keyboard;
            return keyboard;
        }
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            // Always WindowsPlayer in this stub; Unity reports the platform actually running.
            get { return RuntimePlatform.WindowsPlayer; }
        }

        public static void LoadLevel(string name)
        {
            Engine.LoadLevel(name);
        }

        public static void OpenURL(string url)
        {
            // The URL is only printed here; Unity opens it with the system's browser or handler.
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}

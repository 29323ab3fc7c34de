// A plain stand-in for the Unity engine (not the engine itself): input that the host sets, the
// screen, time, player prefs kept in memory, the application and the log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode { Joystick1Button6 = 356 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<string> buttonsDown = new HashSet<string>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<int> mouseDown = new HashSet<int>(), mouseUp = new HashSet<int>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Touch[] touchList = new Touch[0];
        internal static string[] joysticks = new string[0];
        internal static Vector3 mouse;

        /// <summary>
        /// A button or axis name that is not set up reads as false or 0 in this stub, unlike Unity,
        /// which throws an ArgumentException.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
        public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => mouseUp.Contains(button);
        public static Vector3 mousePosition => mouse;
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static string[] GetJoystickNames() => (string[])joysticks.Clone();

        internal static void endFrame()
        {
            buttonsDown.Clear();
            keysDown.Clear();
            mouseDown.Clear();
            mouseUp.Clear();
        }

        internal static void reset()
        {
            endFrame();
            axes.Clear();
            touchList = new Touch[0];
            joysticks = new string[0];
            mouse = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed at 1024 by 768 unless the host sets them; Unity reports the real window
        /// size.
        /// </summary>
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }

    public static class Time
    {
        internal static double exactTime;
        public static float deltaTime { get; internal set; }
        public static float time => (float)exactTime;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Prefs live only in memory for the process, and Reset clears them; Unity writes them to
        /// disk, so they outlive the run.
        /// </summary>
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key) => values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static float GetFloat(string key) => values.TryGetValue(key, out var v) && v is float f ? f : 0;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>By default a folder of its own under the system's temporary folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                    dataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unity-stand-in", Environment.ProcessId.ToString())).FullName;
                return dataPath;
            }
            set => dataPath = value;
        }

        /// <summary>The level last asked for; the stand-in loads no level.</summary>
        public static string loadedLevelName { get; private set; }

        public static void LoadLevel(string name) => loadedLevelName = name;

        internal static void reset()
        {
            dataPath = null;
            loadedLevelName = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }
}

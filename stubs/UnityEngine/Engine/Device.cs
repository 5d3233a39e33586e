// Stand-in for the Unity engine: Input (state set by the host or a test), Touch, KeyCode, SystemInfo, GUIUtility, Gizmos, Handheld, QualitySettings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds input state that the host or a test sets through SetKey, SetMouseButton and
    /// SetTouches, stamping each press with the frame it counts for, which the Down queries compare
    /// with Time.frameCount; device facts are settable properties.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Tab = 9, Plus = 43, Minus = 45,
        Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54,
        KeypadMinus = 269, KeypadPlus = 270,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> s_downFrame = new Dictionary<KeyCode, int>();
        static readonly bool[] s_button = new bool[3];
        static readonly int[] s_buttonDown = { -1, -1, -1 };
        static Touch[] s_touches = new Touch[0];
        static int s_anyDownFrame = -1;

        // A change made between frames counts for the next frame; one made during a frame counts for that frame.
        static int EventFrame { get { return EngineLoop.InFrame ? Time.frameCount : Time.frameCount + 1; } }

        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down == s_held.Contains(key)) return;
            if (down) { s_held.Add(key); s_downFrame[key] = s_anyDownFrame = EventFrame; }
            else s_held.Remove(key);
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (s_button[button] == down) return;
            s_button[button] = down;
            if (down) s_buttonDown[button] = s_anyDownFrame = EventFrame;
        }

        public static void SetMouse(Vector3 position, int button, bool down) { mousePosition = position; SetMouseButton(button, down); }
        public static void SetTouches(params Touch[] touches) { s_touches = touches ?? new Touch[0]; }


        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_downFrame.TryGetValue(key, out int f) && f == Time.frameCount; }
        public static bool GetMouseButtonDown(int button) { return s_buttonDown[button] == Time.frameCount; }
        public static bool anyKeyDown { get { return s_anyDownFrame == Time.frameCount; } }

        public static int touchCount { get { return s_touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_touches[index]; }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        static readonly object s_lock = new object();
        static string s_idPath, s_id;

        // One GUID per data folder, kept in a file beside the saves.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device_id");
                lock (s_lock)
                {
                    if (path == s_idPath) return s_id;
                    string id = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
                    if (id.Length == 0) { id = Guid.NewGuid().ToString("N"); File.WriteAllText(path, id); }
                    s_idPath = path; s_id = id;
                    return id;
                }
            }
        }

        public static string deviceModel { get; set; } = "Stand-in Device";
        public static string deviceName { get; set; } = Environment.MachineName;
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Handheld
    {
        public static int vibrationCount { get; private set; }
        /// <summary>
        /// Counts calls instead of vibrating the device as Unity does.
        /// </summary>
        public static void Vibrate() { vibrationCount++; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}

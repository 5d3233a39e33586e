// Stand-in for the Unity engine: UnityEngine.Application (paths the host or a test sets, platform, log event, Quit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, Russian = 30, Chinese = 6, ChineseSimplified = 40, ChineseTraditional = 41, German = 15, French = 14, Spanish = 34, Unknown = 43 }

    public static class Application
    {
        static string s_dataRoot = Path.Combine(Directory.GetCurrentDirectory(), "save");

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        // A handler that throws does not stop the others, and its exception is not reported again (as in the engine).
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            foreach (LogCallback handler in Handlers(logMessageReceived).Concat(Handlers(logMessageReceivedThreaded)))
            {
                try { handler(condition, stackTrace, type); }
                catch (Exception) { }
            }
        }

        static IEnumerable<LogCallback> Handlers(LogCallback d)
        {
            return d == null ? Enumerable.Empty<LogCallback>() : d.GetInvocationList().Cast<LogCallback>();
        }

        /// <summary>The folder under which persistentDataPath and temporaryCachePath live (set by the host or a test).</summary>
        public static string DataRoot
        {
            get { return s_dataRoot; }
            set { s_dataRoot = Path.GetFullPath(value); }
        }

        public static string persistentDataPath { get { return Ensure(Path.Combine(s_dataRoot, "persistent")); } }
        public static string temporaryCachePath { get { return Ensure(Path.Combine(s_dataRoot, "cache")); } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        static string Ensure(string dir) { Directory.CreateDirectory(dir); return dir; }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// isEditor is fixed at false, and isPlaying (54) and isFocused (55) are fixed at true in
        /// this stub. In Unity these depend on whether the game runs in the editor, is in play
        /// mode, and has focus.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static string identifier { get; set; } = "com.matchgame.town";
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "MatchGame";
        public static int targetFrameRate { get { return EngineLoop.TargetFrameRate; } set { EngineLoop.TargetFrameRate = value; } }

        /// <summary>
        /// This stub only logs the URL through Debug.Log, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { EngineLoop.Quit(); }
        /// <summary>
        /// The exit code is ignored in this stub, unlike Unity, which hands it to the process on
        /// platforms that support one.
        /// </summary>
        public static void Quit(int exitCode) { EngineLoop.Quit(); }
    }
}

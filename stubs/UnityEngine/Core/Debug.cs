// Stand-in for the Unity engine: UnityEngine.Debug and its logger; messages go to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public void Log(object message) { Debug.Log(message); }
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();

        /// <summary>The host's switch: report every message even while the game has logging switched off.</summary>
        public static bool ShowAllLogs;

        // An exception a script did not catch: the engine reports it whatever the logger's switch says.
        internal static void ReportUncaught(Exception e)
        {
            Application.RaiseLog(e.GetType().Name + ": " + e.Message, e.ToString(), LogType.Exception);
        }

        static void Send(LogType type, object message, Exception e = null)
        {
            if (!ShowAllLogs && (!unityLogger.logEnabled || (type != LogType.Exception && type > unityLogger.filterLogType))) return;
            string text = e != null ? e.GetType().Name + ": " + e.Message : (message == null ? "Null" : message.ToString());
            Application.RaiseLog(text, e != null ? e.ToString() : Environment.StackTrace, type);
        }

        public static void Log(object message) { Send(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored here and in the other overloads that take one, unlike
        /// Unity, which links the console message to it.
        /// </summary>
        public static void Log(object message, Object context) { Send(LogType.Log, message); }
        public static void LogWarning(object message) { Send(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Send(LogType.Warning, message); }
        public static void LogError(object message) { Send(LogType.Error, message); }
        public static void LogError(object message, Object context) { Send(LogType.Error, message); }
        public static void LogException(Exception exception) { Send(LogType.Exception, null, exception); }
        public static void LogException(Exception exception, Object context) { Send(LogType.Exception, null, exception); }
        public static void Assert(bool condition) { if (!condition) Send(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Send(LogType.Assert, message); }
        /// <summary>
        /// Both DrawLine overloads draw nothing in this stub, unlike Unity, which draws the line in
        /// the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }
}

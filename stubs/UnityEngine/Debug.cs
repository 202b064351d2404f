// Stand-in for the Unity engine (not the engine): console logging, the logger interface and Application.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public interface ILogger
    {
        void Log(LogType logType, string tag, object message);
    }

    /// <summary>Each message is written to the console and raised through Application.logMessageReceivedThreaded.</summary>
    public static class Debug
    {
        sealed class Logger : ILogger
        {
            public void Log(LogType logType, string tag, object message)
            {
                Write(logType, tag + ": " + message, "");
            }
        }

        static readonly ILogger s_logger = new Logger();

        public static ILogger unityLogger { get { return s_logger; } }

        public static void Log(object message) { Write(LogType.Log, message, ""); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), ""); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogError(object message) { Write(LogType.Error, message, ""); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), ""); }
        /// <summary>
        /// Internal here, so callers outside the assembly cannot use it, while Unity's
        /// Debug.LogException is public.
        /// </summary>
        internal static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }

        static void Write(LogType type, object message, string stackTrace)
        {
            if (type == LogType.Error && stackTrace == "") stackTrace = Environment.StackTrace;
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>
        /// Always true here; in Unity it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// A fixed value here; Unity returns the version set in the project's Player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        public static string persistentDataPath { get { return EngineHost.DataFolder; } }

        /// <summary>Only records the request; the process keeps running.</summary>
        public static void Quit() { quitRequested = true; }

        internal static bool quitRequested { get; private set; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            quitRequested = false;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            logMessageReceivedThreaded = null;
        }
    }
}

/*
 * Sends tagged, timestamped, optionally colored messages to Unity's logger. Tag, TagColor and the
 * Color methods return the same instance so calls chain, e.g. ColorRed().Log(...). Each log method
 * checks the shared static level and then calls dPrint. dPrint formats the arguments, drops
 * messages from threads other than the one that initialized the class, adds a time prefix and
 * color, and logs with the cached tag.
 */
using System.Diagnostics;

namespace DebugUtils {
    public class DebugHelper {
        /// <summary>
        /// One-shot message color: dPrint applies it to the next printed message and then resets it
        /// to clear, so it does not carry over.
        /// </summary>
        UnityEngine.Color c = UnityEngine.Color.clear;
        UnityEngine.Color tagC = UnityEngine.Color.clear;
        string tag = "NoTag";

        /// <summary>
        /// Cached tag text, built lazily by tagFmt; Tag and TagColor null it whenever the tag or
        /// its color changes.
        /// </summary>
        string _tagFmt;
        string tagFmt
        {
            get
            {
                if (_tagFmt == null)
                {
                    if (tagC == UnityEngine.Color.clear)
                    {
                        _tagFmt = tag;
                    }
                    else
                    {
                        // ToHtmlStringRGB gives six hex digits without alpha, so a red tag color
                        // yields <color=#FF0000>tag</color>.
                        _tagFmt = "<color=#" + UnityEngine.ColorUtility.ToHtmlStringRGB(tagC) + ">" + tag + "</color>";
                    }
                }
                return _tagFmt;
            }
        }

        public DebugHelper TagColor(UnityEngine.Color _c)
        {
            if (tagC != _c) {
                tagC = _c;
                _tagFmt = null;
            }
            return this;
        }

        public DebugHelper ColorCust(UnityEngine.Color _c) {
            c = _c;
            return this;
        }
        public DebugHelper ColorRed() {
            return ColorCust(UnityEngine.Color.red);
        }
        public DebugHelper ColorGreen() {
            return ColorCust(UnityEngine.Color.green);
        }
        public DebugHelper ColorYellow() {
            return ColorCust(UnityEngine.Color.yellow);
        }
        public DebugHelper ColorMagenta() {
            return ColorCust(UnityEngine.Color.magenta);
        }
        public DebugHelper ColorBlue() {
            return ColorCust(UnityEngine.Color.blue);
        }
        public DebugHelper Tag(string _tag) {
            if (_tag != null && tag != _tag) {
                tag = _tag;
                _tagFmt = null;
            }
            return this;
        }

        /// <summary>
        /// Read once at static initialization, so it holds the ID of the thread that first used
        /// this class.
        /// </summary>
        static readonly int LimitThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

        public enum DebugLevel
        {
            None,
            Exception,
            Error,
            Assert,
            Warning,
            Log,
            All
        }

        /// <summary>
        /// Shared by all instances. A message prints only when level is at or above its own type in
        /// enum order, so Warning allows LogE, Assert and LogW but suppresses Log.
        /// </summary>
        public static DebugLevel level = DebugLevel.All;

        /// <summary>
        /// Calls to Log and LogW are removed at compile time unless LogicDebug is defined, and
        /// Assert likewise depends on UNITY_ASSERTIONS; LogE is always kept.
        /// </summary>
        [Conditional("LogicDebug")]
        public void Log(string message, params object[] args)
        {
            if (level < DebugLevel.Log) return;
            dPrint(UnityEngine.LogType.Log, message, args);
        }

        [Conditional("LogicDebug")]
        public void LogW(string message, params object[] args)
        {
            if (level < DebugLevel.Warning) return;
            dPrint(UnityEngine.LogType.Warning, message, args);
        }

        [Conditional("UNITY_ASSERTIONS")]
        public void Assert(bool condition, string message, params object[] args)
        {
            if (condition) return;
            if (level < DebugLevel.Assert) return;
            dPrint(UnityEngine.LogType.Assert, message, args);
        }

        public void LogE(string message, params object[] args)
        {
            if (level < DebugLevel.Error) return;
            dPrint(UnityEngine.LogType.Error, message, args);
        }

        void dPrint(UnityEngine.LogType t,string message,params object[] args) {
            // With no arguments the message skips string.Format, so literal braces in it stay
            // intact.
            string s = args.Length == 0 ? message : string.Format(message, args);
            if (LimitThreadId != 0 && LimitThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId) return;
            // Prefixes seconds since startup to two decimals, e.g. 12.345 becomes [12.35].
            s = string.Format("[{0:F2}]{1}", UnityEngine.Time.realtimeSinceStartup, s);
            if (c != UnityEngine.Color.clear)
            {
                s = "<color=#" + UnityEngine.ColorUtility.ToHtmlStringRGB(c) + ">" + s + "</color>";
                c = UnityEngine.Color.clear;
            }
            UnityEngine.Debug.unityLogger.Log(t, tagFmt, s);
        }
    }
}

/*
 * Routes the app's logging. Init starts a log file writer, hooks Unity's threaded log callback and
 * records device details, and Release undoes both. Tagged Log, LogW and LogE calls go through one
 * shared helper. Each message Unity reports passes through ProcessExceptionReport, which shows
 * errors and exceptions on screen and hands every message to WriteToFile.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

using DebugUtils;
using System.Diagnostics;


public class ADebug
{
    private static LogWriter logWriter;
    private static DebugHelper _aDebugHelper;
    /// <summary>
    /// Created on first use, then reused by every Log, LogW and LogE call, each of which retags it
    /// before logging.
    /// </summary>
    private static DebugHelper ADebugHelper
    {
        get
        {
            if (_aDebugHelper == null)
            {
                _aDebugHelper = new DebugHelper();
            }
            return _aDebugHelper;
        }
    }

    public static void Init()
    {
        DebugToScreen.Instance.RegisterHandler();
        logWriter = new LogWriter();
        // Subscribed after logWriter is assigned, so the first reported message already finds a
        // writer instead of being dropped.
        UnityEngine.Application.logMessageReceivedThreaded += ProcessExceptionReport;
        logWriter.WriteLog("The current app version number is : " + Application.version);
        logWriter.WriteLog("The model of the device : " + SystemInfo.deviceName);
        logWriter.WriteLog("The user defined name of the device : " + SystemInfo.deviceModel);
        logWriter.WriteLog("Amount of video memory present : " + SystemInfo.graphicsMemorySize);
        logWriter.WriteLog("Graphics device shader capability level : " + SystemInfo.graphicsShaderLevel);
        logWriter.WriteLog("Amount of system memory present : " + SystemInfo.systemMemorySize);
        logWriter.WriteLog("The device network state : " + UnityEngine.Application.internetReachability.ToString());
    }

    public static void Release()
    {
        if (logWriter != null)
        {
            logWriter.Release();
            logWriter = null;
        }
        UnityEngine.Application.logMessageReceivedThreaded -= ProcessExceptionReport;
    }

    /// <summary>
    /// Returns a new helper on each call, separate from the shared instance the static log methods
    /// use.
    /// </summary>
    public static DebugHelper DebugCreater(string tag)
    {
        return new DebugHelper().Tag(tag);
    }

    public static void Assert(bool cond, string message = "")
    {
    }

    /// <summary>
    /// Calls to this method are removed at compile time unless the LogicDebug symbol is defined;
    /// LogE lacks the attribute and always stays.
    /// </summary>
    [Conditional("LogicDebug")]
    public static void Log(string tag, string message, params object[] args)
    {
        ADebugHelper.Tag(tag).Log(message, args);
    }

    [Conditional("LogicDebug")]
    public static void LogW(string tag, string message, params object[] args)
    {
        ADebugHelper.Tag(tag).LogW(message, args);
    }

    public static void LogE(string tag, string message, params object[] args)
    {
        ADebugHelper.Tag(tag).LogE(message, args);
    }

    static void LogOnScreen(string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return;
        }

        DebugToScreen.PostException(message);
    }

    static void ProcessExceptionReport(string message, string stackTrace, LogType type)
    {
        // Unity may report a message without a stack trace; the trace captured here then points
        // into this handler, not the original call site.
        if (string.IsNullOrEmpty(stackTrace))
        {
            stackTrace = Environment.StackTrace;
        }
        message = string.Format("{0}:'\n'{1}", message, stackTrace);
        // Only errors and exceptions reach the screen; warnings, asserts and plain logs go to the
        // file alone.
        if (type == LogType.Error || type == LogType.Exception)
        {
            LogOnScreen(message);
        }
        WriteToFile(message, type);
    }

    static void WriteToFile(string message, LogType logType)
    {
        // After Release nulls the writer, messages are dropped rather than written. The writer is
        // read once, as Release may null it on another thread meanwhile.
        LogWriter writer = logWriter;
        if (writer != null)
        {
            message = string.Format("[{0}] {2}:'\n'{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff"), message, logType);
            writer.WriteLog(message);
        }
    }
}

/*
 * Copies every Unity log message into an in-memory buffer so a bug report can attach it. Initialze
 * creates the single handler, which first writes a block of system information, and subscribes a
 * static callback that appends each message followed by its stack trace. GetLogData later copies
 * the whole buffer out as bytes. Each write is flushed at once, so the buffer holds complete lines
 * whenever it is read.
 */
using System;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

// Capture smaller log files for bug reports
// Strips the Debug.Log frame from the start of stack traces
public class MyLogHandler
{
    private MemoryStream stream;
    private StreamWriter streamWriter;

    private static MyLogHandler instance;

    private const string stackTraceUnityLogString = "UnityEngine.Debug:Log(Object)";

    private MyLogHandler()
    {
        stream = new MemoryStream();
        streamWriter = new StreamWriter(stream);

        LogSystemInfo();
    }

    public static byte[] GetLogData()
    {
        // Returns null if Initialze was never called.
        if (instance == null) { return null; }
        MemoryStream stream = instance.stream;
        byte[] bytes = new byte[stream.Length];
        // Rewinds to read from the start; reading every byte leaves Position at the end again, so
        // later log lines keep appending instead of overwriting.
        stream.Position = 0;
        stream.Read(bytes, 0, (int)stream.Length);
        return bytes;
    }

    public static void Initialze()
    {
        instance = new MyLogHandler();
        Application.logMessageReceived += OnLogMessageReceived;
    }

    private static void OnLogMessageReceived(string logString, string stackTrace, LogType type)
    {
        // Relies on instance existing, which Initialze ensures by creating it before subscribing.
        instance.WriteLine(logString);
        instance.WriteLine(CleanupStackTrace(stackTrace));
    }

    private static string CleanupStackTrace(string stackTrace)
    {
        // A trace that begins with the Debug.Log frame keeps only the caller's frames that follow
        // it, trimmed of surrounding whitespace; any other trace passes through unchanged.
        if (stackTrace.StartsWith(stackTraceUnityLogString))
        {
            stackTrace = stackTrace.Remove(0, stackTraceUnityLogString.Length).Trim();
        }

        return stackTrace;
    }

    private void WriteLine(string text)
    {
        streamWriter.WriteLine(text);
        streamWriter.Flush();
    }

    private void LogSystemInfo()
    {
        WriteLine("gameVersion: " + BuildInfo.Instance.VersionNumber);
        WriteLine("deviceModel: " + SystemInfo.deviceModel);
        WriteLine("deviceType: " + SystemInfo.deviceType);
        WriteLine("operatingSystem: " + SystemInfo.operatingSystem);
        WriteLine("processorType: " + SystemInfo.processorType);
        WriteLine("processorCount: " + SystemInfo.processorCount);
        WriteLine("processorFrequency: " + SystemInfo.processorFrequency);
        WriteLine("systemMemorySize: " + SystemInfo.systemMemorySize);
        WriteLine("currentResolution: " + Screen.currentResolution);
        WriteLine("graphicsDeviceName: " + SystemInfo.graphicsDeviceName);
        WriteLine("graphicsDeviceType: " + SystemInfo.graphicsDeviceType);
        WriteLine("graphicsDeviceVendor: " + SystemInfo.graphicsDeviceVendor);
        WriteLine("graphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion);
        WriteLine("graphicsMemorySize: " + SystemInfo.graphicsMemorySize);
        WriteLine("graphicsMultiThreaded: " + SystemInfo.graphicsMultiThreaded);
        WriteLine("graphicsShaderLevel: " + SystemInfo.graphicsShaderLevel);
        WriteLine(string.Empty);
    }
}

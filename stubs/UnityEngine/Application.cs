// Stand-in for Unity's UnityEngine.Application, Debug, Screen and Time: an Android phone of 720x1280 at
// 30 frames a second; Debug.Log* prints and feeds Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11 }

    public enum SystemLanguage { English = 10 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// These are fixed values here, where Unity reports the running device's platform and
        /// language.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only sets Engine.QuitRequested here, where Unity's Quit ends the application.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }

        internal static void Clear()
        {
            logMessageReceived = null;
            targetFrameRate = -1;
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// These pass an empty stack trace on, where Unity supplies the caller's.
        /// </summary>
        public static void Log(object message) { Write(LogType.Log, Text(message), "", null); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), "", null); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), "", null); }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        /// <summary>Prints the entry (logs to standard output, the rest to standard error) and raises
        /// Application.logMessageReceived.</summary>
        internal static void Write(LogType type, string condition, string stackTrace, string printed)
        {
            if (type == LogType.Log) Console.Out.WriteLine(condition);
            else Console.Error.WriteLine(type + ": " + (printed ?? condition));
            Application.Raise(condition, stackTrace, type);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size here; Unity reports the display's.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class Time
    {
        /// <summary>The frame step: 1/30 s.</summary>
        public static float deltaTime { get { return 1f / 30f; } }
        /// <summary>Game time: frames are the only clock.</summary>
        public static float realtimeSinceStartup { get { return (float)Engine.now; } }
    }
}

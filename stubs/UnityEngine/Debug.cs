// Stand-in for Unity's Debug: log lines go to standard output (errors and warnings marked) and to
// Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        /// <summary>
        /// The context object is ignored here; Unity uses it to link the log entry to that object.
        /// </summary>
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string mark = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : "[Error] ";
            Console.WriteLine(mark + text);
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }

    /// <summary>
    /// Unity also has Assert = 1, which this stub's enum lacks.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }
}

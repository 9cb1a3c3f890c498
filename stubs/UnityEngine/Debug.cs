// Stand-in for the Unity engine (no engine on this machine): Debug prints one line per message and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(Text(message), "", LogType.Log); }

        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args), "", LogType.Log); }

        public static void LogWarning(object message) { Write(Text(message), "", LogType.Warning); }

        public static void LogError(object message) { Write(Text(message), "", LogType.Error); }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        static readonly object writing = new object();

        // Scripts' task continuations log from other threads too: one message at a time.
        static void Write(string condition, string stackTrace, LogType type)
        {
            lock (writing)
            {
                string prefix = type == LogType.Log ? "" : type + ": ";
                Console.WriteLine(prefix + condition);
                Application.RaiseLog(condition, stackTrace, type);
            }
        }
    }
}

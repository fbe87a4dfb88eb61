// Stand-in for the engine's log: Debug writes to standard output, as the engine's log handler would.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Prints only the message to standard output; Unity adds a stack trace by default.
        /// </summary>
        public static void Log(object message) => Application.Write(message?.ToString(), "", LogType.Log);
        public static void LogWarning(object message) => Application.Write(message?.ToString(), "", LogType.Warning);
        public static void LogException(Exception exception) =>
            Application.Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
    }

    public static class Application
    {
        internal static void Write(string message, string stackTrace, LogType type) =>
            System.Console.WriteLine(type == LogType.Log ? message : type == LogType.Exception ? $"{type}: {message}\n{stackTrace}" : $"{type}: {message}");
    }
}

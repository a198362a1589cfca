// Part of the stand-in for the Unity engine: Debug (writes to standard error).
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogger { bool logEnabled { get; set; } }
    sealed class Logger : ILogger { public bool logEnabled { get; set; } = true; }

    public static class Debug
    {
        public static ILogger logger { get; } = new Logger();
        static void Write(LogType type, object message)
        {
            // Exceptions print even when logEnabled is false, unlike Unity's logger, which drops
            // them too.
            if (logger.logEnabled || type == LogType.Exception) Console.Error.WriteLine((type == LogType.Log || type == LogType.Exception ? "" : type + ": ") + message);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.ToString());
    }
}

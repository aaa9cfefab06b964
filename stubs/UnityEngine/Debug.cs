// Stand-in for UnityEngine.Debug: messages go to the console (stdout).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        /// <summary>
        /// Text prefix only; Unity logs type and stack trace.
        /// </summary>
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        internal static void LogException(Exception ex) => Console.WriteLine("Exception: " + ex);
    }
}

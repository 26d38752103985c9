// Part of the Unity engine stand-in (stubs/UnityEngine): Debug writes to the console (messages to
// standard output, warnings and errors to standard error).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Console.Out.WriteLine(Text(message)); }

        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + Text(message)); }

        public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }

        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}

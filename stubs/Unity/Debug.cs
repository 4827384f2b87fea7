// Stand-in for Unity's UnityEngine.Debug: the members the mod calls, not the real library.
using System;

namespace UnityEngine
{
    // Writes to the console: messages to standard output, warnings and errors to standard error.
    public partial class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}

// Stand-in for Unity's UnityEngine.Debug: the members the mod calls, not the real library.
using System;

namespace UnityEngine
{
    // Writes to the console: messages to standard output, exceptions to standard error.
    public partial class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        internal static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}

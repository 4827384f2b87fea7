// Stand-in for BepInEx's BepInEx.Logging.ManualLogSource: a plug-in's log, written to standard output, not the real library.
using System;

namespace BepInEx.Logging
{
    // Lines as BepInEx's console writes them: "[Info   :SourceName] message".
    public class ManualLogSource
    {
        private readonly string SourceName;

        internal ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public void LogInfo(object data) => Write("Info", data);

        public void LogWarning(object data) => Write("Warning", data);

        public void LogError(object data) => Write("Error", data);

        private void Write(string level, object data)
        {
            Console.WriteLine("[" + level.PadRight(7) + ":" + SourceName + "] " + data);
        }
    }
}

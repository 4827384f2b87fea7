using BepInEx.Logging;

namespace SasukeShippudenMod
{
    /// <summary>
    /// The mod's log, written through the plug-in's logger. It sits in the root namespace so every
    /// part of the mod reaches it without a using.
    /// </summary>
    public static class Log
    {
        private static ManualLogSource logSource;

        // Called once from the plug-in's Awake with its Logger, before anything else logs.
        public static void Init(ManualLogSource source)
        {
            logSource = source;
        }

        public static void Info(object data)
        {
            logSource.LogInfo(data);
        }

        public static void Warning(object data)
        {
            logSource.LogWarning(data);
        }

        public static void Error(object data)
        {
            logSource.LogError(data);
        }

        public static void ErrorAssetBundle(string assetName, string bundleName)
        {
            Error("asset " + assetName + " missing from bundle " + bundleName);
        }
    }
}

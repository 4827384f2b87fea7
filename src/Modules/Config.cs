using BepInEx.Configuration;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// The mod's options, kept in the plug-in's config file. The plug-in sets MyConfig in its
    /// Awake, before the character is built.
    /// </summary>
    public static class Config
    {
        public static ConfigFile MyConfig;

        // Unity's key names that are too long for a HUD slot, and what shows instead.
        static readonly string[][] shortKeyNames =
        {
            new[] { "LeftControl", "Ctrl" },
            new[] { "RightControl", "Ctrl" },
            new[] { "LeftShift", "Shift" },
            new[] { "RightShift", "Shift" },
            new[] { "LeftAlt", "Alt" },
            new[] { "RightAlt", "Alt" },
            new[] { "Alpha", "" },
        };

        /// <summary>
        /// Binds an option in the config file, where players change it; the entry's Value is
        /// read whenever it is needed. (A Risk Of Options menu entry would need that mod, which
        /// this plug-in does not reference.)
        /// </summary>
        public static ConfigEntry<T> BindAndOptions<T>(string section, string name, T defaultValue, string description)
        {
            return MyConfig.Bind(section, name, defaultValue, description);
        }

        /// <summary>
        /// The label for a key as KeyboardShortcut writes it ("LeftShift + X"). Compact, it fits
        /// a skill slot: short modifier names, no spaces ("Shift+X").
        /// </summary>
        public static string KeyLabel(string key, bool compact)
        {
            if (!compact) return key;
            foreach (string[] shortName in shortKeyNames)
            {
                key = key.Replace(shortName[0], shortName[1]);
            }
            return key.Replace(" ", "");
        }
    }
}

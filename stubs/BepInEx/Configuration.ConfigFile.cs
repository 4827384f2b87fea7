// Stand-in for BepInEx's BepInEx.Configuration.ConfigFile: a plug-in's options, kept in memory, not the real library.
using System.Collections.Generic;

namespace BepInEx.Configuration
{
    // Bind gives the entry of a section and key, made with its default on the first Bind.
    public class ConfigFile
    {
        private readonly Dictionary<string, object> entries = new Dictionary<string, object>();

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            string id = section + "." + key;
            if (entries.TryGetValue(id, out object existing)) return (ConfigEntry<T>)existing;
            ConfigEntry<T> entry = new ConfigEntry<T>(new ConfigDefinition(section, key), defaultValue);
            entries[id] = entry;
            return entry;
        }
    }
}

// Stand-in for BepInEx's BepInEx.Configuration.ConfigEntry<T>: the members the mod calls, not the real library.

namespace BepInEx.Configuration
{
    // One option of a config file: its section and key, its default and its current value.
    public class ConfigEntry<T>
    {
        public ConfigDefinition Definition { get; }
        public T DefaultValue { get; }
        public T Value { get; set; }

        internal ConfigEntry(ConfigDefinition definition, T defaultValue)
        {
            Definition = definition;
            DefaultValue = defaultValue;
            Value = defaultValue;
        }
    }

    public class ConfigDefinition
    {
        public string Section { get; }
        public string Key { get; }

        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public override string ToString() => Section + "." + Key;
    }
}

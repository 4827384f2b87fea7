// Stand-in for BepInEx's BepInEx.Configuration.ConfigEntry<T>: the members the mod calls, not the real library.
using System;

namespace BepInEx.Configuration
{
    // One option of a config file: its section and key, its description, its default and its current value.
    public class ConfigEntry<T> : ConfigEntryBase
    {
        public T DefaultValue { get; }
        public T Value { get; set; }

        internal ConfigEntry(ConfigDefinition definition, T defaultValue, string description) : base(definition, typeof(T), description)
        {
            DefaultValue = defaultValue;
            Value = defaultValue;
        }

        internal override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }

        internal override object BoxedDefault => DefaultValue;
    }

    // What the config file needs of an entry of any type.
    public abstract class ConfigEntryBase
    {
        public ConfigDefinition Definition { get; }
        public Type SettingType { get; }
        public string Description { get; }

        internal ConfigEntryBase(ConfigDefinition definition, Type settingType, string description)
        {
            Definition = definition;
            SettingType = settingType;
            Description = description;
        }

        internal abstract object BoxedValue { get; set; }

        internal abstract object BoxedDefault { get; }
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

// Stand-in for BepInEx's BepInEx.Configuration.ConfigEntry<T>: the members the mod calls, not the real library.
using System;

namespace BepInEx.Configuration
{
    // One option of a config file: its section and key, its description, its default and its current value.
    public class ConfigEntry<T> : ConfigEntryBase
    {
        private readonly T defaultValue;
        public T Value { get; set; }

        internal ConfigEntry(ConfigDefinition definition, T defaultValue, string description) : base(definition, typeof(T), description)
        {
            this.defaultValue = defaultValue;
            Value = defaultValue;
        }

        internal override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }

        internal override object BoxedDefault => defaultValue;
    }

    // What the config file needs of an entry of any type.
    public abstract class ConfigEntryBase
    {
        internal ConfigDefinition Definition { get; }
        internal Type SettingType { get; }
        internal string Description { get; }

        internal ConfigEntryBase(ConfigDefinition definition, Type settingType, string description)
        {
            Definition = definition;
            SettingType = settingType;
            Description = description;
        }

        internal abstract object BoxedValue { get; set; }

        internal abstract object BoxedDefault { get; }
    }

    internal class ConfigDefinition
    {
        internal string Section { get; }
        internal string Key { get; }

        internal ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }
    }
}

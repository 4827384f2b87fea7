// Stand-in for BepInEx's BepInEx.Configuration.ConfigFile: a plug-in's options in its .cfg file, not the real library.
// ConfigFilePath and Reload only the tests call: they edit the file and read it again, as a restart would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    /// <summary>
    /// A plug-in's options, kept in its file as BepInEx keeps them: "[Section]" lines, then
    /// "Key = Value" lines under their section, "#" lines being comments. The file is read when
    /// the ConfigFile is made and by Reload: a bound entry takes the value its line gives, and a
    /// line not yet bound waits for its Bind. The file is written (its folder made) on creation
    /// with saveOnInit and on each Bind, with every bound entry, so a new file gets the defaults.
    /// A KeyboardShortcut is written main key first ("F", "F + LeftShift"); other values as
    /// their invariant text. A value that can't be read leaves the entry as it was.
    /// </summary>
    public class ConfigFile
    {
        private readonly Dictionary<string, ConfigEntryBase> entries = new Dictionary<string, ConfigEntryBase>();
        private readonly Dictionary<string, string> unbound = new Dictionary<string, string>();
        private readonly BepInPlugin owner;

        public string ConfigFilePath { get; }

        internal ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            owner = ownerMetadata;
            Reload();
            if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            string id = section + "." + key;
            if (entries.TryGetValue(id, out ConfigEntryBase existing)) return (ConfigEntry<T>)existing;
            ConfigEntry<T> entry = new ConfigEntry<T>(new ConfigDefinition(section, key), defaultValue, description);
            entries[id] = entry;
            if (unbound.TryGetValue(id, out string text))
            {
                unbound.Remove(id);
                Read(entry, text);
            }
            Save();
            return entry;
        }

        // Reads the file again: each line's value goes to its entry.
        public void Reload()
        {
            if (!File.Exists(ConfigFilePath)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals < 0) continue;
                string id = section + "." + line.Substring(0, equals).Trim();
                string text = line.Substring(equals + 1).Trim();
                if (entries.TryGetValue(id, out ConfigEntryBase entry)) Read(entry, text);
                else unbound[id] = text;
            }
        }

        // Writes every bound entry, by section, with its description, type and default.
        private void Save()
        {
            StringBuilder file = new StringBuilder();
            if (owner != null)
            {
                file.AppendLine($"## Settings file was created by plugin {owner.Name} v{owner.Version}");
                file.AppendLine($"## Plugin GUID: {owner.GUID}");
                file.AppendLine();
            }
            foreach (IGrouping<string, ConfigEntryBase> section in entries.Values.GroupBy(e => e.Definition.Section).OrderBy(g => g.Key))
            {
                file.AppendLine($"[{section.Key}]");
                file.AppendLine();
                foreach (ConfigEntryBase entry in section)
                {
                    if (!string.IsNullOrEmpty(entry.Description)) file.AppendLine("## " + entry.Description);
                    file.AppendLine("# Setting type: " + entry.SettingType.Name);
                    file.AppendLine("# Default value: " + Write(entry.BoxedDefault));
                    file.AppendLine($"{entry.Definition.Key} = {Write(entry.BoxedValue)}");
                    file.AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, file.ToString());
        }

        private static string Write(object value)
        {
            return value is KeyboardShortcut shortcut ? shortcut.Serialize() : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static void Read(ConfigEntryBase entry, string text)
        {
            if (entry.SettingType == typeof(KeyboardShortcut))
            {
                if (KeyboardShortcut.TryDeserialize(text, out KeyboardShortcut shortcut)) entry.BoxedValue = shortcut;
                return;
            }
            try
            {
                entry.BoxedValue = Convert.ChangeType(text, entry.SettingType, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
            }
        }
    }
}

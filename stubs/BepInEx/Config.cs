// Stand-in for BepInEx.Configuration: a .cfg file of [Section] and "Key = Value" lines, read when
// the file is opened or reloaded and written whenever an entry is bound or changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BepInEx.Configuration
{
    public sealed class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        /// <summary>
        /// Section and key are stored unchecked in this stub, whereas BepInEx throws
        /// ArgumentException when either contains a character such as '=', '[', ']', a quote or a
        /// line break.
        /// </summary>
        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public string Section { get; }
        public string Key { get; }
        public bool Equals(ConfigDefinition other) => other != null && Section == other.Section && Key == other.Key;
        public override bool Equals(object obj) => Equals(obj as ConfigDefinition);
        public override int GetHashCode() => HashCode.Combine(Section, Key);
        public override string ToString() => Section + "." + Key;
    }

    public class ConfigDescription
    {
        /// <summary>
        /// A null description becomes empty text in this stub, whereas BepInEx throws
        /// ArgumentNullException.
        /// </summary>
        public ConfigDescription(string description) => Description = description ?? "";
        public string Description { get; }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigFile file, ConfigDefinition definition, Type settingType, object defaultValue, ConfigDescription description)
        {
            ConfigFile = file;
            Definition = definition;
            SettingType = settingType;
            DefaultValue = defaultValue;
            Description = description ?? new ConfigDescription("");
        }

        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        public string GetSerializedValue() => TomlTypeConverter.ConvertToString(BoxedValue, SettingType);
        public void SetSerializedValue(string value) => BoxedValue = TomlTypeConverter.ConvertToValue(value, SettingType);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T m_value;

        internal ConfigEntry(ConfigFile file, ConfigDefinition definition, T defaultValue, ConfigDescription description)
            : base(file, definition, typeof(T), defaultValue, description) => m_value = defaultValue;

        public event EventHandler SettingChanged;

        public T Value
        {
            get => m_value;
            set
            {
                if (Equals(m_value, value)) return;
                m_value = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
                ConfigFile.OnSettingChanged(this);
            }
        }

        public override object BoxedValue { get => Value; set => Value = (T)value; }
    }

    public class ConfigFile
    {
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> m_entries = new();
        private readonly Dictionary<ConfigDefinition, string> m_orphaned = new();
        private readonly BepInPlugin m_owner;

        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata)
        {
            ConfigFilePath = configPath;
            m_owner = ownerMetadata;
            if (File.Exists(configPath)) Reload();
            else if (saveOnInit) Save();
        }

        public string ConfigFilePath { get; }
        public ConfigEntryBase this[ConfigDefinition key] => m_entries[key];

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            var definition = new ConfigDefinition(section, key);
            if (m_entries.TryGetValue(definition, out var existing)) return (ConfigEntry<T>)existing;
            var entry = new ConfigEntry<T>(this, definition, defaultValue, configDescription);
            m_entries[definition] = entry;
            if (m_orphaned.Remove(definition, out var stored)) SetFromFile(entry, stored);
            Save();
            return entry;
        }

        /// <summary>Reads the file again and gives every bound entry the value written there.</summary>
        public void Reload()
        {
            // Values read earlier for unbound settings stay in m_orphaned, and no ConfigReloaded
            // event is raised; BepInEx clears its orphaned entries before reading and raises that
            // event afterwards.
            string section = "";
            foreach (var raw in File.ReadAllLines(ConfigFilePath))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                var split = line.IndexOf('=');
                if (split < 0) continue;
                var definition = new ConfigDefinition(section, line.Substring(0, split).Trim());
                var value = line.Substring(split + 1).Trim();
                if (m_entries.TryGetValue(definition, out var entry)) SetFromFile(entry, value);
                else m_orphaned[definition] = value;
            }
        }

        private static void SetFromFile(ConfigEntryBase entry, string value)
        {
            try
            {
                entry.SetSerializedValue(value);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Config value of setting \"{entry.Definition}\" could not be parsed and will be ignored: {e.Message}");
            }
        }

        public void Save()
        {
            var dir = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            var text = new StringBuilder();
            if (m_owner != null)
            {
                text.AppendLine($"## Settings file was created by plugin {m_owner.Name} v{m_owner.Version}");
                text.AppendLine($"## Plugin GUID: {m_owner.GUID}");
                text.AppendLine();
            }
            var all = m_entries.Values.Select(e => (e.Definition, Entry: e, Value: e.GetSerializedValue()))
                .Concat(m_orphaned.Select(o => (Definition: o.Key, Entry: (ConfigEntryBase)null, o.Value)));
            foreach (var group in all.GroupBy(e => e.Definition.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                text.AppendLine($"[{group.Key}]");
                text.AppendLine();
                foreach (var (definition, entry, value) in group.OrderBy(e => e.Definition.Key, StringComparer.Ordinal))
                {
                    if (entry != null)
                    {
                        if (entry.Description.Description.Length > 0) text.AppendLine("## " + entry.Description.Description.Replace("\n", "\n## "));
                        text.AppendLine("# Setting type: " + entry.SettingType.Name);
                        text.AppendLine("# Default value: " + TomlTypeConverter.ConvertToString(entry.DefaultValue, entry.SettingType));
                    }
                    text.AppendLine($"{definition.Key} = {value}");
                    text.AppendLine();
                }
            }
            File.WriteAllText(ConfigFilePath, text.ToString());
        }

        /// <summary>
        /// This stub only saves; BepInEx also raises the ConfigFile's own SettingChanged event
        /// here.
        /// </summary>
        internal void OnSettingChanged(ConfigEntryBase entry) => Save();
    }

    /// <summary>Turns setting values into the text written in the file and back.</summary>
    public static class TomlTypeConverter
    {
        public static string ConvertToString(object value, Type type)
        {
            if (value == null) return "";
            if (type == typeof(bool)) return (bool)value ? "true" : "false";
            if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            // Only backslashes and line feeds are escaped in this stub; BepInEx also escapes tabs
            // and carriage returns.
            if (type == typeof(string)) return ((string)value).Replace("\\", "\\\\").Replace("\n", "\\n");
            return value.ToString();
        }

        public static object ConvertToValue(string value, Type type)
        {
            if (type == typeof(string)) return value.Replace("\\n", "\n").Replace("\\\\", "\\");
            if (type == typeof(bool)) return bool.Parse(value);
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (type == typeof(KeyboardShortcut)) return KeyboardShortcut.Deserialize(value);
            // Any other type falls back to Convert.ChangeType, and Bind accepts any type; BepInEx
            // throws for a type that has no registered converter.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A main key and the modifier keys held with it.</summary>
    public readonly struct KeyboardShortcut
    {
        public static readonly KeyboardShortcut Empty = new();
        private readonly KeyCode[] m_keys;

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            m_keys = new[] { mainKey }.Concat(modifiers.Where(k => k != mainKey && k != KeyCode.None).Distinct()).ToArray();
        }

        public KeyCode MainKey => m_keys is { Length: > 0 } ? m_keys[0] : KeyCode.None;
        public IEnumerable<KeyCode> Modifiers => m_keys?.Skip(1) ?? Enumerable.Empty<KeyCode>();

        public bool IsDown() => MainKey != KeyCode.None && Input.GetKeyDown(MainKey) && Modifiers.All(Input.GetKey);

        public static KeyboardShortcut Deserialize(string text)
        {
            var keys = text.Split(new[] { '+', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
            return keys.Length == 0 ? Empty : new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
        }

        /// <summary>
        /// An empty shortcut is written as "None" in this stub, whereas BepInEx writes "Not set".
        /// </summary>
        public override string ToString() => MainKey == KeyCode.None ? "None" : string.Join(" + ", m_keys);
        public override bool Equals(object obj) => obj is KeyboardShortcut other && ToString() == other.ToString();
        public override int GetHashCode() => ToString().GetHashCode();
    }
}

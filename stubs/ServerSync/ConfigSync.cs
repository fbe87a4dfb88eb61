// Replacement for the ServerSync library, written from the plug-in's calls. A ConfigSync holds
// the config entries marked as synchronized and the custom synced values. On one machine the
// game is its own server, so nothing arrives; ReceiveFromServer is what a client does with the
// server's values when they arrive: synchronized entries and custom values take them.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;

namespace ServerSync
{
    public class ConfigSync
    {
        private readonly List<OwnConfigEntryBase> m_configs = new();
        internal readonly Dictionary<string, CustomSyncedValueBase> m_customValues = new();

        public ConfigSync(string name) { }

        public string DisplayName { get; set; }
        public string CurrentVersion { get; set; }
        public string MinimumRequiredVersion { get; set; }

        public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
        {
            var synced = new SyncedConfigEntry<T>(configEntry);
            m_configs.Add(synced);
            return synced;
        }

        /// <summary>Applies values sent by the server: "Section.Key" for config entries, the
        /// identifier for custom values. Entries not synchronized keep the local value.</summary>
        public void ReceiveFromServer(IReadOnlyDictionary<string, string> values)
        {
            foreach (var config in m_configs)
                if (config.SynchronizedConfig && values.TryGetValue(config.BaseConfig.Definition.ToString(), out var text))
                    config.BaseConfig.SetSerializedValue(text);
            foreach (var (identifier, value) in m_customValues)
                if (values.TryGetValue(identifier, out var text))
                    value.BoxedValue = text;
        }
    }

    public abstract class OwnConfigEntryBase
    {
        public abstract ConfigEntryBase BaseConfig { get; }
        public bool SynchronizedConfig { get; set; } = true;
    }

    public sealed class SyncedConfigEntry<T> : OwnConfigEntryBase
    {
        private readonly ConfigEntry<T> m_entry;
        public SyncedConfigEntry(ConfigEntry<T> entry) => m_entry = entry;
        public override ConfigEntryBase BaseConfig => m_entry;
    }

    public abstract class CustomSyncedValueBase
    {
        internal abstract object BoxedValue { set; }
    }

    public sealed class CustomSyncedValue<T> : CustomSyncedValueBase
    {
        private T m_value;

        public CustomSyncedValue(ConfigSync configSync, string identifier, T value = default)
        {
            m_value = value;
            configSync.m_customValues[identifier] = this;
        }

        public event Action ValueChanged;

        public T Value
        {
            get => m_value;
            set
            {
                m_value = value;
                ValueChanged?.Invoke();
            }
        }

        internal override object BoxedValue { set => Value = (T)Convert.ChangeType(value, typeof(T)); }
    }
}

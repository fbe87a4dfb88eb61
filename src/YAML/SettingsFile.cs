using System;
using System.Collections.Generic;
using System.IO;
using MagicalMounts.YAML.Utils;
using ServerSync;
using YamlDotNet.Core;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace MagicalMounts.YAML;

/// <summary>
/// One settings file of entries keyed by prefab name, loaded, merged, saved and shared through a
/// ServerSync value the way the Creature, Mount and Piece handlers do it. Apply writes the entries
/// onto the game; here it writes nothing.
/// </summary>
public class SettingsFile<T> where T : class
{
    private readonly string _fileName;
    private readonly string _filePath;

    /// <summary>
    /// Loads and syncs replace the whole dictionary rather than merging into it.
    /// </summary>
    protected Dictionary<string, T> _configs = new();

    private CustomSyncedValue<string>? _syncedYamlData;
    /// <summary>
    /// True while this side writes the synced value, so its own write is not applied again.
    /// </summary>
    private bool _isPublishing;

    private static readonly ISerializer _serializer = YamlHelper.CreateSerializerBuilder()
        .WithNamingConvention(UnderscoredNamingConvention.Instance)
        .Build();

    /// <summary>
    /// Unknown keys are skipped instead of failing the load.
    /// </summary>
    private static readonly IDeserializer _deserializer = YamlHelper.CreateDeserializerBuilder()
        .WithNamingConvention(UnderscoredNamingConvention.Instance)
        .IgnoreUnmatchedProperties()
        .Build();

    /// <summary>
    /// The file goes in the plug-in's settings folder as it is now.
    /// </summary>
    public SettingsFile(string fileName)
    {
        _fileName = fileName;
        _filePath = Path.Combine(MagicalMountsPlugin.SettingsFolder, fileName);
    }

    /// <summary>
    /// The synced value is named after the file ("Attacks.yml" gives "AttacksConfigYaml"), the
    /// same on server and clients. Its empty starting value is never applied.
    /// </summary>
    public void Initialize(ConfigSync configSync)
    {
        _syncedYamlData = new CustomSyncedValue<string>(configSync, Path.GetFileNameWithoutExtension(_fileName) + "ConfigYaml", "");
        _syncedYamlData.ValueChanged += OnYamlDataChanged;
        LoadConfig();
    }

    /// <summary>
    /// The first registration for a name wins; later ones are ignored.
    /// </summary>
    public void Register(string name, T config)
    {
        if (!_configs.ContainsKey(name))
            _configs[name] = config;
    }

    /// <summary>
    /// Returns null for a name with no entry.
    /// </summary>
    public T? GetConfig(string name) => _configs.TryGetValue(name, out var config) ? config : null;

    /// <summary>
    /// A name in the file takes its whole entry from the file; a registered name missing from it
    /// keeps its default. The file is then rewritten. A file that does not parse is reported and
    /// left as it is. Does nothing when nothing was registered.
    /// </summary>
    public virtual void FinalizeAndSave()
    {
        if (_configs.Count == 0) return;
        var defaults = new Dictionary<string, T>(_configs);
        if (File.Exists(_filePath))
        {
            try
            {
                _configs = _deserializer.Deserialize<Dictionary<string, T>>(File.ReadAllText(_filePath)) ?? new();
            }
            catch (Exception ex)
            {
                LogLoadError(ex);
                return;
            }
        }
        foreach (var kvp in defaults)
            Register(kvp.Key, kvp.Value);
        SaveConfig();
    }

    /// <summary>
    /// Does nothing on a connected client, whose entries come from the server. It runs on the
    /// server and when ZNet.instance is null.
    /// </summary>
    public void ReloadAndApply()
    {
        if (ZNet.instance != null && !ZNet.instance.IsServer())
            return;

        LoadConfig();
        Apply();

        if (Reload.PlayerHasSpawned && !Reload.IsInitialLoad)
            MagicalMountsPlugin.MagicalMountsLogger.LogInfo($"[{_fileName}] ✔ Config reloaded successfully");
    }

    /// <summary>
    /// Writes the entries onto the game. Runs on reload and when a synced value arrives.
    /// </summary>
    protected virtual void Apply() { }

    /// <summary>
    /// Sets field only when value is set, so an unset key leaves the game's value.
    /// </summary>
    protected static void Set<V>(ref V field, V? value) where V : struct
    {
        if (value.HasValue) field = value.Value;
    }

    /// <summary>
    /// Creates the folder, then loads the file, or writes one from the current entries when it is
    /// missing. A file still being written (empty or locked) is read again, up to three times,
    /// 100 ms apart; an empty one is ignored. On an error the entries stay as they were.
    /// </summary>
    private void LoadConfig()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
            if (!File.Exists(_filePath))
            {
                SaveConfig();
                return;
            }

            string content = "";
            for (int i = 0; ; i++)
            {
                try
                {
                    content = File.ReadAllText(_filePath);
                    if (content.Length > 0 || i == 2) break;
                }
                catch (IOException) when (i < 2) { }
                System.Threading.Thread.Sleep(100);
            }
            if (content.Length == 0) return;

            _configs = _deserializer.Deserialize<Dictionary<string, T>>(content) ?? new();
            Publish();
        }
        catch (Exception ex)
        {
            LogLoadError(ex);
        }
    }

    /// <summary>
    /// The file gets a header and the entries; the synced value gets the entries alone.
    /// </summary>
    protected void SaveConfig()
    {
        try
        {
            File.WriteAllText(_filePath, GenerateFormattedYaml());
            Publish();
        }
        catch (Exception ex)
        {
            MagicalMountsPlugin.MagicalMountsLogger.LogError($"[{_fileName}] Error saving config: {ex.Message}");
        }
    }

    /// <summary>
    /// Only the server publishes, and only a value that differs from the current one.
    /// </summary>
    private void Publish()
    {
        if (_syncedYamlData == null || ZNet.instance?.IsServer() != true) return;
        string yaml = _serializer.Serialize(_configs);
        if (_syncedYamlData.Value == yaml) return;
        _isPublishing = true;
        try { _syncedYamlData.Value = yaml; }
        finally { _isPublishing = false; }
    }

    private string GenerateFormattedYaml() =>
        "# ========================================\n" +
        $"# MagicalMounts - {_fileName}\n" +
        "# ========================================\n" +
        "# Singleplayer: Changes take effect immediately on save\n" +
        "# Multiplayer: Server config syncs to all clients immediately on save\n\n" +
        _serializer.Serialize(_configs);

    private void LogLoadError(Exception ex)
    {
        var log = MagicalMountsPlugin.MagicalMountsLogger;
        log.LogError(ex is YamlException ? $"[{_fileName}] YAML PARSE ERROR!" : $"[{_fileName}] Error loading config!");
        log.LogError($"[{_fileName}] File: {_filePath}");
        if (ex is YamlException yamlEx && yamlEx.Start.Line > 0)
            log.LogError($"[{_fileName}] Location: Line {yamlEx.Start.Line}, Column {yamlEx.Start.Column}");
        log.LogError($"[{_fileName}] Error: {ex.Message}");
    }

    /// <summary>
    /// Applies a value received from the server: it replaces the entries and rewrites the local
    /// file. An empty value is ignored.
    /// </summary>
    private void OnYamlDataChanged()
    {
        if (_isPublishing || string.IsNullOrEmpty(_syncedYamlData?.Value))
            return;

        try
        {
            _configs = _deserializer.Deserialize<Dictionary<string, T>>(_syncedYamlData.Value) ?? new();
            File.WriteAllText(_filePath, GenerateFormattedYaml());
            Apply();
        }
        catch (Exception ex)
        {
            MagicalMountsPlugin.MagicalMountsLogger.LogError($"[{_fileName}] Error applying synced config: {ex}");
        }
    }
}

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using MagicalMounts.YAML;
using ServerSync;
using UnityEngine;

/// <summary>
/// The class BepInEx creates. Awake joins every part: the settings first, then the registrations,
/// the console commands and the other parts nothing else starts, then the Harmony patches.
/// </summary>
[BepInPlugin(ModGUID, ModName, ModVersion)]
public class MagicalMountsPlugin : BaseUnityPlugin
{
    internal const string ModName = "MagicalMounts";
    internal const string ModVersion = "1.0.0";
    internal const string Author = "WelriDor";
    public const string ModGUID = Author + "." + ModName;

    public static MagicalMountsPlugin context = null!;
    public static ManualLogSource MagicalMountsLogger = null!;

    public static readonly ConfigSync ConfigSync = new(ModGUID)
        { DisplayName = ModName, CurrentVersion = ModVersion, MinimumRequiredVersion = ModVersion };

    public static Drops DropsYaml = null!;
    public static Items ItemYaml = null!;
    public static Items SummonYaml = null!;
    public static Items BookYaml = null!;
    public static Items TransformYaml = null!;

    /// <summary>Settings files changed on disk, handed from the watcher's thread to Update.</summary>
    private static readonly ConcurrentQueue<string> ChangedFiles = new();
    private static readonly Dictionary<string, string> LastRead = new();
    internal static string SettingsFolder => Path.Combine(Paths.ConfigPath, "WelriDor", "MagicalMounts");
    private FileSystemWatcher? _watcher;

    private void Awake()
    {
        context = this;
        MagicalMountsLogger = Logger;

        MagicalMounts.Registration.Config.RegisterAll(Config, ModGUID);
        foreach (var key in new[] { MagicalMounts.Registration.Config.AutoRunKey, MagicalMounts.Registration.Config.AscendKey,
                     MagicalMounts.Registration.Config.DescendKey, MagicalMounts.Registration.Config.TakeoffKey, MagicalMounts.Registration.Config.LandKey })
            key.SettingChanged += (_, _) => MagicalMounts.Core.MountController.Input.RefreshConfigKeys();
        foreach (var layout in new[] { MagicalMounts.Registration.Config.MessageScale, MagicalMounts.Registration.Config.MessagePositionX,
                     MagicalMounts.Registration.Config.MessagePositionY })
            layout.SettingChanged += (_, _) => MagicalMounts.Core.Message.RefreshUILayout();

        // Every YAML handler loads its file before any registration (YAML/Creature.cs:57-61).
        DropsYaml = new Drops();
        ItemYaml = new Items("Items.yml");
        SummonYaml = new Items("Summons.yml");
        BookYaml = new Items("Books.yml");
        TransformYaml = new Items("Transforms.yml");
        MagicalMounts.YAML.Creature.Initialize(ConfigSync);
        MagicalMounts.YAML.Mount.Initialize(ConfigSync);
        MagicalMounts.YAML.Piece.Initialize(ConfigSync);
        MagicalMounts.YAML.Saddle.Initialize(ConfigSync);
        MagicalMounts.YAML.Attack.Initialize(ConfigSync);
        MagicalMounts.YAML.Inventory.Initialize(ConfigSync);
        foreach (var handler in new SettingsFile<ItemConfig>[] { ItemYaml, SummonYaml, BookYaml, TransformYaml }) handler.Initialize(ConfigSync);
        DropsYaml.Initialize(ConfigSync);

        MagicalMounts.Registration.Effect.RegisterAll("mm_bundle");
        MagicalMounts.Registration.Object.RegisterAll("mm_bundle");
        // The flight table first: every flight lookup misses until it is filled (Flight.cs:42).
        MagicalMounts.Registration.Flight.RegisterAll();
        MagicalMounts.Registration.Creature.RegisterAll("mm_bundle");
        MagicalMounts.Registration.Attack.RegisterAll("mm_bundle");
        MagicalMounts.Registration.Item.RegisterAll("mm_bundle");
        MagicalMounts.Registration.Mount.RegisterAll("mm_bundle");
        MagicalMounts.Registration.Piece.RegisterAll("mm_bundle");
        MagicalMounts.Registration.Saddle.RegisterAll("mm_bundle");
        MagicalMounts.Registration.Inventory.RegisterAll();
        MagicalMounts.Registration.Drop.RegisterAll();

        MagicalMounts.Registration.Commands.RegisterCommands();
        MagicalMounts.Patches.Creature.AI.Sleep.Init();
        MagicalMounts.Patches.Creature.UI.Camera.RegisterMountPrefix("mm_");

        new Harmony(ModGUID).PatchAll(typeof(MagicalMountsPlugin).Assembly);
        WatchSettings();
        MagicalMountsLogger.LogInfo($"{ModName} v{ModVersion} loaded");
    }

    /// <summary>The bundle shipped with the plug-in; null when it can't be loaded.</summary>
    public static AssetBundle GetAssetBundle(string name) => ItemManager.PrefabManager.RegisterAssetBundle(name, "assets");

    /// <summary>Binds a setting in the plug-in's .cfg; a synced one is also handed to the ConfigSync.</summary>
    public ConfigEntry<T> config<T>(string group, string name, T value, string description, bool synced = true)
    {
        var entry = Config.Bind(group, name, value, description);
        if (synced) ConfigSync.AddConfigEntry(entry).SynchronizedConfig = true;
        return entry;
    }

    /// <summary>
    /// Each settings file's reload. The handlers promise that a saved change takes effect at once,
    /// so a file written on disk is reloaded by its own handler.
    /// </summary>
    private static readonly Dictionary<string, System.Action> Reloads = new()
    {
        ["Creatures.yml"] = MagicalMounts.YAML.Creature.ReloadAndApply,
        ["Mounts.yml"] = MagicalMounts.YAML.Mount.ReloadAndApply,
        ["Pieces.yml"] = MagicalMounts.YAML.Piece.ReloadAndApply,
        ["Saddle.yml"] = MagicalMounts.YAML.Saddle.ReloadAndApply,
        ["Attacks.yml"] = MagicalMounts.YAML.Attack.ReloadAndApply,
        ["Inventories.yml"] = MagicalMounts.YAML.Inventory.ReloadAndApply,
        ["Drops.yml"] = () => DropsYaml.ReloadAndApply(),
        ["Items.yml"] = () => ItemYaml.ReloadAndApply(),
        ["Summons.yml"] = () => SummonYaml.ReloadAndApply(),
        ["Books.yml"] = () => BookYaml.ReloadAndApply(),
        ["Transforms.yml"] = () => TransformYaml.ReloadAndApply()
    };

    private void WatchSettings()
    {
        Directory.CreateDirectory(SettingsFolder);
        foreach (var name in Reloads.Keys) LastRead[name] = ReadOrEmpty(Path.Combine(SettingsFolder, name));
        _watcher = new FileSystemWatcher(SettingsFolder, "*.yml") { NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size };
        _watcher.Changed += (_, e) => ChangedFiles.Enqueue(e.Name!);
        _watcher.Created += (_, e) => ChangedFiles.Enqueue(e.Name!);
        _watcher.Renamed += (_, e) => ChangedFiles.Enqueue(e.Name!);
        _watcher.EnableRaisingEvents = true;
    }

    /// <summary>On the game's main thread: reloads each changed file whose text differs from what was last read.</summary>
    private void Update()
    {
        while (ChangedFiles.TryDequeue(out var name))
        {
            if (!Reloads.TryGetValue(name, out var reload)) continue;
            var path = Path.Combine(SettingsFolder, name);
            var text = ReadOrEmpty(path);
            if (text == LastRead[name]) continue;
            reload();
            LastRead[name] = ReadOrEmpty(path);
        }
    }

    private static string ReadOrEmpty(string path)
    {
        try
        {
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
        catch (IOException)
        {
            return "";
        }
    }
}

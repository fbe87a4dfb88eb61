using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using ServerSync;
using UnityEngine;

/// <summary>
/// The class BepInEx creates. Awake joins every part: settings first, then the registrations,
/// then the Harmony patches.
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

    private void Awake()
    {
        context = this;
        MagicalMountsLogger = Logger;

        MagicalMounts.Registration.Config.RegisterAll(Config, ModGUID);

        MagicalMounts.Registration.Effect.RegisterAll("mm_bundle");
        MagicalMounts.Registration.Object.RegisterAll("mm_bundle");

        new Harmony(ModGUID).PatchAll(typeof(MagicalMountsPlugin).Assembly);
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
}

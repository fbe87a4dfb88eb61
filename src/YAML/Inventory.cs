using System;
using ServerSync;

namespace MagicalMounts.YAML;

/// <summary>
/// Saddlebag size of one creature, in slots.
/// </summary>
public class InventoryConfig
{
    public int Width { get; set; }
    public int Height { get; set; }
}

/// <summary>
/// Holds the saddlebag sizes in Inventories.yml, keyed by creature prefab name, and shares them
/// through a ServerSync value. A creature reads its size when it spawns, so a reload reaches the
/// creatures spawned after it.
/// </summary>
public static class Inventory
{
    private static readonly SettingsFile<InventoryConfig> _file = new("Inventories.yml");

    public static void Initialize(ConfigSync configSync) => _file.Initialize(configSync);

    /// <summary>
    /// The first registration for a prefab wins.
    /// </summary>
    public static void RegisterInventory(string prefabName, int width, int height) =>
        _file.Register(prefabName, new InventoryConfig { Width = width, Height = height });

    /// <summary>
    /// Returns null for a prefab with no entry.
    /// </summary>
    public static InventoryConfig? GetConfig(string prefabName) => _file.GetConfig(prefabName);

    public static void FinalizeAndSave() => _file.FinalizeAndSave();

    public static void ReloadAndApply() => _file.ReloadAndApply();
}

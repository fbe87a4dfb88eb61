using System.Collections.Generic;
using UnityEngine;

namespace MagicalMounts.YAML;

/// <summary>
/// What an item's settings keep of its ItemDrop shared data.
/// </summary>
public class ItemConfig
{
    public string Name { get; set; }
    public string Description { get; set; }
    public float? Weight { get; set; }
    public int? MaxStackSize { get; set; }
}

/// <summary>
/// The settings of one group of items, one file per instance (general items, summons, books,
/// transforms), keyed by item prefab name. A reload writes them onto the item prefabs in ObjectDB.
/// </summary>
public class Items : SettingsFile<ItemConfig>
{
    public Items(string fileName) : base(fileName) { }

    /// <summary>
    /// Reads an item prefab's values; null without an ItemDrop.
    /// </summary>
    public static ItemConfig? FromPrefab(GameObject prefab)
    {
        var shared = prefab.GetComponent<ItemDrop>()?.m_itemData.m_shared;
        return shared == null ? null : new ItemConfig
        {
            Name = shared.m_name,
            Description = shared.m_description,
            Weight = shared.m_weight,
            MaxStackSize = shared.m_maxStackSize
        };
    }

    /// <summary>
    /// For each name with an item prefab in ObjectDB, fills the unset fields of its entry from the
    /// prefab, or adds the prefab's values when it has no entry; a set value is never replaced.
    /// The file is then saved. Does nothing while ObjectDB does not exist.
    /// </summary>
    public void RefreshFromPrefabs(IEnumerable<string> prefabNames)
    {
        if (ObjectDB.instance == null) return;
        foreach (var prefabName in prefabNames)
        {
            var prefab = ObjectDB.instance.GetItemPrefab(prefabName);
            var read = prefab == null ? null : FromPrefab(prefab);
            if (read == null) continue;
            var existing = GetConfig(prefabName);
            if (existing == null)
            {
                Register(prefabName, read);
                continue;
            }
            existing.Name ??= read.Name;
            existing.Description ??= read.Description;
            existing.Weight ??= read.Weight;
            existing.MaxStackSize ??= read.MaxStackSize;
        }
        SaveConfig();
    }

    /// <summary>
    /// An empty name or description leaves the prefab's own.
    /// </summary>
    protected override void Apply()
    {
        foreach (var (prefabName, config) in _configs)
        {
            var shared = ObjectDB.instance?.GetItemPrefab(prefabName)?.GetComponent<ItemDrop>()?.m_itemData.m_shared;
            if (shared == null || config == null) continue;
            if (!string.IsNullOrEmpty(config.Name)) shared.m_name = config.Name;
            if (!string.IsNullOrEmpty(config.Description)) shared.m_description = config.Description;
            Set(ref shared.m_weight, config.Weight);
            Set(ref shared.m_maxStackSize, config.MaxStackSize);
        }
    }
}

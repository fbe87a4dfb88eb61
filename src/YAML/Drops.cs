using System.Collections.Generic;
using YamlDotNet.Serialization;

namespace MagicalMounts.YAML;

/// <summary>
/// The reward pool of one boss. A null value takes Core.Drop's default.
/// </summary>
public class DropPoolConfig
{
    public bool? Enabled { get; set; }
    /// <summary>
    /// one, multiple, all, chance or chancemultiple.
    /// </summary>
    public string DropMode { get; set; }
    public float? DropChance { get; set; }
    public int? MinDrops { get; set; }
    public int? MaxDrops { get; set; }
    public bool? DropPerPlayer { get; set; }
    public bool? ScaleWithPlayers { get; set; }
    public float? PlayerScaleMultiplier { get; set; }
    public bool? AddToInventory { get; set; }
    public string RewardColor { get; set; }
    public string ItemColor { get; set; }
    public string RewardMessage { get; set; }
    [YamlMember(Alias = "reward_sfx")] public string RewardSFX { get; set; }
    [YamlMember(Alias = "reward_vfx")] public string RewardVFX { get; set; }
    public string RewardEmote { get; set; }
    /// <summary>
    /// Item prefab name to its weight in the roll.
    /// </summary>
    public Dictionary<string, float> Items { get; set; }
}

/// <summary>
/// Holds the boss reward pools in Drops.yml, keyed by boss prefab name, and hands them to
/// Core.Drop each time they are saved, reloaded or received from the server.
/// </summary>
public class Drops : SettingsFile<DropPoolConfig>
{
    public Drops() : base("Drops.yml") { }

    /// <summary>
    /// The first registration for a boss wins.
    /// </summary>
    public void RegisterBoss(string bossName, DropPoolConfig config) => Register(bossName, config);

    public override void FinalizeAndSave()
    {
        base.FinalizeAndSave();
        Apply();
    }

    protected override void Apply()
    {
        Core.Drop.ClearDropPools();
        foreach (var (bossName, config) in _configs)
            Core.Drop.RegisterDropPool(bossName, config);
    }
}

using System;
using ServerSync;
using YamlDotNet.Serialization;

namespace MagicalMounts.YAML;

/// <summary>
/// Damage per type. True is the base (untyped) damage.
/// </summary>
public class DamageValues
{
    public float? True { get; set; }
    public float? Slash { get; set; }
    public float? Pierce { get; set; }
    public float? Blunt { get; set; }
    public float? Chop { get; set; }
    public float? Pickaxe { get; set; }
    public float? Fire { get; set; }
    public float? Poison { get; set; }
    public float? Frost { get; set; }
    public float? Lightning { get; set; }
    public float? Spirit { get; set; }
}

/// <summary>
/// Stats of one attack item, as read off its ItemDrop shared data. Stamina and Cooldown are the
/// per-attack values the mount controller uses; they are not on the item.
/// </summary>
public class AttackStats
{
    public DamageValues Damage { get; set; }
    public float? Knockback { get; set; }
    public float? BackstabBonus { get; set; }
    public float? AttackStamina { get; set; }
    public float? DamageMultiplier { get; set; }
    public float? ForceMultiplier { get; set; }
    public float? StaggerMultiplier { get; set; }
    /// <summary>
    /// The status effect's name.
    /// </summary>
    public string AttackStatusEffect { get; set; }
    public float? AttackStatusEffectChance { get; set; }
    public float? AttackRange { get; set; }
    public float? AttackAngle { get; set; }
    public float? AttackHeight { get; set; }
    public float? AttackRayWidth { get; set; }
    /// <summary>
    /// The aliases keep ai_ keys; the naming convention alone would give a_i_attack_range.
    /// </summary>
    [YamlMember(Alias = "ai_attack_range")] public float? AIAttackRange { get; set; }
    [YamlMember(Alias = "ai_attack_range_min")] public float? AIAttackRangeMin { get; set; }
    [YamlMember(Alias = "ai_attack_interval")] public float? AIAttackInterval { get; set; }
    [YamlMember(Alias = "ai_attack_max_angle")] public float? AIAttackMaxAngle { get; set; }
    public float? SpeedFactor { get; set; }
    public int? ToolTier { get; set; }
    public float? Stamina { get; set; }
    public float? Cooldown { get; set; }
}

/// <summary>
/// Holds the attack item stats in Attacks.yml, keyed by attack prefab name, and shares them
/// through a ServerSync value. A reload writes them onto the attack item prefabs in ObjectDB.
/// </summary>
public static class Attack
{
    private static readonly AttackFile _file = new();

    public static void Initialize(ConfigSync configSync) => _file.Initialize(configSync);

    /// <summary>
    /// The first registration for a prefab wins.
    /// </summary>
    public static void RegisterAttack(string prefabName, AttackStats stats) => _file.Register(prefabName, stats);

    /// <summary>
    /// Returns null for a prefab with no entry.
    /// </summary>
    public static AttackStats? GetConfig(string prefabName) => _file.GetConfig(prefabName);

    public static void FinalizeAndSave() => _file.FinalizeAndSave();

    public static void ReloadAndApply() => _file.ReloadAndApply();

    /// <summary>
    /// Null when the attack has no entry or no value.
    /// </summary>
    public static float? GetAttackStaminaCost(string prefabName) => GetConfig(prefabName)?.Stamina;

    public static float? GetAttackCooldown(string prefabName) => GetConfig(prefabName)?.Cooldown;

    private sealed class AttackFile : SettingsFile<AttackStats>
    {
        public AttackFile() : base("Attacks.yml") { }

        /// <summary>
        /// The reverse of Registration.Attack's extraction. Entries without an item prefab in
        /// ObjectDB are skipped, and so is everything while ObjectDB does not exist.
        /// </summary>
        protected override void Apply()
        {
            foreach (var (prefabName, stats) in _configs)
            {
                var shared = ObjectDB.instance?.GetItemPrefab(prefabName)?.GetComponent<ItemDrop>()?.m_itemData.m_shared;
                if (shared == null || stats == null) continue;

                if (stats.Damage is { } damage)
                {
                    Set(ref shared.m_damages.m_damage, damage.True);
                    Set(ref shared.m_damages.m_slash, damage.Slash);
                    Set(ref shared.m_damages.m_pierce, damage.Pierce);
                    Set(ref shared.m_damages.m_blunt, damage.Blunt);
                    Set(ref shared.m_damages.m_chop, damage.Chop);
                    Set(ref shared.m_damages.m_pickaxe, damage.Pickaxe);
                    Set(ref shared.m_damages.m_fire, damage.Fire);
                    Set(ref shared.m_damages.m_poison, damage.Poison);
                    Set(ref shared.m_damages.m_frost, damage.Frost);
                    Set(ref shared.m_damages.m_lightning, damage.Lightning);
                    Set(ref shared.m_damages.m_spirit, damage.Spirit);
                }

                Set(ref shared.m_attackForce, stats.Knockback);
                Set(ref shared.m_backstabBonus, stats.BackstabBonus);
                Set(ref shared.m_attack.m_attackStamina, stats.AttackStamina);
                Set(ref shared.m_attack.m_damageMultiplier, stats.DamageMultiplier);
                Set(ref shared.m_attack.m_forceMultiplier, stats.ForceMultiplier);
                Set(ref shared.m_attack.m_staggerMultiplier, stats.StaggerMultiplier);
                // A name with no status effect in ObjectDB keeps the current one.
                if (!string.IsNullOrEmpty(stats.AttackStatusEffect))
                    shared.m_attackStatusEffect = ObjectDB.instance.GetStatusEffect(stats.AttackStatusEffect.GetStableHashCode()) ?? shared.m_attackStatusEffect;
                Set(ref shared.m_attackStatusEffectChance, stats.AttackStatusEffectChance);
                Set(ref shared.m_attack.m_attackRange, stats.AttackRange);
                Set(ref shared.m_attack.m_attackAngle, stats.AttackAngle);
                Set(ref shared.m_attack.m_attackHeight, stats.AttackHeight);
                Set(ref shared.m_attack.m_attackRayWidth, stats.AttackRayWidth);
                Set(ref shared.m_aiAttackRange, stats.AIAttackRange);
                Set(ref shared.m_aiAttackRangeMin, stats.AIAttackRangeMin);
                Set(ref shared.m_aiAttackInterval, stats.AIAttackInterval);
                Set(ref shared.m_aiAttackMaxAngle, stats.AIAttackMaxAngle);
                Set(ref shared.m_attack.m_speedFactor, stats.SpeedFactor);
                Set(ref shared.m_toolTier, stats.ToolTier);
            }
        }
    }
}

/*
 * Keeps a table of creature settings keyed by prefab name, stores it as a hand-formatted YAML file
 * under the BepInEx config folder, and copies values onto the components of game prefabs. The
 * order of calls at startup matters. Initialize stores the ConfigSync and loads the file,
 * RegisterCreature collects defaults, and FinalizeAndSave merges those defaults under the file's
 * entries, creates the synced string value once and rewrites the file. After that, the server
 * pushes text to clients through that value, and each client replaces its table in
 * OnYamlDataChanged and rewrites its own file. ReloadAndApply and the sync handler both raise
 * OnConfigReloaded so that listeners can apply the new settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BepInEx;
using MagicalMounts.YAML.Utils;
using ServerSync;
using UnityEngine;
using YamlDotNet.Core;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace MagicalMounts.YAML;

public static class Creature
{
    /// <summary>
    /// Resolves under BepInEx's config root, so the file sits in a WelriDor/MagicalMounts folder
    /// there. LoadConfig creates that folder when it is missing.
    /// </summary>
    private static readonly string ConfigFolderPath = Path.Combine(Paths.ConfigPath, "WelriDor", "MagicalMounts");
    private static readonly string ConfigFileName = "Creatures.yml";
    private static readonly string ConfigFilePath = Path.Combine(ConfigFolderPath, ConfigFileName);

    /// <summary>
    /// Maps a prefab name to its settings. The dictionary uses the default ordinal, case-sensitive
    /// string comparison, so a key in the file must match the prefab name exactly. Loads replace
    /// this reference as a whole rather than editing it, so anything that kept the old dictionary
    /// keeps the old values.
    /// </summary>
    private static Dictionary<string, CreatureConfig> _creatureConfigs = new();

    /// <summary>
    /// Created only in FinalizeAndSave, and only once Initialize has supplied a ConfigSync. Until
    /// then the pushes in LoadConfig and SaveConfig and the change handler do nothing, because each
    /// of them checks for null.
    /// </summary>
    private static CustomSyncedValue<string>? _syncedYamlData;
    /// <summary>
    /// While true, LoadConfig and SaveConfig never write into the synced value. ReloadAndApply holds
    /// it true for the listener call, OnYamlDataChanged for the whole load and listener call.
    /// </summary>
    private static bool _isUpdatingFromSync = false;
    /// <summary>
    /// Set by Initialize. Without it FinalizeAndSave never creates the synced value, and the table
    /// stays local to this process.
    /// </summary>
    private static ConfigSync? _configSync;

    /// <summary>
    /// Produces the compact form that becomes the synced value's initial text and that SaveConfig
    /// pushes to clients. It is not what goes to disk; GenerateFormattedYaml writes the file. With
    /// underscored naming, the property WalkSpeed is written as walk_speed.
    /// </summary>
    private static readonly ISerializer _serializer = YamlHelper.CreateSerializerBuilder()
        .WithNamingConvention(UnderscoredNamingConvention.Instance)
        .Build();

    /// <summary>
    /// Uses the same naming as the serializer, so the file key run_speed fills RunSpeed.
    /// IgnoreUnmatchedProperties lets unknown keys pass without an exception. The trailing '#
    /// Default' notes are YAML comments, so the parser skips them.
    /// </summary>
    private static readonly IDeserializer _deserializer = YamlHelper.CreateDeserializerBuilder()
        .WithNamingConvention(UnderscoredNamingConvention.Instance)
        .IgnoreUnmatchedProperties()
        .Build();

    /// <summary>
    /// Raised by ReloadAndApply after a reload from disk and by OnYamlDataChanged after a synced
    /// update. Both times _isUpdatingFromSync is true, so a handler that saves or loads does not
    /// push back into the synced value.
    /// </summary>
    public static event System.Action? OnConfigReloaded;

    /// <summary>
    /// Must run before FinalizeAndSave for syncing to be set up. The load here happens before the
    /// synced value exists, so nothing is pushed. If the file is missing, LoadConfig writes it from
    /// whatever has been registered so far, which is nothing if this runs before any
    /// RegisterCreature call.
    /// </summary>
    public static void Initialize(ConfigSync configSync)
    {
        _configSync = configSync;
        LoadConfig();
    }

    /// <summary>
    /// Records a default only for names not already in the table. The first registration for a name
    /// wins and later ones are ignored, as are registrations for names an earlier load already
    /// filled in. Defaults are merged with the file only when FinalizeAndSave runs.
    /// </summary>
    public static void RegisterCreature(string prefabName, CreatureConfig config)
    {
        if (!_creatureConfigs.ContainsKey(prefabName))
        {
            _creatureConfigs[prefabName] = config;
        }
    }

    /// <summary>
    /// Does nothing while the table is empty. Otherwise it copies the current table as defaults,
    /// replaces the table with the file's entries, adds back each default whose key the file lacks,
    /// sets up the synced value and rewrites the file.
    /// </summary>
    public static void FinalizeAndSave()
    {
        if (_creatureConfigs.Count > 0)
        {
            // The copy keeps the registered defaults after _creatureConfigs is reassigned below.
            var defaultConfigs = new Dictionary<string, CreatureConfig>(_creatureConfigs);

            if (File.Exists(ConfigFilePath))
            {
                string content = File.ReadAllText(ConfigFilePath);
                try
                {
                    var loadedConfigs = _deserializer.Deserialize<Dictionary<string, CreatureConfig>>(content);
                    // A file that parses to null or to no entries leaves an empty table, so the
                    // merge below restores every default.
                    if (loadedConfigs != null && loadedConfigs.Count > 0)
                    {
                        _creatureConfigs = loadedConfigs;
                    }
                    else
                    {
                        _creatureConfigs = new Dictionary<string, CreatureConfig>();
                    }
                }
                catch (YamlException yamlEx)
                {
                    MagicalMountsPlugin.MagicalMountsLogger.LogError("[Creature.yml] YAML PARSE ERROR!");
                    MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Creature.yml] File: {ConfigFilePath}");
                    if (yamlEx.Start.Line > 0)
                        MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Creature.yml] Location: Line {yamlEx.Start.Line}, Column {yamlEx.Start.Column}");
                    MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Creature.yml] Error: {yamlEx.Message}");
                    // Returning here leaves the table as it was before the read, which holds the
                    // registered defaults. No synced value is created and SaveConfig is skipped,
                    // so the file that failed to parse is not overwritten.
                    return;
                }
                catch (Exception ex)
                {
                    MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Creature.yml] Error loading config!");
                    MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Creature.yml] File: {ConfigFilePath}");
                    MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Creature.yml] Error: {ex.Message}");
                    // Has the same outcome as the YAML error above: the defaults stay in memory,
                    // and the file and the sync setup are left untouched.
                    return;
                }
            }

            // File entries win, and only missing keys take the default. Example: defaults A and B
            // with a file holding B and C gives B and C as written in the file, plus A from the
            // defaults.
            foreach (var kvp in defaultConfigs)
            {
                if (!_creatureConfigs.ContainsKey(kvp.Key))
                {
                    _creatureConfigs[kvp.Key] = kvp.Value;
                }
            }

            // The null check makes this run once, so a second FinalizeAndSave call neither creates
            // another value nor subscribes the handler twice. The initial value is the serializer
            // output of the merged table.
            if (_syncedYamlData == null && _configSync != null)
            {
                var yamlString = _serializer.Serialize(_creatureConfigs);
                _syncedYamlData = new CustomSyncedValue<string>(_configSync, "CreatureConfigYaml", yamlString);
                _syncedYamlData.ValueChanged += OnYamlDataChanged;
            }

            // Rewrites the file in the generated layout, so hand-written comments and key order
            // are replaced and newly merged defaults appear. The synced value was just created
            // from the same serializer output, so SaveConfig's comparison finds no change and does
            // not push.
            SaveConfig();
        }
    }

    /// <summary>
    /// Only the server, or a process with no ZNet instance, reloads from disk. A connected client
    /// returns at once and gets its data through OnYamlDataChanged instead.
    /// </summary>
    public static void ReloadAndApply()
    {
        if (ZNet.instance != null && !ZNet.instance.IsServer())
            return;

        // On the server, LoadConfig pushes the reloaded file to the clients.
        LoadConfig();

        // Listeners run while the flag is set; it is cleared even when one throws.
        _isUpdatingFromSync = true;
        try
        {
            OnConfigReloaded?.Invoke();
        }
        finally
        {
            _isUpdatingFromSync = false;
        }

        // The success message is logged only for reloads after the player has spawned and outside
        // the initial load, as Reload tracks them.
        if (MagicalMounts.YAML.Utils.Reload.PlayerHasSpawned && !MagicalMounts.YAML.Utils.Reload.IsInitialLoad)
        {
            MagicalMountsPlugin.MagicalMountsLogger.LogInfo("[Creatures.yml] ✔ Config reloaded successfully");
        }
    }

    /// <summary>
    /// Returns null for a prefab name that has no entry, including when the name differs only in
    /// letter case.
    /// </summary>
    public static CreatureConfig? GetConfig(string prefabName)
    {
        return _creatureConfigs.TryGetValue(prefabName, out var config) ? config : null;
    }

    /// <summary>
    /// Writes settings onto a prefab's components. A value is applied only when it is set and the
    /// component that owns it exists, so a null setting keeps the prefab's own value. Spawning,
    /// rest, respawn, flight, armor, food and drop settings are not read in this method.
    /// </summary>
    public static void ApplyConfig(GameObject prefab, CreatureConfig config)
    {
        if (prefab == null || config == null) return;

        var humanoid = prefab.GetComponent<Humanoid>();
        // Each lookup may return null, and each group below checks its own component. Health goes
        // on Humanoid, while the name and movement values go on Character.
        var character = prefab.GetComponent<Character>();
        var baseAI = prefab.GetComponent<BaseAI>();
        var monsterAI = prefab.GetComponent<MonsterAI>();
        var tameable = prefab.GetComponent<Tameable>();
        // The true argument includes inactive children in the search, and the stamina values go
        // onto the first Sadle found.
        var sadle = prefab.GetComponentInChildren<Sadle>(true);

        // An empty name is treated like a missing one and leaves m_name unchanged.
        if (!string.IsNullOrEmpty(config.Name) && character != null)
            character.m_name = config.Name;
        if (config.Health.HasValue && humanoid != null)
            humanoid.m_health = config.Health.Value;

        if (sadle != null)
        {
            if (config.Stamina.HasValue)
                sadle.m_maxStamina = config.Stamina.Value;
            if (config.StaminaRegen.HasValue)
                sadle.m_staminaRegen = config.StaminaRegen.Value;
            if (config.StaminaRegenHungry.HasValue)
                sadle.m_staminaRegenHungry = config.StaminaRegenHungry.Value;
        }

        // Values are parsed with the case-sensitive Enum.TryParse overload, so 'resistant' or a
        // misspelling is skipped and the prefab keeps its value. A key must match one of the ten
        // names exactly, and any other key is ignored.
        if (config.DamageModifiers != null && character != null)
        {
            foreach (var kvp in config.DamageModifiers)
            {
                if (Enum.TryParse<HitData.DamageModifier>(kvp.Value, out var modifier))
                {
                    switch (kvp.Key)
                    {
                        case "Blunt":
                            character.m_damageModifiers.m_blunt = modifier;
                            break;
                        case "Slash":
                            character.m_damageModifiers.m_slash = modifier;
                            break;
                        case "Pierce":
                            character.m_damageModifiers.m_pierce = modifier;
                            break;
                        case "Chop":
                            character.m_damageModifiers.m_chop = modifier;
                            break;
                        case "Pickaxe":
                            character.m_damageModifiers.m_pickaxe = modifier;
                            break;
                        case "Fire":
                            character.m_damageModifiers.m_fire = modifier;
                            break;
                        case "Frost":
                            character.m_damageModifiers.m_frost = modifier;
                            break;
                        case "Lightning":
                            character.m_damageModifiers.m_lightning = modifier;
                            break;
                        case "Poison":
                            character.m_damageModifiers.m_poison = modifier;
                            break;
                        case "Spirit":
                            character.m_damageModifiers.m_spirit = modifier;
                            break;
                    }
                }
            }
        }

        // The movement, jump, swim, fly and tolerance values all need Character. A prefab without
        // one keeps its own value for each of them.
        if (character != null)
        {
            if (config.CrouchSpeed.HasValue)
                character.m_crouchSpeed = config.CrouchSpeed.Value;
            if (config.WalkSpeed.HasValue)
                character.m_walkSpeed = config.WalkSpeed.Value;
            if (config.Speed.HasValue)
                character.m_speed = config.Speed.Value;
            if (config.RunSpeed.HasValue)
                character.m_runSpeed = config.RunSpeed.Value;
            if (config.TurnSpeed.HasValue)
                character.m_turnSpeed = config.TurnSpeed.Value;
            if (config.RunTurnSpeed.HasValue)
                character.m_runTurnSpeed = config.RunTurnSpeed.Value;
            if (config.Acceleration.HasValue)
                character.m_acceleration = config.Acceleration.Value;
            if (config.JumpForce.HasValue)
                character.m_jumpForce = config.JumpForce.Value;
            if (config.JumpForceForward.HasValue)
                character.m_jumpForceForward = config.JumpForceForward.Value;
            if (config.JumpForceTiredFactor.HasValue)
                character.m_jumpForceTiredFactor = config.JumpForceTiredFactor.Value;
            if (config.JumpStaminaUsage.HasValue)
                character.m_jumpStaminaUsage = config.JumpStaminaUsage.Value;
            if (config.AirControl.HasValue)
                character.m_airControl = config.AirControl.Value;
            if (config.CanSwim.HasValue)
                character.m_canSwim = config.CanSwim.Value;
            if (config.SwimDepth.HasValue)
                character.m_swimDepth = config.SwimDepth.Value;
            if (config.SwimSpeed.HasValue)
                character.m_swimSpeed = config.SwimSpeed.Value;
            if (config.SwimTurnSpeed.HasValue)
                character.m_swimTurnSpeed = config.SwimTurnSpeed.Value;
            if (config.SwimAcceleration.HasValue)
                character.m_swimAcceleration = config.SwimAcceleration.Value;
            if (config.FlySlowSpeed.HasValue)
                character.m_flySlowSpeed = config.FlySlowSpeed.Value;
            if (config.FlyFastSpeed.HasValue)
                character.m_flyFastSpeed = config.FlyFastSpeed.Value;
            if (config.FlyTurnSpeed.HasValue)
                character.m_flyTurnSpeed = config.FlyTurnSpeed.Value;
            if (config.TolerateFire.HasValue)
                character.m_tolerateFire = config.TolerateFire.Value;
            if (config.TolerateWater.HasValue)
                character.m_tolerateWater = config.TolerateWater.Value;
            if (config.TolerateSmoke.HasValue)
                character.m_tolerateSmoke = config.TolerateSmoke.Value;
            if (config.TolerateTar.HasValue)
                character.m_tolerateTar = config.TolerateTar.Value;
        }

        // Detection and avoidance values apply to any BaseAI. The aggression block below needs
        // MonsterAI.
        if (baseAI != null)
        {
            if (config.ViewRange.HasValue)
                baseAI.m_viewRange = config.ViewRange.Value;
            if (config.ViewAngle.HasValue)
                baseAI.m_viewAngle = config.ViewAngle.Value;
            if (config.HearRange.HasValue)
                baseAI.m_hearRange = config.HearRange.Value;
            // MistVision is numeric in the settings and becomes a bool by its sign: 0.5 gives
            // true, while 0 or -1 gives false.
            if (config.MistVision.HasValue)
                baseAI.m_mistVision = config.MistVision.Value > 0f;
            if (config.Aggravatable.HasValue)
                baseAI.m_aggravatable = config.Aggravatable.Value;
            if (config.AvoidFire.HasValue)
                baseAI.m_avoidFire = config.AvoidFire.Value;
            if (config.AfraidOfFire.HasValue)
                baseAI.m_afraidOfFire = config.AfraidOfFire.Value;
            if (config.AvoidWater.HasValue)
                baseAI.m_avoidWater = config.AvoidWater.Value;
        }

        if (monsterAI != null)
        {
            if (config.AlertRange.HasValue)
                monsterAI.m_alertRange = config.AlertRange.Value;
            if (config.MaxChaseDistance.HasValue)
                monsterAI.m_maxChaseDistance = config.MaxChaseDistance.Value;
            if (config.AttackPlayerObjects.HasValue)
                monsterAI.m_attackPlayerObjects = config.AttackPlayerObjects.Value;
            if (config.EnableHuntPlayer.HasValue)
                monsterAI.m_enableHuntPlayer = config.EnableHuntPlayer.Value;
            if (config.CirculateWhileCharging.HasValue)
                monsterAI.m_circulateWhileCharging = config.CirculateWhileCharging.Value;
        }

        // Only these two taming values are applied here. can_be_tamed, faction and food_items are
        // not read in this method.
        if (tameable != null)
        {
            if (config.FedDuration.HasValue)
                tameable.m_fedDuration = config.FedDuration.Value;
            if (config.TamingTime.HasValue)
                tameable.m_tamingTime = config.TamingTime.Value;
        }
    }

    /// <summary>
    /// Reads the file into the table and, on the server, pushes the raw text. A missing file is
    /// created from the current table. Any exception is logged with its full details and leaves in
    /// place whatever the steps before it had already set.
    /// </summary>
    private static void LoadConfig()
    {
        try
        {
            // Creating the folder first gives SaveConfig in the else branch a place to write.
            if (!Directory.Exists(ConfigFolderPath))
            {
                Directory.CreateDirectory(ConfigFolderPath);
            }

            if (File.Exists(ConfigFilePath))
            {
                string content = "";
                // Reads up to three times and stops early only once the text exceeds 50,000
                // characters. Shorter files are read all three times with 100 ms pauses between
                // reads, and the last read is the one used. Example: a 12,000-character file costs
                // three reads and 200 ms of blocking on the calling thread.
                int retryCount = 3;
                for (int i = 0; i < retryCount; i++)
                {
                    content = File.ReadAllText(ConfigFilePath);
                    if (content.Length > 50000)
                    {
                        break;
                    }
                    if (i < retryCount - 1)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }

                // An empty file is ignored: the table, the synced value and the file all stay as
                // they were.
                if (content.Length == 0)
                    return;

                // A document the deserializer turns into null becomes an empty dictionary, so
                // every creature loses its entry. Deserialize exceptions go to the catch below and
                // leave the previous dictionary in place.
                // Replaces the whole dictionary with the file's contents. Registered defaults are
                // not merged back here; only FinalizeAndSave merges them.
                _creatureConfigs = _deserializer.Deserialize<Dictionary<string, CreatureConfig>>(content) ?? new Dictionary<string, CreatureConfig>();

                // Pushes the raw file text, comments included, and does so only on the server,
                // outside a sync, and only when it differs, so an unchanged file raises
                // no ValueChanged. SaveConfig pushes the plain serializer output instead, so the
                // synced value may hold either form of the same data.
                if (!_isUpdatingFromSync && _syncedYamlData != null && (ZNet.instance?.IsServer() ?? false) && _syncedYamlData.Value != content)
                {
                    _syncedYamlData.Value = content;
                }
            }
            else
            {
                // SaveConfig writes the current table. When Initialize runs before any
                // registration, that table is empty and the file holds only the header.
                SaveConfig();
            }
        }
        catch (Exception ex)
        {
            MagicalMountsPlugin.MagicalMountsLogger.LogError($"Error loading creature config: {ex}");
        }
    }

    /// <summary>
    /// Writes the formatted text to disk, then pushes the compact serializer form to clients. The
    /// push happens only on the server, only outside a sync, and only when the text differs, so
    /// saving the same table twice sends nothing the second time. Errors are logged with their
    /// message only.
    /// </summary>
    private static void SaveConfig()
    {
        try
        {
            string yaml = GenerateFormattedYaml();
            File.WriteAllText(ConfigFilePath, yaml);

            var yamlString = _serializer.Serialize(_creatureConfigs);
            if (!_isUpdatingFromSync && _syncedYamlData != null && (ZNet.instance?.IsServer() ?? false) && _syncedYamlData.Value != yamlString)
            {
                _syncedYamlData.Value = yamlString;
            }
        }
        catch (Exception ex)
        {
            MagicalMountsPlugin.MagicalMountsLogger.LogError($"Error saving creature config: {ex.Message}");
        }
    }

    /// <summary>
    /// Pads with spaces so that the trailing comment starts at the given column. Example: '  name:
    /// Lox' is 11 characters, so at column 100 it gets 89 spaces. A line already 100 characters or
    /// longer gets one space, so the # still follows whitespace, which YAML requires before a
    /// comment.
    /// </summary>
    private static string PadToColumn(string text, int column)
    {
        if (text.Length >= column)
            return text + " ";
        return text + new string(' ', column - text.Length);
    }

    /// <summary>
    /// Formats a value for the YAML text. Float, double and decimal values use the invariant
    /// culture, so 1.5 is written as 1.5 even where the locale uses a decimal comma, and bools
    /// become lowercase. A boxed nullable arrives as its underlying value or as null. Null becomes
    /// an empty string, which a YAML parser reads back as null.
    /// </summary>
    private static string F(object? value) => value switch
    {
        float v => v.ToString(System.Globalization.CultureInfo.InvariantCulture),
        double v => v.ToString(System.Globalization.CultureInfo.InvariantCulture),
        decimal v => v.ToString(System.Globalization.CultureInfo.InvariantCulture),
        bool v => v.ToString().ToLower(),
        _ => value?.ToString() ?? ""
    };

    /// <summary>
    /// Unlike F, these two helpers substitute a value for null: FB gives 'false' and FN gives '0'.
    /// </summary>
    private static string FB(bool? value) => value?.ToString().ToLower() ?? "false";
    private static string FN(float? value) => value?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "0";

    /// <summary>
    /// Builds the text written to disk. Entries are grouped by Category.GetCategory and written in
    /// the order of Category.CategoryOrder. A category that is not in that list is not written at
    /// all, so its entries are missing from the file once it is rewritten. Within a category,
    /// entries follow the dictionary's enumeration order. Each field line ends with a '# Default:'
    /// comment that shows the current value, not a separate default.
    /// </summary>
    private static string GenerateFormattedYaml()
    {
        var sb = new StringBuilder();

        // The header is rebuilt on every save, so any hand edits to it are replaced.
        sb.AppendLine("# ========================================");
        sb.AppendLine("# MagicalMounts - Creature Configuration");
        sb.AppendLine("# ========================================");
        sb.AppendLine("# Configure stats, spawning, taming, and drops for all wild creatures");
        sb.AppendLine("# Changes take effect after server restart or config reload");
        sb.AppendLine();

        var categories = new Dictionary<string, List<KeyValuePair<string, CreatureConfig>>>();
        foreach (var kvp in _creatureConfigs)
        {
            var category = Category.GetCategory(kvp.Key);
            if (!categories.ContainsKey(category))
                categories[category] = new List<KeyValuePair<string, CreatureConfig>>();
            categories[category].Add(kvp);
        }

        // Walking CategoryOrder, rather than the grouped dictionary, fixes the order of sections.
        // A category with no entries gets no heading.
        foreach (var categoryName in Category.CategoryOrder)
        {
            if (!categories.ContainsKey(categoryName))
                continue;

            sb.AppendLine($"# ===== {categoryName.ToUpper()} =====");
            sb.AppendLine();

            foreach (var kvp in categories[categoryName])
            {
                // The prefab name becomes a top-level mapping key, and the fields below are
                // indented two spaces under it.
                sb.AppendLine($"{kvp.Key}:");

                var c = kvp.Value;

                sb.AppendLine("  # ===== DISPLAY =====");
                sb.AppendLine(PadToColumn($"  name: {F(c.Name)}", 100) + $"# Default: {F(c.Name)} | Display name for this creature");
                sb.AppendLine();

                sb.AppendLine("  # ===== CREATURE STATS =====");
                sb.AppendLine(PadToColumn($"  health: {F(c.Health)}", 100) + $"# Default: {F(c.Health)} | Creature health");
                sb.AppendLine(PadToColumn($"  stamina: {F(c.Stamina)}", 100) + $"# Default: {F(c.Stamina)} | Max stamina when mounted");
                sb.AppendLine(PadToColumn($"  stamina_regen: {F(c.StaminaRegen)}", 100) + $"# Default: {F(c.StaminaRegen)} | Stamina regen per second");
                sb.AppendLine(PadToColumn($"  stamina_regen_hungry: {F(c.StaminaRegenHungry)}", 100) + $"# Default: {F(c.StaminaRegenHungry)} | Stamina regen when hungry");
                sb.AppendLine();

                sb.AppendLine("  # ===== DAMAGE RESISTANCES =====");
                sb.AppendLine(PadToColumn($"  damage_modifiers:", 100) + $"# Damage type resistances");
                // All ten types are written for every creature. A type missing from
                // DamageModifiers is written as Normal, so after a save and reload ApplyConfig
                // sets it to Normal explicitly.
                var damageTypes = new[] { "Blunt", "Slash", "Pierce", "Chop", "Pickaxe", "Fire", "Frost", "Lightning", "Poison", "Spirit" };
                foreach (var damageType in damageTypes)
                {
                    string value = "Normal";
                    if (c.DamageModifiers != null && c.DamageModifiers.ContainsKey(damageType))
                    {
                        value = c.DamageModifiers[damageType];
                    }
                    sb.AppendLine(PadToColumn($"    {damageType}: {value}", 100) + $"# Default: {value} | Options: Normal, Resistant, Weak, Immune, Ignore, VeryResistant, VeryWeak | Damage resistance type");
                }
                sb.AppendLine();

                sb.AppendLine("  # ===== MOVEMENT - GROUND =====");
                sb.AppendLine(PadToColumn($"  crouch_speed: {F(c.CrouchSpeed)}", 100) + $"# Default: {F(c.CrouchSpeed)} | Crouching speed");
                sb.AppendLine(PadToColumn($"  walk_speed: {F(c.WalkSpeed)}", 100) + $"# Default: {F(c.WalkSpeed)} | Walking speed");
                sb.AppendLine(PadToColumn($"  speed: {F(c.Speed)}", 100) + $"# Default: {F(c.Speed)} | Base movement speed");
                sb.AppendLine(PadToColumn($"  run_speed: {F(c.RunSpeed)}", 100) + $"# Default: {F(c.RunSpeed)} | Running speed");
                sb.AppendLine(PadToColumn($"  turn_speed: {F(c.TurnSpeed)}", 100) + $"# Default: {F(c.TurnSpeed)} | Turn speed while walking");
                sb.AppendLine(PadToColumn($"  run_turn_speed: {F(c.RunTurnSpeed)}", 100) + $"# Default: {F(c.RunTurnSpeed)} | Turn speed while running");
                sb.AppendLine(PadToColumn($"  acceleration: {F(c.Acceleration)}", 100) + $"# Default: {F(c.Acceleration)} | Movement acceleration");
                sb.AppendLine();

                sb.AppendLine("  # ===== MOVEMENT - JUMPING =====");
                sb.AppendLine(PadToColumn($"  jump_force: {F(c.JumpForce)}", 100) + $"# Default: {F(c.JumpForce)} | Vertical jump force");
                sb.AppendLine(PadToColumn($"  jump_force_forward: {F(c.JumpForceForward)}", 100) + $"# Default: {F(c.JumpForceForward)} | Forward momentum when jumping");
                sb.AppendLine(PadToColumn($"  jump_force_tired_factor: {F(c.JumpForceTiredFactor)}", 100) + $"# Default: {F(c.JumpForceTiredFactor)} | Jump force multiplier when tired");
                sb.AppendLine(PadToColumn($"  jump_stamina_usage: {F(c.JumpStaminaUsage)}", 100) + $"# Default: {F(c.JumpStaminaUsage)} | Stamina cost per jump");
                sb.AppendLine(PadToColumn($"  air_control: {F(c.AirControl)}", 100) + $"# Default: {F(c.AirControl)} | Air control while jumping/flying");
                sb.AppendLine();

                sb.AppendLine("  # ===== MOVEMENT - SWIMMING =====");
                // Nullable bools are written with ?.ToString().ToLower(). Null gives an empty
                // value, which reads back as null, and true gives 'true'. Every bool field below
                // uses the same pattern.
                sb.AppendLine(PadToColumn($"  can_swim: {c.CanSwim?.ToString().ToLower()}", 100) + $"# Default: {c.CanSwim?.ToString().ToLower()} | Options: true, false | Can swim in water");
                sb.AppendLine(PadToColumn($"  swim_depth: {F(c.SwimDepth)}", 100) + $"# Default: {F(c.SwimDepth)} | Minimum water depth to swim");
                sb.AppendLine(PadToColumn($"  swim_speed: {F(c.SwimSpeed)}", 100) + $"# Default: {F(c.SwimSpeed)} | Swimming speed");
                sb.AppendLine(PadToColumn($"  swim_turn_speed: {F(c.SwimTurnSpeed)}", 100) + $"# Default: {F(c.SwimTurnSpeed)} | Turn speed while swimming");
                sb.AppendLine(PadToColumn($"  swim_acceleration: {F(c.SwimAcceleration)}", 100) + $"# Default: {F(c.SwimAcceleration)} | Swimming acceleration");
                sb.AppendLine();

                // Flight keys are written only for prefabs that Flight.HasConfig accepts. For any
                // other prefab, fly_ and flight_ values in the table are left out, so they are
                // lost when this text replaces the file.
                bool hasFlightConfig = MagicalMounts.Registration.Flight.HasConfig(kvp.Key);
                if (hasFlightConfig)
                {
                    sb.AppendLine("  # ===== FLIGHT CONTROLLER =====");
                    sb.AppendLine("  # Base Speeds");
                    sb.AppendLine(PadToColumn($"  fly_slow_speed: {F(c.FlySlowSpeed)}", 100) + $"# Default: {F(c.FlySlowSpeed)} | Slow flying speed");
                    sb.AppendLine(PadToColumn($"  fly_fast_speed: {F(c.FlyFastSpeed)}", 100) + $"# Default: {F(c.FlyFastSpeed)} | Fast flying speed");
                    sb.AppendLine(PadToColumn($"  fly_turn_speed: {F(c.FlyTurnSpeed)}", 100) + $"# Default: {F(c.FlyTurnSpeed)} | Turn speed while flying");
                    sb.AppendLine();
                    sb.AppendLine("  # Altitude");
                    sb.AppendLine(PadToColumn($"  flight_min_altitude: {F(c.FlightMinAltitude)}", 100) + $"# Default: {F(c.FlightMinAltitude)} | Minimum flight altitude");
                    sb.AppendLine(PadToColumn($"  flight_ground_clearance: {F(c.FlightGroundClearance)}", 100) + $"# Default: {F(c.FlightGroundClearance)} | Distance above ground");
                    sb.AppendLine();
                    sb.AppendLine("  # Altitude Control");
                    sb.AppendLine(PadToColumn($"  flight_altitude_drift: {F(c.FlightAltitudeDrift)}", 100) + $"# Default: {F(c.FlightAltitudeDrift)} | Downward force during forward flight");
                    sb.AppendLine(PadToColumn($"  flight_altitude_lift: {F(c.FlightAltitudeLift)}", 100) + $"# Default: {F(c.FlightAltitudeLift)} | Upward compensation during forward flight");
                    sb.AppendLine();
                    sb.AppendLine("  # Ascend/Descend");
                    sb.AppendLine(PadToColumn($"  flight_ascend_speed: {F(c.FlightAscendSpeed)}", 100) + $"# Default: {F(c.FlightAscendSpeed)} | Ascend speed");
                    sb.AppendLine(PadToColumn($"  flight_descend_speed: {F(c.FlightDescendSpeed)}", 100) + $"# Default: {F(c.FlightDescendSpeed)} | Descend speed");
                    sb.AppendLine();
                    sb.AppendLine("  # Boost");
                    sb.AppendLine(PadToColumn($"  flight_sprint_multiplier: {F(c.FlightSprintMultiplier)}", 100) + $"# Default: {F(c.FlightSprintMultiplier)} | Speed multiplier when sprinting");
                    sb.AppendLine(PadToColumn($"  flight_sky_piercer_multiplier: {F(c.FlightSkyPiercerMultiplier)}", 100) + $"# Default: {F(c.FlightSkyPiercerMultiplier)} | Boost for Shift+W+Space");
                    sb.AppendLine(PadToColumn($"  flight_power_dive_multiplier: {F(c.FlightPowerDiveMultiplier)}", 100) + $"# Default: {F(c.FlightPowerDiveMultiplier)} | Boost for Shift+W+Ctrl");
                    sb.AppendLine();
                    // The physics block appears only when FlightMaxSpeed is set and above zero.
                    // With 0 or null, the five physics keys are left out of the file and read back
                    // as null after a reload.
                    if (c.FlightMaxSpeed.HasValue && c.FlightMaxSpeed.Value > 0f)
                    {
                        sb.AppendLine("  # Physics");
                        sb.AppendLine(PadToColumn($"  flight_max_speed: {F(c.FlightMaxSpeed)}", 100) + $"# Default: {F(c.FlightMaxSpeed)} | Sprint/fast fly speed");
                        sb.AppendLine(PadToColumn($"  flight_min_speed: {F(c.FlightMinSpeed)}", 100) + $"# Default: {F(c.FlightMinSpeed)} | Normal walk/slow fly speed");
                        sb.AppendLine(PadToColumn($"  flight_acceleration: {F(c.FlightAcceleration)}", 100) + $"# Default: {F(c.FlightAcceleration)} | Acceleration");
                        sb.AppendLine(PadToColumn($"  flight_deceleration: {F(c.FlightDeceleration)}", 100) + $"# Default: {F(c.FlightDeceleration)} | Deceleration");
                        sb.AppendLine(PadToColumn($"  flight_air_drag: {F(c.FlightAirDrag)}", 100) + $"# Default: {F(c.FlightAirDrag)} | Air resistance");
                        sb.AppendLine();
                    }
                    sb.AppendLine("  # Rotation");
                    sb.AppendLine(PadToColumn($"  flight_bank_angle_max: {F(c.FlightBankAngleMax)}", 100) + $"# Default: {F(c.FlightBankAngleMax)} | Max bank angle when turning");
                    sb.AppendLine(PadToColumn($"  flight_bank_speed: {F(c.FlightBankSpeed)}", 100) + $"# Default: {F(c.FlightBankSpeed)} | How fast banking happens");
                    sb.AppendLine(PadToColumn($"  flight_pitch_angle_max: {F(c.FlightPitchAngleMax)}", 100) + $"# Default: {F(c.FlightPitchAngleMax)} | Max pitch angle");
                    sb.AppendLine(PadToColumn($"  flight_pitch_speed: {F(c.FlightPitchSpeed)}", 100) + $"# Default: {F(c.FlightPitchSpeed)} | How fast pitching happens");
                    sb.AppendLine(PadToColumn($"  flight_yaw_speed: {F(c.FlightYawSpeed)}", 100) + $"# Default: {F(c.FlightYawSpeed)} | Turn speed");
                    sb.AppendLine(PadToColumn($"  flight_sky_piercer_pitch: {F(c.FlightSkyPiercerPitch)}", 100) + $"# Default: {F(c.FlightSkyPiercerPitch)} | Pitch angle for Sky Piercer");
                    sb.AppendLine(PadToColumn($"  flight_power_dive_pitch: {F(c.FlightPowerDivePitch)}", 100) + $"# Default: {F(c.FlightPowerDivePitch)} | Pitch angle for Power Dive");
                    sb.AppendLine();
                    sb.AppendLine("  # Tilt Return");
                    sb.AppendLine(PadToColumn($"  tilt_return_smooth_time: {F(c.TiltReturnSmoothTime)}", 100) + $"# Default: {F(c.TiltReturnSmoothTime)} | Return to neutral smoothing");
                    sb.AppendLine();
                }

                sb.AppendLine("  # ===== AI - DETECTION =====");
                sb.AppendLine(PadToColumn($"  view_range: {F(c.ViewRange)}", 100) + $"# Default: {F(c.ViewRange)} | How far creature can see");
                sb.AppendLine(PadToColumn($"  view_angle: {F(c.ViewAngle)}", 100) + $"# Default: {F(c.ViewAngle)} | Field of view angle");
                sb.AppendLine(PadToColumn($"  hear_range: {F(c.HearRange)}", 100) + $"# Default: {F(c.HearRange)} | How far creature can hear");
                sb.AppendLine(PadToColumn($"  mist_vision: {F(c.MistVision)}", 100) + $"# Default: {F(c.MistVision)} | Can see through mist");
                sb.AppendLine();

                sb.AppendLine("  # ===== AI - AGGRESSION =====");
                sb.AppendLine(PadToColumn($"  alert_range: {F(c.AlertRange)}", 100) + $"# Default: {F(c.AlertRange)} | Alert range for nearby creatures");
                sb.AppendLine(PadToColumn($"  max_chase_distance: {F(c.MaxChaseDistance)}", 100) + $"# Default: {F(c.MaxChaseDistance)} | Max distance to chase target");
                sb.AppendLine(PadToColumn($"  attack_player_objects: {c.AttackPlayerObjects?.ToString().ToLower()}", 100) + $"# Default: {c.AttackPlayerObjects?.ToString().ToLower()} | Options: true, false | Attacks player-built structures");
                sb.AppendLine(PadToColumn($"  enable_hunt_player: {c.EnableHuntPlayer?.ToString().ToLower()}", 100) + $"# Default: {c.EnableHuntPlayer?.ToString().ToLower()} | Options: true, false | Actively hunts players");
                sb.AppendLine(PadToColumn($"  circulate_while_charging: {c.CirculateWhileCharging?.ToString().ToLower()}", 100) + $"# Default: {c.CirculateWhileCharging?.ToString().ToLower()} | Options: true, false | Circles target while charging attack");
                sb.AppendLine(PadToColumn($"  aggravatable: {c.Aggravatable?.ToString().ToLower()}", 100) + $"# Default: {c.Aggravatable?.ToString().ToLower()} | Options: true, false | Can be aggravated by nearby combat");
                sb.AppendLine();

                sb.AppendLine("  # ===== ENVIRONMENTAL TOLERANCES =====");
                sb.AppendLine(PadToColumn($"  tolerate_fire: {c.TolerateFire?.ToString().ToLower()}", 100) + $"# Default: {c.TolerateFire?.ToString().ToLower()} | Options: true, false | Immune to fire damage");
                sb.AppendLine(PadToColumn($"  tolerate_water: {c.TolerateWater?.ToString().ToLower()}", 100) + $"# Default: {c.TolerateWater?.ToString().ToLower()} | Options: true, false | Immune to water damage");
                sb.AppendLine(PadToColumn($"  tolerate_smoke: {c.TolerateSmoke?.ToString().ToLower()}", 100) + $"# Default: {c.TolerateSmoke?.ToString().ToLower()} | Options: true, false | Immune to smoke damage");
                sb.AppendLine(PadToColumn($"  tolerate_tar: {c.TolerateTar?.ToString().ToLower()}", 100) + $"# Default: {c.TolerateTar?.ToString().ToLower()} | Options: true, false | Immune to tar damage");
                sb.AppendLine();

                sb.AppendLine("  # ===== ENVIRONMENTAL AVOIDANCE =====");
                sb.AppendLine(PadToColumn($"  avoid_fire: {c.AvoidFire?.ToString().ToLower()}", 100) + $"# Default: {c.AvoidFire?.ToString().ToLower()} | Options: true, false | Avoids fire when pathfinding");
                sb.AppendLine(PadToColumn($"  afraid_of_fire: {c.AfraidOfFire?.ToString().ToLower()}", 100) + $"# Default: {c.AfraidOfFire?.ToString().ToLower()} | Options: true, false | Flees from fire sources");
                sb.AppendLine(PadToColumn($"  avoid_water: {c.AvoidWater?.ToString().ToLower()}", 100) + $"# Default: {c.AvoidWater?.ToString().ToLower()} | Options: true, false | Avoids water when pathfinding");
                sb.AppendLine();

                sb.AppendLine("  # ===== TAMING =====");
                sb.AppendLine(PadToColumn($"  can_be_tamed: {c.CanBeTamed?.ToString().ToLower()}", 100) + $"# Default: {c.CanBeTamed?.ToString().ToLower()} | Options: true, false | Creature can be tamed");
                // A null or empty faction or food list is written as the literal None, which reads
                // back as the string None rather than as null.
                var faction = string.IsNullOrEmpty(c.Faction) ? "None" : c.Faction;
                sb.AppendLine(PadToColumn($"  faction: {faction}", 100) + $"# Default: {faction} | Faction name");
                var foodItems = string.IsNullOrEmpty(c.FoodItems) ? "None" : c.FoodItems;
                sb.AppendLine(PadToColumn($"  food_items: {foodItems}", 100) + $"# Default: {foodItems} | Comma-separated list of food items");
                sb.AppendLine(PadToColumn($"  fed_duration: {F(c.FedDuration)}", 100) + $"# Default: {F(c.FedDuration)} | How long food lasts");
                sb.AppendLine(PadToColumn($"  taming_time: {F(c.TamingTime)}", 100) + $"# Default: {F(c.TamingTime)} | Time to tame");
                sb.AppendLine();

                sb.AppendLine("  # ===== FOOD HEALING =====");
                // A non-empty list becomes a YAML block sequence with one '- item' line per entry.
                // A null or empty list becomes an explicit [] so that the key stays visible.
                if (c.FoodWhitelist != null && c.FoodWhitelist.Count > 0)
                {
                    sb.AppendLine(PadToColumn($"  food_whitelist:", 100) + $"# Food items that heal this creature");
                    foreach (var item in c.FoodWhitelist)
                    {
                        sb.AppendLine($"    - {item}");
                    }
                }
                else
                {
                    sb.AppendLine(PadToColumn($"  food_whitelist: []", 100) + $"# Default: [] | Food items that heal this creature");
                }
                if (c.FoodBlacklist != null && c.FoodBlacklist.Count > 0)
                {
                    sb.AppendLine(PadToColumn($"  food_blacklist:", 100) + $"# Food items that cannot heal this creature");
                    foreach (var item in c.FoodBlacklist)
                    {
                        sb.AppendLine($"    - {item}");
                    }
                }
                else
                {
                    sb.AppendLine(PadToColumn($"  food_blacklist: []", 100) + $"# Default: [] | Food items that cannot heal this creature");
                }
                // Each flat-heal entry is written as the item name mapped to its amount. A null or
                // empty map is written as {}.
                if (c.FlatHealItems != null && c.FlatHealItems.Count > 0)
                {
                    sb.AppendLine(PadToColumn($"  flat_heal_items:", 100) + $"# Items that provide flat heal amount");
                    foreach (var healItem in c.FlatHealItems)
                    {
                        sb.AppendLine(PadToColumn($"    {healItem.Key}: {F(healItem.Value)}", 100) + $"# Default: {F(healItem.Value)} | Heal amount for {healItem.Key}");
                    }
                }
                else
                {
                    sb.AppendLine(PadToColumn($"  flat_heal_items: {{}}", 100) + "# Default: {{}} | Items that provide flat heal amount");
                }
                sb.AppendLine(PadToColumn($"  food_heal_multiplier: {F(c.FoodHealMultiplier)}", 100) + $"# Default: {F(c.FoodHealMultiplier)} | Multiplier for food value healing");
                sb.AppendLine(PadToColumn($"  food_heal_cooldown: {F(c.FoodHealCooldown)}", 100) + $"# Default: {F(c.FoodHealCooldown)} | Cooldown between food heals");
                sb.AppendLine();

                sb.AppendLine("  # ===== ARMOR =====");
                sb.AppendLine(PadToColumn($"  armor_buffer_amount: {F(c.ArmorBufferAmount)}", 100) + $"# Default: {F(c.ArmorBufferAmount)} | Armor buffer when armored saddle equipped");
                sb.AppendLine(PadToColumn($"  armor_regen_rate: {F(c.ArmorRegenRate)}", 100) + $"# Default: {F(c.ArmorRegenRate)} | Armor regen per second out of combat");
                sb.AppendLine(PadToColumn($"  armor_regen_delay: {F(c.ArmorRegenDelay)}", 100) + $"# Default: {F(c.ArmorRegenDelay)} | Delay before armor starts regenerating");
                sb.AppendLine();

                sb.AppendLine("  # ===== REST =====");
                sb.AppendLine(PadToColumn($"  rest_enabled: {c.RestEnabled?.ToString().ToLower()}", 100) + $"# Default: {c.RestEnabled?.ToString().ToLower()} | Options: true, false | Whether creature rests at night");
                // Rest and respawn text fields are interpolated directly, without F. A null field
                // writes an empty value, which reads back as null.
                sb.AppendLine(PadToColumn($"  rest_start_time: {c.RestStartTime}", 100) + $"# Default: {c.RestStartTime} | Format: HH:MM or 0-1 fraction | Time when creature goes to rest");
                sb.AppendLine(PadToColumn($"  rest_end_time: {c.RestEndTime}", 100) + $"# Default: {c.RestEndTime} | Format: HH:MM or 0-1 fraction | Time when creature wakes up");
                sb.AppendLine(PadToColumn($"  rest_piece_prefab: {c.RestPiecePrefab}", 100) + $"# Default: {c.RestPiecePrefab} | Options: Any piece prefab name | Piece prefab creature rests at");
                sb.AppendLine(PadToColumn($"  rest_radius: {F(c.RestRadius)}", 100) + $"# Default: {F(c.RestRadius)} | Radius to search for rest piece");
                sb.AppendLine(PadToColumn($"  rest_health_regen: {F(c.RestHealthRegen)}", 100) + $"# Default: {F(c.RestHealthRegen)} | Health regen per second while resting");
                sb.AppendLine(PadToColumn($"  rest_stamina_regen: {F(c.RestStaminaRegen)}", 100) + $"# Default: {F(c.RestStaminaRegen)} | Stamina regen per second while resting");
                sb.AppendLine(PadToColumn($"  rest_armor_regen: {F(c.RestArmorRegen)}", 100) + $"# Default: {F(c.RestArmorRegen)} | Armor regen per second while resting");
                sb.AppendLine(PadToColumn($"  rest_start_sfx: {c.RestStartSFX}", 100) + $"# Default: {c.RestStartSFX} | Options: Any SFX prefab name | SFX prefab when entering rest");
                sb.AppendLine(PadToColumn($"  rest_start_vfx: {c.RestStartVFX}", 100) + $"# Default: {c.RestStartVFX} | Options: Any VFX prefab name | VFX prefab when entering rest");
                sb.AppendLine(PadToColumn($"  rest_end_sfx: {c.RestEndSFX}", 100) + $"# Default: {c.RestEndSFX} | Options: Any SFX prefab name | SFX prefab when waking up");
                sb.AppendLine(PadToColumn($"  rest_end_vfx: {c.RestEndVFX}", 100) + $"# Default: {c.RestEndVFX} | Options: Any VFX prefab name | VFX prefab when waking up");
                sb.AppendLine();

                sb.AppendLine("  # ===== SPAWNING =====");
                sb.AppendLine(PadToColumn($"  can_spawn: {c.CanSpawn?.ToString().ToLower()}", 100) + $"# Default: {c.CanSpawn?.ToString().ToLower()} | Options: true, false | Spawns naturally in world");
                sb.AppendLine(PadToColumn($"  spawns_tamed: {c.SpawnsTamed?.ToString().ToLower()}", 100) + $"# Default: {c.SpawnsTamed?.ToString().ToLower()} | Options: true, false | Spawns already tamed");
                // Enum-like values are written with their default ToString. The Options text is
                // fixed and is not checked against the value.
                sb.AppendLine(PadToColumn($"  biome: {c.Biome}", 100) + $"# Default: {c.Biome} | Options: Meadows, BlackForest, Swamp, Mountain, Plains, Mistlands, AshLands, DeepNorth, Ocean | Biome where creature spawns");
                sb.AppendLine(PadToColumn($"  specific_spawn_area: {c.SpecificSpawnArea}", 100) + $"# Default: {c.SpecificSpawnArea} | Options: Everywhere, Center, Edge | Area within biome where creature spawns");
                sb.AppendLine(PadToColumn($"  forest_spawn: {c.ForestSpawn}", 100) + $"# Default: {c.ForestSpawn} | Options: Both, ForestOnly, OutsideForest | Forest spawn requirement");
                sb.AppendLine(PadToColumn($"  spawn_altitude: {F(c.SpawnAltitude)}", 100) + $"# Default: {F(c.SpawnAltitude)} | Height from ground to spawn");
                // When set, min and max are written after a fixed run of spaces instead of
                // PadToColumn. When null, the key appears only inside a comment, so it stays null
                // after a reload.
                if (c.RequiredAltitude != null)
                {
                    sb.AppendLine(PadToColumn($"  required_altitude:", 100) + $"# Default: min-max range | Altitude range required");
                    sb.AppendLine($"    min: {F(c.RequiredAltitude.Min)}                                                                                                    # Default: {F(c.RequiredAltitude.Min)} | Minimum altitude");
                    sb.AppendLine($"    max: {F(c.RequiredAltitude.Max)}                                                                                                    # Default: {F(c.RequiredAltitude.Max)} | Maximum altitude");
                }
                else
                {
                    sb.AppendLine(PadToColumn($"  # required_altitude:", 100) + $"# Altitude range required");
                }
                // Follows the same rules as required_altitude: a set range is written out, and a
                // null one becomes a commented key.
                if (c.RequiredOceanDepth != null)
                {
                    sb.AppendLine(PadToColumn($"  required_ocean_depth:", 100) + $"# Default: min-max range | Ocean depth range required");
                    sb.AppendLine($"    min: {F(c.RequiredOceanDepth.Min)}                                                                                                    # Default: {F(c.RequiredOceanDepth.Min)} | Minimum ocean depth");
                    sb.AppendLine($"    max: {F(c.RequiredOceanDepth.Max)}                                                                                                    # Default: {F(c.RequiredOceanDepth.Max)} | Maximum ocean depth");
                }
                else
                {
                    sb.AppendLine(PadToColumn($"  # required_ocean_depth:", 100) + $"# Ocean depth range required");
                }
                sb.AppendLine(PadToColumn($"  specific_spawn_time: {c.SpecificSpawnTime}", 100) + $"# Default: {c.SpecificSpawnTime} | Options: Always, Day, Night | Time of day when creature can spawn");
                // The annotation shows the same fixed default and options for every creature; only
                // the value before it comes from the entry.
                sb.AppendLine(PadToColumn($"  required_weather: {c.RequiredWeather}", 100) + $"# Default: '' | Options: '', Clear, Heath clear, LightRain, Rain, ThunderStorm, nofogts, SwampRain, Darklands_dark, Ashrain, Snow, SnowStorm, DeepForest Mist, Misty, Twilight_Snow, Twilight_SnowStorm, Twilight_Clear, Eikthyr, GDKing, Bonemass, Moder, GoblinKing, Crypt, SunkenCrypt | Weather required for spawning");
                sb.AppendLine(PadToColumn($"  required_global_key: {c.RequiredGlobalKey}", 100) + $"# Default: '' | Options: '', defeated_eikthyr, defeated_gdking, defeated_bonemass, defeated_dragon, defeated_goblinking, defeated_queen, defeated_fader, defeated_serpent, KilledTroll, killed_surtling, KilledBat | Global key required for spawning");
                sb.AppendLine(PadToColumn($"  spawn_chance: {F(c.SpawnChance)}", 100) + $"# Default: {F(c.SpawnChance)} | Spawn chance percentage");
                sb.AppendLine(PadToColumn($"  maximum: {F(c.Maximum)}", 100) + $"# Default: {F(c.Maximum)} | Max creatures in area");
                sb.AppendLine(PadToColumn($"  check_spawn_interval: {F(c.CheckSpawnInterval)}", 100) + $"# Default: {F(c.CheckSpawnInterval)} | Spawn check interval");
                // group_size is always written, and a null GroupSize becomes min 0 and max 1.
                // After a save and reload, the entry therefore has a concrete range instead of
                // null.
                sb.AppendLine(PadToColumn($"  group_size:", 100) + $"# Default: min-max range | Group size range for spawning");
                sb.AppendLine($"    min: {F(c.GroupSize?.Min ?? 0f)}                                                                                                    # Default: {F(c.GroupSize?.Min ?? 0f)} | Minimum group size");
                sb.AppendLine($"    max: {F(c.GroupSize?.Max ?? 1f)}                                                                                                    # Default: {F(c.GroupSize?.Max ?? 1f)} | Maximum group size");
                sb.AppendLine(PadToColumn($"  can_have_stars: {c.CanHaveStars?.ToString().ToLower()}", 100) + $"# Default: {c.CanHaveStars?.ToString().ToLower()} | Options: true, false | Can spawn with star levels");
                sb.AppendLine(PadToColumn($"  attack_immediately: {c.AttackImmediately?.ToString().ToLower()}", 100) + $"# Default: {c.AttackImmediately?.ToString().ToLower()} | Options: true, false | Attacks on sight without hesitation");
                sb.AppendLine();

                sb.AppendLine("  # ===== RESPAWN =====");
                sb.AppendLine(PadToColumn($"  respawn_enabled: {c.RespawnEnabled?.ToString().ToLower()}", 100) + $"# Default: {c.RespawnEnabled?.ToString().ToLower()} | Options: true, false | Whether creature respawns after death");
                sb.AppendLine(PadToColumn($"  respawn_cooldown: {F(c.RespawnCooldown)}", 100) + $"# Default: {F(c.RespawnCooldown)} | Cooldown before respawn");
                sb.AppendLine(PadToColumn($"  respawn_piece_prefab: {c.RespawnPiecePrefab}", 100) + $"# Default: {c.RespawnPiecePrefab} | Options: Any piece prefab name | Piece prefab where creature respawns");
                sb.AppendLine(PadToColumn($"  respawn_save_inventory: {c.RespawnSaveInventory?.ToString().ToLower()}", 100) + $"# Default: {c.RespawnSaveInventory?.ToString().ToLower()} | Options: true, false | Save inventory on death and restore on respawn");
                sb.AppendLine(PadToColumn($"  respawn_drop_tombstone: {c.RespawnDropTombstone?.ToString().ToLower()}", 100) + $"# Default: {c.RespawnDropTombstone?.ToString().ToLower()} | Options: true, false | Drop tombstone with inventory on death");
                sb.AppendLine(PadToColumn($"  respawn_tombstone_prefab: {c.RespawnTombstonePrefab}", 100) + $"# Default: {c.RespawnTombstonePrefab} | Options: Any container prefab name | Custom tombstone prefab");
                sb.AppendLine(PadToColumn($"  respawn_sfx: {c.RespawnSFX}", 100) + $"# Default: {c.RespawnSFX} | Options: Any SFX prefab name | SFX prefab on respawn");
                sb.AppendLine(PadToColumn($"  respawn_vfx: {c.RespawnVFX}", 100) + $"# Default: {c.RespawnVFX} | Options: Any VFX prefab name | VFX prefab on respawn");
                sb.AppendLine();

                sb.AppendLine("  # ===== DROPS =====");
                // Each drop becomes a nested mapping: the item name, then amount with min and max,
                // then drop_chance. A null Amount or chance yields empty values, which read back
                // as null.
                if (c.Drops != null && c.Drops.Count > 0)
                {
                    sb.AppendLine(PadToColumn($"  drops:", 100) + $"# Drops configuration for this creature");
                    foreach (var drop in c.Drops)
                    {
                        string min = F(drop.Value.Amount?.Min);
                        string max = F(drop.Value.Amount?.Max);
                        string chance = F(drop.Value.DropChance);
                        sb.AppendLine(PadToColumn($"    {drop.Key}:", 100) + $"# Default: {drop.Key} | Drop item configuration");
                        sb.AppendLine(PadToColumn($"      amount:", 100) + $"# Default: min-max range | Amount range for this drop");
                        sb.AppendLine(PadToColumn($"        min: {min}", 100) + $"# Default: {min} | Minimum drop amount");
                        sb.AppendLine(PadToColumn($"        max: {max}", 100) + $"# Default: {max} | Maximum drop amount");
                        sb.AppendLine(PadToColumn($"      drop_chance: {chance}", 100) + $"# Default: {chance} | Drop chance");
                    }
                }
                else
                {
                    // A null or empty drop map is written as {}, so the key is still present.
                    sb.AppendLine(PadToColumn($"  drops: {{}}", 100) + $"# Default: {{}} | Drops configuration for this creature");
                }
                sb.AppendLine();
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Handles updates from the server on a client. It replaces the whole table with the received
    /// data, without merging registered defaults, rewrites the local file in the generated layout,
    /// and raises OnConfigReloaded. The flag stays set through all three steps and is cleared in
    /// finally even if one of them throws. A failed deserialize keeps the old table, but a failure
    /// after it leaves the new table in place.
    /// </summary>
    private static void OnYamlDataChanged()
    {
        // A null or empty synced value is ignored, so the current configs stay in place. The
        // server ignores the value it pushed itself.
        if (_syncedYamlData == null || string.IsNullOrEmpty(_syncedYamlData.Value) || ZNet.instance?.IsServer() == true)
            return;

        try
        {
            _isUpdatingFromSync = true;
            // A value that deserializes to null empties the table, unlike an empty string, which
            // the check above filters out.
            _creatureConfigs = _deserializer.Deserialize<Dictionary<string, CreatureConfig>>(_syncedYamlData.Value) ?? new Dictionary<string, CreatureConfig>();
            string yaml = GenerateFormattedYaml();
            // The client's own file is overwritten with the server's data, so the local copy
            // follows the server.
            File.WriteAllText(ConfigFilePath, yaml);
            OnConfigReloaded?.Invoke();
        }
        catch (Exception ex)
        {
            MagicalMountsPlugin.MagicalMountsLogger.LogError($"Error applying synced creature config: {ex}");
        }
        finally
        {
            _isUpdatingFromSync = false;
        }
    }
}

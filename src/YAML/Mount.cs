/*
 * Keeps per-prefab mount settings in a YAML file under the BepInEx config folder, pushes them onto
 * game prefabs, and shares them from server to clients through a ServerSync custom value. Other
 * code first registers built-in defaults with RegisterMount, then FinalizeAndSave merges them with
 * any existing file and writes a commented file grouped by category. ReloadAndApply rereads the
 * file and copies its values onto the Character, Sadle, BaseAI and MountManager settings of each
 * prefab. On the server, LoadConfig and SaveConfig also publish a compact serialization, which
 * OnYamlDataChanged on clients deserializes, writes to the local file and applies. The shared
 * _isUpdatingFromSync flag keeps work done during a reload or sync from publishing again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BepInEx;
using BepInEx.Configuration;
using MagicalMounts.YAML.Utils;
using MagicalMounts.Patches;
using MagicalMounts.Core;
using ServerSync;
using UnityEngine;
using YamlDotNet.Core;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using static MagicalMountsPlugin;
using MagicalMounts.Patches.MountController.Controls;
using static MagicalMounts.Patches.MountController.Controls.Flight;
using static MagicalMounts.YAML.Utils.YamlHelper;
using static MagicalMounts.YAML.Utils.Category;
using static MagicalMounts.YAML.Utils.Reload;

namespace MagicalMounts.YAML
{
    public static class Mount
    {
        /// <summary>
        /// Rooted at Paths.ConfigPath. LoadConfig creates this folder when it is missing;
        /// FinalizeAndSave, SaveConfig and OnYamlDataChanged write ConfigFilePath without creating
        /// it.
        /// </summary>
        private static readonly string ConfigFolderPath = Path.Combine(Paths.ConfigPath, "WelriDor", "MagicalMounts");
        private static readonly string ConfigFileName = "Mounts.yml";
        private static readonly string ConfigFilePath = Path.Combine(ConfigFolderPath, ConfigFileName);
        
        /// <summary>
        /// Holds the first config registered for each prefab and is never overwritten afterwards.
        /// It feeds the "# Default:" column of the generated file, and it supplies the entries
        /// FinalizeAndSave adds back when the file lacks them.
        /// </summary>
        private static readonly Dictionary<string, MountConfig> _registrationDefaults = new();
        /// <summary>
        /// The live set, keyed by prefab name. Loads and syncs replace the whole dictionary rather
        /// than merging into it, so a prefab absent from the loaded YAML disappears until
        /// FinalizeAndSave adds the registered one back.
        /// </summary>
        private static Dictionary<string, MountConfig> _mountConfigs = new();
        
        /// <summary>
        /// Underscored naming turns property names into snake_case keys such as stamina_regen,
        /// which match the keys GenerateFormattedYaml writes by hand. This serializer only builds
        /// the compact sync payload and the string compared against it; the file on disk comes from
        /// GenerateFormattedYaml.
        /// </summary>
        private static readonly ISerializer _serializer = MagicalMounts.YAML.Utils.YamlHelper.CreateSerializerBuilder()
            .WithNamingConvention(UnderscoredNamingConvention.Instance)
            .Build();
            
        /// <summary>
        /// IgnoreUnmatchedProperties skips keys that match no property instead of throwing, so a
        /// misspelled key in the file drops only that value and the rest of the file still loads.
        /// </summary>
        private static readonly IDeserializer _deserializer = MagicalMounts.YAML.Utils.YamlHelper.CreateDeserializerBuilder()
            .WithNamingConvention(UnderscoredNamingConvention.Instance)
            .IgnoreUnmatchedProperties()
            .Build();
        
        /// <summary>
        /// Null until Initialize runs. LoadConfig, SaveConfig and OnYamlDataChanged each check for
        /// null before touching it.
        /// </summary>
        private static CustomSyncedValue<string> _syncedYamlData;
        /// <summary>
        /// True while a reload or an incoming sync is being applied. LoadConfig and SaveConfig skip
        /// publishing to the synced value while it is set.
        /// </summary>
        private static bool _isUpdatingFromSync = false;
        /// <summary>
        /// Set by FinalizeAndSave before its write and cleared about one second later by a delayed
        /// continuation. The continuation runs on a thread-pool thread, and FinalizeAndSave does
        /// not wait for it.
        /// </summary>
        private static bool _isInitialSave = false;
        
        /// <summary>
        /// Raised after ApplyMountSettings, both in ReloadAndApply and in OnYamlDataChanged.
        /// </summary>
        public static event System.Action OnConfigReloaded;
        
        /// <summary>
        /// The key "MountConfigYaml" must be identical on server and clients for values to match
        /// up. The starting value is an empty string, which OnYamlDataChanged ignores. LoadConfig
        /// then reads the existing file or writes a new one.
        /// </summary>
        public static void Initialize(ConfigSync configSync)
        {            
            _syncedYamlData = new CustomSyncedValue<string>(configSync, "MountConfigYaml", "");
            _syncedYamlData.ValueChanged += OnYamlDataChanged;
            LoadConfig();
        }
        
        /// <summary>
        /// Only the first registration per prefab is kept in each dictionary; later calls for the
        /// same name change nothing. Both dictionaries receive the same MountConfig instance, so
        /// edits made through GetMountConfig before any file load also change what later appears as
        /// the default.
        /// </summary>
        public static void RegisterMount(string prefabName, MountConfig config)
        {
            if (!_registrationDefaults.ContainsKey(prefabName))
            {
                _registrationDefaults[prefabName] = config;
            }
            
            if (!_mountConfigs.ContainsKey(prefabName))
            {
                _mountConfigs[prefabName] = config;
            }
        }
        
        /// <summary>
        /// Returns null for a prefab with no entry instead of throwing, so callers must check. It
        /// does the same lookup as GetConfig.
        /// </summary>
        public static MountConfig GetMountConfig(string prefabName)
        {
            return _mountConfigs.TryGetValue(prefabName, out var config) ? config : null;
        }
        
        public static bool IsInitialSave()
        {
            return _isInitialSave;
        }
        
        /// <summary>
        /// Does nothing when no mount has been registered. For example, if the file holds only a
        /// wolf entry and both wolf and raven were registered, wolf keeps its file values, raven is
        /// added from its registered defaults, and both are written back.
        /// </summary>
        public static void FinalizeAndSave()
        {
            if (_registrationDefaults.Count > 0)
            {
                _isInitialSave = true;
                
                // A missing file skips loading, so the set built by RegisterMount is saved as it
                // is.
                if (File.Exists(ConfigFilePath))
                {
                    string yamlContent = File.ReadAllText(ConfigFilePath);
                    
                    try
                    {
                        // Both catch blocks return before SaveConfig runs. A file that fails to
                        // parse is therefore left on disk unchanged, and the in-memory set stays
                        // as RegisterMount built it.
                        var loadedConfigs = _deserializer.Deserialize<Dictionary<string, MountConfig>>(yamlContent);                        
                        // A file that deserializes to null or to no entries starts an empty set,
                        // which the loop below then fills entirely from registered defaults.
                        if (loadedConfigs != null && loadedConfigs.Count > 0)
                        {
                            _mountConfigs = loadedConfigs;
                        }
                        else
                        {
                            _mountConfigs = new Dictionary<string, MountConfig>();
                        }
                    }
                    catch (YamlDotNet.Core.YamlException yamlEx)
                    {
                        MagicalMountsLogger.LogError("[Mount.yml] YAML PARSE ERROR!");
                        MagicalMountsLogger.LogError($"[Mount.yml] File: {ConfigFilePath}");
                        // The location line is written only when the exception carries a line
                        // number above zero.
                        if (yamlEx.Start.Line > 0)
                            MagicalMountsLogger.LogError($"[Mount.yml] Location: Line {yamlEx.Start.Line}, Column {yamlEx.Start.Column}");
                        MagicalMountsLogger.LogError($"[Mount.yml] Error: {yamlEx.Message}");
                        return;
                    }
                    catch (System.Exception ex)
                    {
                        MagicalMountsLogger.LogError("[Mount.yml] Error loading config!");
                        MagicalMountsLogger.LogError($"[Mount.yml] File: {ConfigFilePath}");
                        MagicalMountsLogger.LogError($"[Mount.yml] Error: {ex.Message}");
                        return;
                    }
                }
                
                // Values from the file win. Only prefabs the file lacks receive their registered
                // defaults.
                foreach (var kvp in _registrationDefaults)
                {
                    if (!_mountConfigs.ContainsKey(kvp.Key))
                    {
                        _mountConfigs[kvp.Key] = kvp.Value;
                    }
                }
                
                // Rewrites the file in the formatted, commented layout, so a hand-edited file is
                // reformatted. On a server this also publishes the set to clients.
                SaveConfig();
                // The flag is cleared on another thread after the delay. IsInitialSave can report
                // true for roughly one second after the write.
                Task.Delay(1000).ContinueWith(_ => _isInitialSave = false);
            }
        }
        
        public static void ReloadAndApply()
        {
            // A connected client returns at once because its values arrive from the server through
            // OnYamlDataChanged. With no ZNet instance, which happens before a world is joined,
            // the reload runs locally.
            if (ZNet.instance != null && !ZNet.instance.IsServer())
                return;
                
            // Load comes before apply so the prefabs get the new file values. The event fires last
            // so subscribers see prefabs already updated. On the server, LoadConfig pushes the
            // reloaded file to the clients.
            LoadConfig();
            // Set after LoadConfig has already published. Any LoadConfig or SaveConfig reached
            // from ApplyMountSettings, the flight update or event subscribers then does not
            // publish a second time.
            _isUpdatingFromSync = true;
            try
            {
                ApplyMountSettings();
                MagicalMounts.Patches.MountController.Controls.Flight.UpdateAllFlightConfigs();
                OnConfigReloaded?.Invoke();
            }
            finally
            {
                _isUpdatingFromSync = false;
            }
            
            // The success message is logged only after the player has spawned and outside the
            // initial load.
            if (MagicalMounts.YAML.Utils.Reload.PlayerHasSpawned && !MagicalMounts.YAML.Utils.Reload.IsInitialLoad)
            {
                MagicalMountsLogger.LogInfo("[Mounts.yml] ✔ Config reloaded successfully");
            }
        }
        
        public static MountConfig GetConfig(string prefabName)
        {
            return _mountConfigs.TryGetValue(prefabName, out var config) ? config : null;
        }
        
        /// <summary>
        /// For each entry the prefab is looked up by name in ZNetScene; a missing scene or an
        /// unknown prefab skips that entry. A field is written only when it has a value, so a key
        /// left empty or absent in YAML keeps the prefab's current value. Flight-specific fields
        /// are not applied here.
        /// </summary>
        private static void ApplyMountSettings()
        {
            foreach (var kvp in _mountConfigs)
            {
                string prefabName = kvp.Key;
                MountConfig config = kvp.Value;
                GameObject prefab = ZNetScene.instance?.GetPrefab(prefabName);
                if (prefab == null) continue;
                
                Character character = prefab.GetComponent<Character>();
                // The true argument also searches inactive children, so a Sadle on a disabled
                // child object is still found.
                Sadle sadle = prefab.GetComponentInChildren<Sadle>(true);
                BaseAI baseAI = prefab.GetComponent<BaseAI>();
                
                if (character != null && config.Health.HasValue) character.m_health = config.Health.Value;
                
                if (sadle != null)
                {
                    if (config.Stamina.HasValue) sadle.m_maxStamina = config.Stamina.Value;
                    if (config.StaminaRegen.HasValue) sadle.m_staminaRegen = config.StaminaRegen.Value;
                    if (config.StaminaRegenHungry.HasValue) sadle.m_staminaRegenHungry = config.StaminaRegenHungry.Value;
                }
                
                // Keys are matched case-sensitively by the switch, and unknown keys are ignored.
                // Values go through Enum.TryParse, which is case-sensitive here, so "resistant"
                // fails to parse and leaves that type unchanged while "Resistant" applies.
                if (config.DamageModifiers != null && character != null)
                {
                    foreach (var dmgKvp in config.DamageModifiers)
                    {
                        if (Enum.TryParse<HitData.DamageModifier>(dmgKvp.Value, out var modifier))
                        {
                            switch (dmgKvp.Key)
                            {
                                case "Blunt": character.m_damageModifiers.m_blunt = modifier; break;
                                case "Slash": character.m_damageModifiers.m_slash = modifier; break;
                                case "Pierce": character.m_damageModifiers.m_pierce = modifier; break;
                                case "Chop": character.m_damageModifiers.m_chop = modifier; break;
                                case "Pickaxe": character.m_damageModifiers.m_pickaxe = modifier; break;
                                case "Fire": character.m_damageModifiers.m_fire = modifier; break;
                                case "Frost": character.m_damageModifiers.m_frost = modifier; break;
                                case "Lightning": character.m_damageModifiers.m_lightning = modifier; break;
                                case "Poison": character.m_damageModifiers.m_poison = modifier; break;
                                case "Spirit": character.m_damageModifiers.m_spirit = modifier; break;
                            }
                        }
                    }
                }
                
                if (character != null)
                {
                    if (config.Speed.HasValue) character.m_speed = config.Speed.Value;
                    if (config.WalkSpeed.HasValue) character.m_walkSpeed = config.WalkSpeed.Value;
                    if (config.RunSpeed.HasValue) character.m_runSpeed = config.RunSpeed.Value;
                    if (config.CrouchSpeed.HasValue) character.m_crouchSpeed = config.CrouchSpeed.Value;
                    if (config.TurnSpeed.HasValue) character.m_turnSpeed = config.TurnSpeed.Value;
                    if (config.RunTurnSpeed.HasValue) character.m_runTurnSpeed = config.RunTurnSpeed.Value;
                    if (config.Acceleration.HasValue) character.m_acceleration = config.Acceleration.Value;
                    
                    if (config.JumpForce.HasValue) character.m_jumpForce = config.JumpForce.Value;
                    if (config.JumpForceForward.HasValue) character.m_jumpForceForward = config.JumpForceForward.Value;
                    if (config.JumpForceTiredFactor.HasValue) character.m_jumpForceTiredFactor = config.JumpForceTiredFactor.Value;
                    if (config.JumpStaminaUsage.HasValue) character.m_jumpStaminaUsage = config.JumpStaminaUsage.Value;
                    if (config.AirControl.HasValue) character.m_airControl = config.AirControl.Value;
                    
                    if (config.CanSwim.HasValue) character.m_canSwim = config.CanSwim.Value;
                    if (config.SwimDepth.HasValue) character.m_swimDepth = config.SwimDepth.Value;
                    if (config.SwimSpeed.HasValue) character.m_swimSpeed = config.SwimSpeed.Value;
                    if (config.SwimTurnSpeed.HasValue) character.m_swimTurnSpeed = config.SwimTurnSpeed.Value;
                    if (config.SwimAcceleration.HasValue) character.m_swimAcceleration = config.SwimAcceleration.Value;
                    
                    if (config.FlySlowSpeed.HasValue) character.m_flySlowSpeed = config.FlySlowSpeed.Value;
                    if (config.FlyFastSpeed.HasValue) character.m_flyFastSpeed = config.FlyFastSpeed.Value;
                    if (config.FlyTurnSpeed.HasValue) character.m_flyTurnSpeed = config.FlyTurnSpeed.Value;
                    
                    if (config.TolerateFire.HasValue) character.m_tolerateFire = config.TolerateFire.Value;
                    if (config.TolerateWater.HasValue) character.m_tolerateWater = config.TolerateWater.Value;
                    if (config.TolerateSmoke.HasValue) character.m_tolerateSmoke = config.TolerateSmoke.Value;
                    if (config.TolerateTar.HasValue) character.m_tolerateTar = config.TolerateTar.Value;
                }
                
                if (baseAI != null)
                {
                    if (config.ViewRange.HasValue) baseAI.m_viewRange = config.ViewRange.Value;
                    if (config.ViewAngle.HasValue) baseAI.m_viewAngle = config.ViewAngle.Value;
                    if (config.HearRange.HasValue) baseAI.m_hearRange = config.HearRange.Value;
                    // MistVision is numeric in YAML and becomes a bool: any value above zero gives
                    // true, so 0.5 turns it on and 0 or a negative value turns it off.
                    if (config.MistVision.HasValue) baseAI.m_mistVision = config.MistVision.Value > 0;
                    
                    if (config.AvoidFire.HasValue) baseAI.m_avoidFire = config.AvoidFire.Value;
                    if (config.AfraidOfFire.HasValue) baseAI.m_afraidOfFire = config.AfraidOfFire.Value;
                    if (config.AvoidWater.HasValue) baseAI.m_avoidWater = config.AvoidWater.Value;
                }
                
                // Links the YAML entry to the MountManager registration by prefab name. A prefab
                // that is not registered there, or has no settings entry, skips this block. Each
                // string field must parse as its enum, otherwise that setting keeps its value.
                var mount = MagicalMounts.Core.MountManager.Mount.RegisteredMounts.Find(x => x.Prefab != null && x.Prefab.name == prefabName);
                if (mount != null && MagicalMounts.Core.MountManager.Mount.MountConfigs.TryGetValue(mount, out var mountConfig))
                {
                    if (config.AdminOnly != null && Enum.TryParse<MagicalMounts.Core.MountManager.Toggle>(config.AdminOnly, out var adminOnly))
                        mountConfig.AdminOnly.Value = adminOnly;
                    if (config.BiomeBlocker != null && Enum.TryParse<Heightmap.Biome>(config.BiomeBlocker, out var biome))
                        mountConfig.BiomeBlocker.Value = biome;
                    if (config.Cooldown.HasValue)
                        mountConfig.Cooldown.Value = config.Cooldown.Value;
                    if (config.DungeonBlocker.HasValue)
                        mountConfig.DungeonBlocker.Value = config.DungeonBlocker.Value;
                    if (config.Type != null && Enum.TryParse<MagicalMounts.Core.MountManager.MountType>(config.Type, out var type))
                        mountConfig.Type.Value = type;
                    if (config.UseInCombat != null && Enum.TryParse<MagicalMounts.Core.MountManager.Toggle>(config.UseInCombat, out var useInCombat))
                        mountConfig.UseInCombat.Value = useInCombat;
                    if (config.UseInVoid != null && Enum.TryParse<MagicalMounts.Core.MountManager.Toggle>(config.UseInVoid, out var useInVoid))
                        mountConfig.UseInVoid.Value = useInVoid;
                }
            }
        }
        
        /// <summary>
        /// Replaces the whole set with the file's contents. Because _mountConfigs is assigned only
        /// after deserialization succeeds, a parse error is logged by the catch and the previous
        /// set stays. A missing file is instead created from the current in-memory set through
        /// SaveConfig.
        /// </summary>
        private static void LoadConfig()
        {
            try
            {
                if (!Directory.Exists(ConfigFolderPath))
                {
                    Directory.CreateDirectory(ConfigFolderPath);
                }
                
                if (File.Exists(ConfigFilePath))
                {
                    string yamlContent = "";
                    int maxRetries = 3;
                    // Reads the file up to three times, pausing 100 ms between reads, and stops
                    // early once a read returns more than 30000 characters. The last read is the
                    // one used. A shorter file is therefore read three times with 200 ms of
                    // sleeping in total.
                    for (int attempt = 0; attempt < maxRetries; attempt++)
                    {
                        yamlContent = File.ReadAllText(ConfigFilePath);
                        if (yamlContent.Length > 30000)
                        {
                            break;
                        }
                        if (attempt < maxRetries - 1)
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    
                    // An empty file leaves the current set in place and publishes nothing.
                    if (yamlContent.Length == 0)
                    {
                        return;
                    }
                    
                    _mountConfigs = _deserializer.Deserialize<Dictionary<string, MountConfig>>(yamlContent) ?? new Dictionary<string, MountConfig>();
                    
                    // Only a server whose synced value is set up publishes, and only when the
                    // serialized text differs from the current value, so reloading an unchanged
                    // file does not trigger the handler on clients.
                    if (!_isUpdatingFromSync && _syncedYamlData != null && ZNet.instance?.IsServer() == true)
                    {
                        string serializedData = _serializer.Serialize(_mountConfigs);
                        if (_syncedYamlData.Value != serializedData)
                        {
                            _syncedYamlData.Value = serializedData;
                        }
                    }
                }
                else
                {
                    SaveConfig();
                }
            }
            catch (System.Exception ex)
            {
                MagicalMountsLogger.LogError($"Error loading mount config: {ex}");
            }
        }
        
        /// <summary>
        /// The disk gets the formatted text with its comments, while the sync value gets the plain
        /// serializer output; clients rebuild the formatted file from that in OnYamlDataChanged.
        /// Errors from the write or the serialization are logged and not rethrown.
        /// </summary>
        private static void SaveConfig()
        {
            try
            {
                string yamlContent = GenerateFormattedYaml();
                File.WriteAllText(ConfigFilePath, yamlContent);
                
                string serializedData = _serializer.Serialize(_mountConfigs);
                if (!_isUpdatingFromSync && _syncedYamlData != null && ZNet.instance?.IsServer() == true)
                {
                    if (_syncedYamlData.Value != serializedData)
                    {
                        _syncedYamlData.Value = serializedData;
                    }
                }
            }
            catch (System.Exception ex)
            {
                MagicalMountsLogger.LogError($"Error saving mount config: {ex}");
            }
        }
        
        /// <summary>
        /// Pads so that trailing comments start at the given column. For example, "  health: 200"
        /// is 13 characters, so 87 spaces bring it to 100; text of 100 characters or more gets a
        /// single space so the '#' still stands apart from the value.
        /// </summary>
        private static string PadToColumn(string text, int column)
        {
            return text.Length >= column ? text + " " : text + new string(' ', column - text.Length);
        }
        
        private static string F(object value)
        {
            return value switch
            {
                float f => f.ToString(CultureInfo.InvariantCulture),
                double d => d.ToString(CultureInfo.InvariantCulture),
                decimal dec => dec.ToString(CultureInfo.InvariantCulture),
                bool b => b.ToString().ToLower(),
                _ => value?.ToString() ?? ""
            };
        }
        
        private static string FB(bool? value) => value?.ToString().ToLower() ?? "false";
        private static string FN(float? value) => value?.ToString(CultureInfo.InvariantCulture) ?? "0";
        
        /// <summary>
        /// Writes a header, groups entries by GetMountCategory, then emits groups in the order of
        /// CategoryOrderWithVanilla. A category missing from that list produces no output. Within a
        /// group, entries follow dictionary order. A null value writes "key: " with nothing after
        /// it, which YAML reads back as null, so applying it leaves the prefab field untouched.
        /// </summary>
        private static string GenerateFormattedYaml()
        {
            var result = new StringBuilder();
            
            result.AppendLine("# ========================================");
            result.AppendLine("# MagicalMounts - Mount Configuration");
            result.AppendLine("# ========================================");
            result.AppendLine("# Configure stats and gameplay settings for mountable creatures");
            result.AppendLine("# Singleplayer: Changes take effect immediately on save");
            result.AppendLine("# Multiplayer: Server config syncs to all clients immediately on save");
            result.AppendLine();
            
            var categoryGroups = new Dictionary<string, List<KeyValuePair<string, MountConfig>>>();
            foreach (var kvp in _mountConfigs)
            {
                string category = GetMountCategory(kvp.Key);
                if (!categoryGroups.ContainsKey(category))
                    categoryGroups[category] = new List<KeyValuePair<string, MountConfig>>();
                categoryGroups[category].Add(kvp);
            }
            
            foreach (string category in MagicalMounts.YAML.Utils.Category.CategoryOrderWithVanilla)
            {
                if (!categoryGroups.ContainsKey(category)) continue;
                
                result.AppendLine($"# ===== {category.ToUpper()} MOUNTS =====");
                result.AppendLine();
                
                foreach (var kvp in categoryGroups[category])
                {
                    result.AppendLine($"{kvp.Key}:");
                    
                    var config = kvp.Value;
                    // These checks are case-sensitive substring tests on the prefab name. For a
                    // name containing "pegasus", isFlying is false while canFly and
                    // hasFlightDefaults are true, so it gets the ground, jump, swim and fly-speed
                    // sections plus the flight sections. A name containing "dragon" or "raven"
                    // skips all the ground sections and gets the flight ones.
                    bool canFly = kvp.Key.Contains("pegasus") || kvp.Key.Contains("dragon") || kvp.Key.Contains("raven");
                    
                    // A prefab that was never registered uses its own current values as defaults,
                    // so its Default column repeats the value beside it.
                    MountConfig defaults = _registrationDefaults.TryGetValue(kvp.Key, out var registeredDefaults) 
                        ? registeredDefaults 
                        : config;
                    
                    bool isFlying = kvp.Key.Contains("raven") || kvp.Key.Contains("dragon");
                    bool hasFlightDefaults = kvp.Key.Contains("raven") || kvp.Key.Contains("dragon") || kvp.Key.Contains("pegasus");
                    
                    result.AppendLine("  # ===== CREATURE STATS =====");
                    // The invariant culture keeps '.' as the decimal separator, so 1.5 is not
                    // written as "1,5" on machines with a comma locale.
                    result.AppendLine($"{PadToColumn($"  health: {config.Health?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.Health?.ToString(CultureInfo.InvariantCulture)} | Mount health");
                    result.AppendLine($"{PadToColumn($"  stamina: {config.Stamina?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.Stamina?.ToString(CultureInfo.InvariantCulture)} | Max stamina when mounted");
                    result.AppendLine($"{PadToColumn($"  stamina_regen: {config.StaminaRegen?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.StaminaRegen?.ToString(CultureInfo.InvariantCulture)} | Stamina regen per second");
                    result.AppendLine($"{PadToColumn($"  stamina_regen_hungry: {config.StaminaRegenHungry?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.StaminaRegenHungry?.ToString(CultureInfo.InvariantCulture)} | Stamina regen when hungry");
                    result.AppendLine();
                    
                    if (!isFlying)
                    {
                        result.AppendLine("  # ===== MOVEMENT - GROUND =====");
                            result.AppendLine($"{PadToColumn($"  speed: {config.Speed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.Speed?.ToString(CultureInfo.InvariantCulture)} | Base movement speed");
                            result.AppendLine($"{PadToColumn($"  walk_speed: {config.WalkSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.WalkSpeed?.ToString(CultureInfo.InvariantCulture)} | Walking speed");
                            result.AppendLine($"{PadToColumn($"  run_speed: {config.RunSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.RunSpeed?.ToString(CultureInfo.InvariantCulture)} | Running speed");
                            result.AppendLine($"{PadToColumn($"  crouch_speed: {config.CrouchSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.CrouchSpeed?.ToString(CultureInfo.InvariantCulture)} | Crouching speed");
                            result.AppendLine($"{PadToColumn($"  turn_speed: {config.TurnSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.TurnSpeed?.ToString(CultureInfo.InvariantCulture)} | Turn speed while walking");
                            result.AppendLine($"{PadToColumn($"  run_turn_speed: {config.RunTurnSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.RunTurnSpeed?.ToString(CultureInfo.InvariantCulture)} | Turn speed while running");
                            result.AppendLine($"{PadToColumn($"  acceleration: {config.Acceleration?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.Acceleration?.ToString(CultureInfo.InvariantCulture)} | Movement acceleration");
                            result.AppendLine();
                        
                        result.AppendLine("  # ===== MOVEMENT - JUMPING =====");
                            result.AppendLine($"{PadToColumn($"  jump_force: {config.JumpForce?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.JumpForce?.ToString(CultureInfo.InvariantCulture)} | Vertical jump force");
                            result.AppendLine($"{PadToColumn($"  jump_force_forward: {config.JumpForceForward?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.JumpForceForward?.ToString(CultureInfo.InvariantCulture)} | Forward momentum when jumping");
                            result.AppendLine($"{PadToColumn($"  jump_force_tired_factor: {config.JumpForceTiredFactor?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.JumpForceTiredFactor?.ToString(CultureInfo.InvariantCulture)} | Jump force multiplier when tired");
                            result.AppendLine($"{PadToColumn($"  jump_stamina_usage: {config.JumpStaminaUsage?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.JumpStaminaUsage?.ToString(CultureInfo.InvariantCulture)} | Stamina cost per jump");
                            result.AppendLine($"{PadToColumn($"  air_control: {config.AirControl?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.AirControl?.ToString(CultureInfo.InvariantCulture)} | Air control while jumping/flying");
                            result.AppendLine();
                        
                        result.AppendLine("  # ===== MOVEMENT - SWIMMING =====");
                            // Nullable bool ToString gives "True" or "False"; lowering it produces
                            // the YAML boolean form "true" or "false".
                            result.AppendLine($"{PadToColumn($"  can_swim: {config.CanSwim?.ToString().ToLower()}", 100)}# Default: {defaults.CanSwim?.ToString().ToLower()} | Options: true, false | Can swim in water");
                            result.AppendLine($"{PadToColumn($"  swim_depth: {config.SwimDepth?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.SwimDepth?.ToString(CultureInfo.InvariantCulture)} | Minimum water depth to swim");
                            result.AppendLine($"{PadToColumn($"  swim_speed: {config.SwimSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.SwimSpeed?.ToString(CultureInfo.InvariantCulture)} | Swimming speed");
                            result.AppendLine($"{PadToColumn($"  swim_turn_speed: {config.SwimTurnSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.SwimTurnSpeed?.ToString(CultureInfo.InvariantCulture)} | Turn speed while swimming");
                            result.AppendLine($"{PadToColumn($"  swim_acceleration: {config.SwimAcceleration?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.SwimAcceleration?.ToString(CultureInfo.InvariantCulture)} | Swimming acceleration");
                            result.AppendLine();
                        
                        // Inside this branch the flag can only be true for names containing
                        // "pegasus", since "dragon" and "raven" names never reach it.
                        if (canFly)
                        {
                            result.AppendLine("  # ===== MOVEMENT - FLYING =====");
                                result.AppendLine($"{PadToColumn($"  fly_slow_speed: {config.FlySlowSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlySlowSpeed?.ToString(CultureInfo.InvariantCulture)} | Slow flying speed");
                                result.AppendLine($"{PadToColumn($"  fly_fast_speed: {config.FlyFastSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlyFastSpeed?.ToString(CultureInfo.InvariantCulture)} | Fast flying speed");
                                result.AppendLine($"{PadToColumn($"  fly_turn_speed: {config.FlyTurnSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlyTurnSpeed?.ToString(CultureInfo.InvariantCulture)} | Turn speed while flying");
                                result.AppendLine();
                        }
                    }
                    
                    if (hasFlightDefaults)
                    {
                        result.AppendLine("  # ===== FLIGHT - ALTITUDE =====");
                            result.AppendLine($"{PadToColumn($"  flight_min_altitude: {config.FlightMinAltitude?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightMinAltitude?.ToString(CultureInfo.InvariantCulture)} | Minimum altitude");
                            result.AppendLine($"{PadToColumn($"  flight_ground_clearance: {config.FlightGroundClearance?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightGroundClearance?.ToString(CultureInfo.InvariantCulture)} | Minimum height above ground");
                            result.AppendLine();
                        
                        result.AppendLine("  # ===== FLIGHT - ALTITUDE CONTROL =====");
                            result.AppendLine($"{PadToColumn($"  flight_altitude_drift: {config.FlightAltitudeDrift?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightAltitudeDrift?.ToString(CultureInfo.InvariantCulture)} | Downward force during forward flight");
                            result.AppendLine($"{PadToColumn($"  flight_altitude_lift: {config.FlightAltitudeLift?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightAltitudeLift?.ToString(CultureInfo.InvariantCulture)} | Upward compensation during forward flight");
                            result.AppendLine();
                        
                        result.AppendLine("  # ===== FLIGHT - ASCEND/DESCEND =====");
                            result.AppendLine($"{PadToColumn($"  flight_ascend_speed: {config.FlightAscendSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightAscendSpeed?.ToString(CultureInfo.InvariantCulture)} | Normal ascend speed - just Space");
                            result.AppendLine($"{PadToColumn($"  flight_descend_speed: {config.FlightDescendSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightDescendSpeed?.ToString(CultureInfo.InvariantCulture)} | Normal descend speed - just Ctrl");
                            result.AppendLine();
                        
                        result.AppendLine("  # ===== FLIGHT - BOOST =====");
                            result.AppendLine($"{PadToColumn($"  flight_sprint_multiplier: {config.FlightSprintMultiplier?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightSprintMultiplier?.ToString(CultureInfo.InvariantCulture)} | Shift+W forward boost");
                            result.AppendLine($"{PadToColumn($"  flight_sky_piercer_multiplier: {config.FlightSkyPiercerMultiplier?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightSkyPiercerMultiplier?.ToString(CultureInfo.InvariantCulture)} | Shift+W+Space boost up");
                            result.AppendLine($"{PadToColumn($"  flight_power_dive_multiplier: {config.FlightPowerDiveMultiplier?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightPowerDiveMultiplier?.ToString(CultureInfo.InvariantCulture)} | Shift+W+Ctrl boost down");
                            result.AppendLine();
                        
                        // The comparison is false for null as well as for zero or less, so the
                        // physics block and its keys are written only when a positive
                        // FlightMaxSpeed exists.
                        if (config.FlightMaxSpeed > 0)
                        {
                            result.AppendLine("  # ===== FLIGHT - PHYSICS =====");
                                result.AppendLine($"{PadToColumn($"  flight_max_speed: {config.FlightMaxSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightMaxSpeed?.ToString(CultureInfo.InvariantCulture)} | Sprint/fast fly speed");
                                result.AppendLine($"{PadToColumn($"  flight_min_speed: {config.FlightMinSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightMinSpeed?.ToString(CultureInfo.InvariantCulture)} | Normal walk/slow fly speed");
                                result.AppendLine($"{PadToColumn($"  flight_turn_speed: {config.FlightTurnSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightTurnSpeed?.ToString(CultureInfo.InvariantCulture)} | Turn arc radius when flying forward");
                                result.AppendLine($"{PadToColumn($"  flight_acceleration: {config.FlightAcceleration?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightAcceleration?.ToString(CultureInfo.InvariantCulture)} | How quickly we reach target speed");
                                result.AppendLine($"{PadToColumn($"  flight_deceleration: {config.FlightDeceleration?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightDeceleration?.ToString(CultureInfo.InvariantCulture)} | How quickly we slow down");
                                result.AppendLine($"{PadToColumn($"  flight_air_drag: {config.FlightAirDrag?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightAirDrag?.ToString(CultureInfo.InvariantCulture)} | Constant air resistance");
                                result.AppendLine();
                        }
                        
                        result.AppendLine("  # ===== FLIGHT - ROTATION =====");
                            result.AppendLine($"{PadToColumn($"  flight_bank_angle_max: {config.FlightBankAngleMax?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightBankAngleMax?.ToString(CultureInfo.InvariantCulture)} | Max bank angle during turns");
                            result.AppendLine($"{PadToColumn($"  flight_bank_speed: {config.FlightBankSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightBankSpeed?.ToString(CultureInfo.InvariantCulture)} | How fast we bank into turns");
                            result.AppendLine($"{PadToColumn($"  flight_pitch_angle_max: {config.FlightPitchAngleMax?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightPitchAngleMax?.ToString(CultureInfo.InvariantCulture)} | Max pitch angle up/down");
                            result.AppendLine($"{PadToColumn($"  flight_pitch_speed: {config.FlightPitchSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightPitchSpeed?.ToString(CultureInfo.InvariantCulture)} | How fast we pitch up/down");
                            result.AppendLine($"{PadToColumn($"  flight_yaw_speed: {config.FlightYawSpeed?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightYawSpeed?.ToString(CultureInfo.InvariantCulture)} | How fast we rotate to face direction");
                            result.AppendLine($"{PadToColumn($"  flight_sky_piercer_pitch: {config.FlightSkyPiercerPitch?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightSkyPiercerPitch?.ToString(CultureInfo.InvariantCulture)} | Pitch angle during sky piercer");
                            result.AppendLine($"{PadToColumn($"  flight_power_dive_pitch: {config.FlightPowerDivePitch?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.FlightPowerDivePitch?.ToString(CultureInfo.InvariantCulture)} | Pitch angle during power dive");
                            result.AppendLine();
                        
                        result.AppendLine("  # ===== FLIGHT - VISUAL TILT =====");
                            result.AppendLine($"{PadToColumn($"  tilt_return_smooth_time: {config.TiltReturnSmoothTime?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.TiltReturnSmoothTime?.ToString(CultureInfo.InvariantCulture)} | Return to neutral smoothing");
                            result.AppendLine();
                    }
                    
                    result.AppendLine("  # ===== DAMAGE RESISTANCES =====");
                    result.AppendLine($"{PadToColumn($"  damage_modifiers:", 100)}# Damage type resistances");
                    
                    // All ten types are always written, and missing ones are filled with "Normal".
                    // After a save, the next load therefore applies Normal to every type that had
                    // no entry.
                    string[] damageTypes = { "Blunt", "Slash", "Pierce", "Chop", "Pickaxe", "Fire", "Frost", "Lightning", "Poison", "Spirit" };
                    foreach (var dmgType in damageTypes)
                    {
                        string value = "Normal";
                        if (config.DamageModifiers != null && config.DamageModifiers.ContainsKey(dmgType))
                        {
                            value = config.DamageModifiers[dmgType];
                        }
                        result.AppendLine($"{PadToColumn($"    {dmgType}: {value}", 100)}# Options: Normal, Resistant, Weak, Immune, Ignore, VeryResistant, VeryWeak");
                    }
                    result.AppendLine();
                    
                    result.AppendLine("  # ===== AI - DETECTION =====");
                        result.AppendLine($"{PadToColumn($"  view_range: {config.ViewRange?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.ViewRange?.ToString(CultureInfo.InvariantCulture)} | How far creature can see");
                        result.AppendLine($"{PadToColumn($"  view_angle: {config.ViewAngle?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.ViewAngle?.ToString(CultureInfo.InvariantCulture)} | Field of view angle");
                        result.AppendLine($"{PadToColumn($"  hear_range: {config.HearRange?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.HearRange?.ToString(CultureInfo.InvariantCulture)} | How far creature can hear");
                        result.AppendLine($"{PadToColumn($"  mist_vision: {config.MistVision?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.MistVision?.ToString(CultureInfo.InvariantCulture)} | Vision in mist");
                        result.AppendLine();
                    
                    result.AppendLine("  # ===== ENVIRONMENTAL TOLERANCES =====");
                        result.AppendLine($"{PadToColumn($"  tolerate_fire: {config.TolerateFire?.ToString().ToLower()}", 100)}# Default: {defaults.TolerateFire?.ToString().ToLower()} | Options: true, false | Can stand in fire without damage");
                        result.AppendLine($"{PadToColumn($"  tolerate_water: {config.TolerateWater?.ToString().ToLower()}", 100)}# Default: {defaults.TolerateWater?.ToString().ToLower()} | Options: true, false | Can stand in water without damage");
                        result.AppendLine($"{PadToColumn($"  tolerate_smoke: {config.TolerateSmoke?.ToString().ToLower()}", 100)}# Default: {defaults.TolerateSmoke?.ToString().ToLower()} | Options: true, false | Can stand in smoke without damage");
                        result.AppendLine($"{PadToColumn($"  tolerate_tar: {config.TolerateTar?.ToString().ToLower()}", 100)}# Default: {defaults.TolerateTar?.ToString().ToLower()} | Options: true, false | Can stand in tar without damage");
                        result.AppendLine();
                    
                    result.AppendLine("  # ===== ENVIRONMENTAL AVOIDANCE =====");
                        result.AppendLine($"{PadToColumn($"  avoid_fire: {config.AvoidFire?.ToString().ToLower()}", 100)}# Default: {defaults.AvoidFire?.ToString().ToLower()} | Options: true, false | AI avoids fire");
                        result.AppendLine($"{PadToColumn($"  afraid_of_fire: {config.AfraidOfFire?.ToString().ToLower()}", 100)}# Default: {defaults.AfraidOfFire?.ToString().ToLower()} | Options: true, false | AI flees from fire");
                        result.AppendLine($"{PadToColumn($"  avoid_water: {config.AvoidWater?.ToString().ToLower()}", 100)}# Default: {defaults.AvoidWater?.ToString().ToLower()} | Options: true, false | AI avoids water");
                        result.AppendLine();
                    
                    result.AppendLine("  # ===== GAMEPLAY SETTINGS =====");
                        // These fields are strings written as they stand; a null value gives an
                        // empty value, which ApplyMountSettings skips.
                        result.AppendLine($"{PadToColumn($"  type: {config.Type}", 100)}# Default: {defaults.Type} | Options: Land, Flying, Water | Mount type");
                        result.AppendLine($"{PadToColumn($"  admin_only: {config.AdminOnly}", 100)}# Default: {defaults.AdminOnly} | Options: Enabled, Disabled | Only admins can use this mount");
                        result.AppendLine($"{PadToColumn($"  use_in_combat: {config.UseInCombat}", 100)}# Default: {defaults.UseInCombat} | Options: Enabled, Disabled | Can be used during combat");
                        result.AppendLine($"{PadToColumn($"  use_in_void: {config.UseInVoid}", 100)}# Default: {defaults.UseInVoid} | Options: Enabled, Disabled | Can be used in the void");
                        result.AppendLine($"{PadToColumn($"  biome_blocker: {config.BiomeBlocker}", 100)}# Default: {defaults.BiomeBlocker} | Biome name or null for no blocker");
                        result.AppendLine($"{PadToColumn($"  dungeon_blocker: {config.DungeonBlocker}", 100)}# Default: {defaults.DungeonBlocker} | Prevents use in dungeons");
                        result.AppendLine($"{PadToColumn($"  cooldown: {config.Cooldown?.ToString(CultureInfo.InvariantCulture)}", 100)}# Default: {defaults.Cooldown?.ToString(CultureInfo.InvariantCulture)} | Cooldown");
                        result.AppendLine();
                }
            }
            
            return result.ToString();
        }
        
        /// <summary>
        /// An explicit Category in the entry takes priority. Otherwise, a name starting with "mm_"
        /// in any letter case uses Category.GetCategory and every other name uses
        /// GetVanillaCategory. For example, "MM_x" with no category goes to GetCategory.
        /// </summary>
        internal static string GetMountCategory(string prefabName)
        {
            if (_mountConfigs.TryGetValue(prefabName, out var config) && !string.IsNullOrEmpty(config.Category))
                return config.Category;
            
            if (prefabName.StartsWith("mm_", StringComparison.OrdinalIgnoreCase))
                return MagicalMounts.YAML.Utils.Category.GetCategory(prefabName);
            
            return MagicalMounts.YAML.Utils.Category.GetVanillaCategory(prefabName);
        }
        
        /// <summary>
        /// Runs when the synced value changes. It replaces the whole set with the server's, writes
        /// the formatted version to the local file, applies it to prefabs and raises
        /// OnConfigReloaded. Any exception is logged, and the finally block always clears the flag.
        /// </summary>
        private static void OnYamlDataChanged()
        {
            // Ignores the empty initial value, so an empty shared string never wipes the local
            // set. The server ignores the value it pushed itself.
            if (_syncedYamlData == null || string.IsNullOrEmpty(_syncedYamlData.Value) || ZNet.instance?.IsServer() == true) return;
            
            try
            {
                _isUpdatingFromSync = true;
                
                // Prefabs present only in the local set are dropped, because the server's
                // dictionary replaces the local one completely.
                _mountConfigs = _deserializer.Deserialize<Dictionary<string, MountConfig>>(_syncedYamlData.Value) ?? new Dictionary<string, MountConfig>();
                
                // Writes the file directly rather than through SaveConfig, so the client's file
                // mirrors the server's values while no publishing step runs.
                string yamlContent = GenerateFormattedYaml();
                File.WriteAllText(ConfigFilePath, yamlContent);
                
                ApplyMountSettings();
                OnConfigReloaded?.Invoke();
            }
            catch (Exception ex)
            {
                MagicalMountsLogger.LogError($"Error applying synced mount config: {ex}");
            }
            finally
            {
                _isUpdatingFromSync = false;
            }
        }
    }
}

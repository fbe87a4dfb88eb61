/*
 * Keeps saddle placement settings per creature kind and prefab, both in a YAML file under the
 * BepInEx config folder and in _saddleConfig, which GetCreatureType and GetConfig read. Initialize
 * registers a ServerSync string and loads the file, and FinalizeAndSave adds built-in kinds the
 * file lacks and rewrites it in a commented layout. On a server, or with no ZNet instance,
 * ReloadAndApply reloads the file and raises OnConfigReloaded, and a server publishes what it
 * loads or saves as YAML. Clients apply that YAML in OnYamlDataChanged, rewrite their own file and
 * raise the same event, while _isUpdatingFromSync stops applied changes from being published
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx;
using UnityEngine;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using ServerSync;
using MagicalMounts.YAML.Utils;

namespace MagicalMounts.YAML
{
    /// <summary>
    /// This is the resolved placement that GetConfig returns and the shape WriteSaddleOffset
    /// prints; it carries no override flag.
    /// </summary>
    public class SaddleOffset
    {
        public string AnimationTrigger { get; set; }
        public float OffsetX { get; set; }
        public float OffsetY { get; set; }
        public float OffsetZ { get; set; }
        public float RotationX { get; set; }
        public float RotationY { get; set; }
        public float RotationZ { get; set; }
    }

    /// <summary>
    /// This is a per-prefab entry. Its values are used only when Override is true, and a missing or
    /// empty override key reads as null, which counts as false.
    /// </summary>
    public class CreatureSaddleConfig
    {
        public bool? Override { get; set; }
        public string AnimationTrigger { get; set; }
        public float OffsetX { get; set; }
        public float OffsetY { get; set; }
        public float OffsetZ { get; set; }
        public float RotationX { get; set; }
        public float RotationY { get; set; }
        public float RotationZ { get; set; }
    }

    /// <summary>
    /// These are the settings for one creature kind. Its own fields are the fallback for every
    /// prefab in Creatures that does not set Override to true.
    /// </summary>
    public class CreatureTypeSaddleConfig
    {
        public string AnimationTrigger { get; set; }
        public float OffsetX { get; set; }
        public float OffsetY { get; set; }
        public float OffsetZ { get; set; }
        public float RotationX { get; set; }
        public float RotationY { get; set; }
        public float RotationZ { get; set; }
        public Dictionary<string, CreatureSaddleConfig> Creatures { get; set; }
    }

    /// <summary>
    /// This is the root of the YAML document. The key creature_types maps to CreatureTypes through
    /// the underscored naming convention.
    /// </summary>
    public class SaddleYamlConfig
    {
        public Dictionary<string, CreatureTypeSaddleConfig> CreatureTypes { get; set; }
    }

    public static class Saddle
    {
        /// <summary>
        /// The folder sits two levels below the BepInEx config path. LoadConfig creates it if it is
        /// missing, while SaveConfig writes into it without creating it.
        /// </summary>
        private static readonly string ConfigFolderPath = Path.Combine(Paths.ConfigPath, "WelriDor", "MagicalMounts");
        private static readonly string ConfigFileName = "Saddle.yml";
        private static readonly string ConfigFilePath = Path.Combine(ConfigFolderPath, ConfigFileName);

        /// <summary>
        /// It starts with CreatureTypes null, so every lookup returns null until a load succeeds.
        /// Each successful load or sync replaces it as a whole.
        /// </summary>
        private static SaddleYamlConfig _saddleConfig = new SaddleYamlConfig();

        /// <summary>
        /// The serializer is used only for the sync payload; the file itself is written by
        /// GenerateFormattedYaml. Underscored names (OffsetX becomes offset_x) match the
        /// hand-written keys, so the deserializer reads both forms.
        /// </summary>
        private static readonly ISerializer _serializer = YamlHelper.CreateSerializerBuilder()
            .WithNamingConvention(UnderscoredNamingConvention.Instance)
            .Build();

        /// <summary>
        /// Unknown keys in the file or the payload are skipped instead of failing the whole parse.
        /// </summary>
        private static readonly IDeserializer _deserializer = YamlHelper.CreateDeserializerBuilder()
            .WithNamingConvention(UnderscoredNamingConvention.Instance)
            .IgnoreUnmatchedProperties()
            .Build();

        /// <summary>
        /// This is null until Initialize runs, and every publish step and the change handler check
        /// for that.
        /// </summary>
        private static CustomSyncedValue<string> _syncedYamlData;
        /// <summary>
        /// While true, LoadConfig and SaveConfig do not publish to clients, so applying a reload or
        /// an incoming sync never sends it back out.
        /// </summary>
        private static bool _isUpdatingFromSync = false;

        /// <summary>
        /// Raised after ReloadAndApply reloads on a server or with no ZNet instance, and after a
        /// client applies a synced config. It is not raised by Initialize or FinalizeAndSave.
        /// </summary>
        public static event Action OnConfigReloaded;

        /// <summary>
        /// OnYamlDataChanged ignores the empty default, so a client keeps its local file until the
        /// server publishes. The LoadConfig call here publishes only if ZNet.instance already
        /// reports a server.
        /// </summary>
        public static void Initialize(ConfigSync configSync)
        {
            _syncedYamlData = new CustomSyncedValue<string>(configSync, "SaddleConfigYaml", "");
            _syncedYamlData.ValueChanged += OnYamlDataChanged;
           
            LoadConfig();
           
        }

        /// <summary>
        /// Reads the file itself instead of calling LoadConfig. A parse error therefore returns
        /// before SaveConfig, so the broken file is left as it is rather than replaced by defaults,
        /// and _saddleConfig keeps whatever it held before.
        /// </summary>
        public static void FinalizeAndSave()
        {
            // Create default config
            var defaultConfig = CreateDefaultConfig();

            // Load existing or use default
            if (File.Exists(ConfigFilePath))
            {
                string fileContent = File.ReadAllText(ConfigFilePath);
                try
                {
                    var loadedConfig = _deserializer.Deserialize<SaddleYamlConfig>(fileContent);
                    // An empty file deserializes to null and becomes an empty config, which the
                    // merge below fills with all six default kinds.
                    if (loadedConfig != null)
                        _saddleConfig = loadedConfig;
                    else
                        _saddleConfig = new SaddleYamlConfig();
                }
                catch (global::YamlDotNet.Core.YamlException ex)
                {
                    MagicalMountsPlugin.MagicalMountsLogger.LogError("[Saddle.yml] YAML PARSE ERROR!");
                    MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Saddle.yml] File: {ConfigFilePath}");
                    // The location is logged only when Start.Line is positive, so errors without a
                    // known position print no location line.
                    if (ex.Start.Line > 0)
                        MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Saddle.yml] Location: Line {ex.Start.Line}, Column {ex.Start.Column}");
                    MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Saddle.yml] Error: {ex.Message}");
                    return;
                }
                catch (Exception ex)
                {
                    MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Saddle.yml] Error loading config: {ex.Message}");
                    return;
                }
            }

            // Merge any new creatures from default
            if (_saddleConfig.CreatureTypes == null)
                _saddleConfig.CreatureTypes = new Dictionary<string, CreatureTypeSaddleConfig>();

            // The merge works by kind key only. A kind already in the file keeps its own creature
            // list, so default prefabs missing from that list are not inserted. Example: a file
            // with only horse and wolf gains deer, undead, raven and dragon with their full
            // default lists, while horse and wolf stay as written.
            foreach (var defaultType in defaultConfig.CreatureTypes)
            {
                if (!_saddleConfig.CreatureTypes.ContainsKey(defaultType.Key))
                {
                    _saddleConfig.CreatureTypes[defaultType.Key] = defaultType.Value;
                }
            }

            // Save organized config
            SaveConfig();
        }

        public static void ReloadAndApply()
        {
            // Clients leave here at once because they take config only from the server's sync.
            // LoadConfig never raises the event, so this method is the path that notifies handlers
            // after a file reload.
            if (ZNet.instance != null && !ZNet.instance.IsServer())
                return;

            // On the server, LoadConfig pushes the reloaded config to the clients. The flag covers
            // the OnConfigReloaded handlers, and is cleared even when one throws.
            LoadConfig();
            _isUpdatingFromSync = true;
            try
            {
                OnConfigReloaded?.Invoke();
            }
            finally
            {
                _isUpdatingFromSync = false;
            }
            // Logs only after the player has spawned and outside the initial load, which keeps
            // startup quiet.
            if (Utils.Reload.PlayerHasSpawned && !Utils.Reload.IsInitialLoad)
            {
                MagicalMountsPlugin.MagicalMountsLogger.LogInfo($"[Saddle.yml] ✔ Config reloaded successfully");
            }
        }

        /// <summary>The creature kind whose creatures list holds the prefab; null when none does.</summary>
        public static string GetCreatureType(string prefabName) =>
            _saddleConfig.CreatureTypes?.FirstOrDefault(t => t.Value.Creatures?.ContainsKey(prefabName) == true).Key;

        /// <summary>
        /// Returns a new SaddleOffset, so a caller can change it without touching the config. It
        /// returns null when nothing is loaded or the kind is unknown, and a prefab not listed
        /// under the kind still gets the kind's values.
        /// </summary>
        public static SaddleOffset GetConfig(string creatureType, string prefabName)
        {
            if (_saddleConfig.CreatureTypes == null)
                return null;

            if (!_saddleConfig.CreatureTypes.TryGetValue(creatureType, out var typeConfig))
                return null;

            // Check for creature-specific override
            if (typeConfig.Creatures != null && typeConfig.Creatures.TryGetValue(prefabName, out var creatureConfig))
            {
                // An override of false or null falls through, so the prefab's own values are
                // ignored. Example: with kind offset_y 0.5 and a prefab with override false and
                // offset_y 1, the result is 0.5; with override true the result is 1.
                if (creatureConfig.Override == true)
                {
                    return new SaddleOffset
                    {
                        AnimationTrigger = creatureConfig.AnimationTrigger,
                        OffsetX = creatureConfig.OffsetX,
                        OffsetY = creatureConfig.OffsetY,
                        OffsetZ = creatureConfig.OffsetZ,
                        RotationX = creatureConfig.RotationX,
                        RotationY = creatureConfig.RotationY,
                        RotationZ = creatureConfig.RotationZ
                    };
                }
            }

            // Fall back to creature type defaults
            return new SaddleOffset
            {
                AnimationTrigger = typeConfig.AnimationTrigger,
                OffsetX = typeConfig.OffsetX,
                OffsetY = typeConfig.OffsetY,
                OffsetZ = typeConfig.OffsetZ,
                RotationX = typeConfig.RotationX,
                RotationY = typeConfig.RotationY,
                RotationZ = typeConfig.RotationZ
            };
        }

        /// <summary>
        /// A parse failure is caught below before _saddleConfig is assigned, so the previous config
        /// stays in use and nothing is published.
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
                    string yamlContent = File.ReadAllText(ConfigFilePath);
                    // An empty file yields null, which is replaced by an empty config.
                    _saddleConfig = _deserializer.Deserialize<SaddleYamlConfig>(yamlContent) ?? new SaddleYamlConfig();
                    // The server pushes what it loaded to the clients.
                    if (!_isUpdatingFromSync && _syncedYamlData != null && ZNet.instance?.IsServer() == true)
                        _syncedYamlData.Value = _serializer.Serialize(_saddleConfig);
                }
                else
                {
                    // With no file present, the current in-memory config is written. Before any
                    // load it has no creature kinds, so the file holds only the header until
                    // FinalizeAndSave adds the defaults.
                    SaveConfig();
                }
            }
            catch (Exception ex)
            {
                MagicalMountsPlugin.MagicalMountsLogger.LogError($"Error loading saddle config: {ex}");
            }
        }

        /// <summary>
        /// The file gets GenerateFormattedYaml's commented text, while clients get the serializer's
        /// output. Both use underscored keys, so either one parses into the same types.
        /// </summary>
        private static void SaveConfig()
        {
            try
            {
                // Generate manually formatted YAML
                string yamlString = GenerateFormattedYaml();
                // A write failure, such as a missing folder, is logged below and skips the publish
                // step.
                File.WriteAllText(ConfigFilePath, yamlString);

                if (!_isUpdatingFromSync && _syncedYamlData != null && ZNet.instance?.IsServer() == true)
                {
                    _syncedYamlData.Value = _serializer.Serialize(_saddleConfig);
                }
            }
            catch (Exception ex)
            {
                MagicalMountsPlugin.MagicalMountsLogger.LogError($"Error saving saddle config: {ex}");
            }
        }

        /// <summary>
        /// Builds six kinds, each with animation trigger attach_lox and zero offsets. A new config
        /// is built on every call, so entries merged from it are not shared with any other config.
        /// </summary>
        private static SaddleYamlConfig CreateDefaultConfig()
        {
            return new SaddleYamlConfig
            {
                CreatureTypes = new Dictionary<string, CreatureTypeSaddleConfig>
                {
                    ["horse"] = CreateTypeConfig("attach_lox", GetHorseCreatures()),
                    ["wolf"] = CreateTypeConfig("attach_lox", GetWolfCreatures()),
                    ["deer"] = CreateTypeConfig("attach_lox", GetDeerCreatures()),
                    ["undead"] = CreateTypeConfig("attach_lox", GetUndeadCreatures()),
                    ["raven"] = CreateTypeConfig("attach_lox", GetRavenCreatures()),
                    ["dragon"] = CreateTypeConfig("attach_lox", GetDragonCreatures())
                }
            };
        }

        private static CreatureTypeSaddleConfig CreateTypeConfig(string animTrigger, List<string> creatures)
        {
            var config = new CreatureTypeSaddleConfig
            {
                AnimationTrigger = animTrigger,
                OffsetX = 0f,
                OffsetY = 0f,
                OffsetZ = 0f,
                RotationX = 0f,
                RotationY = 0f,
                RotationZ = 0f,
                Creatures = new Dictionary<string, CreatureSaddleConfig>()
            };

            // Each listed prefab gets Override false and copies of the kind's values. A repeated
            // name would overwrite the same key instead of adding a second entry.
            foreach (var creature in creatures)
            {
                config.Creatures[creature] = new CreatureSaddleConfig
                {
                    Override = false,
                    AnimationTrigger = animTrigger,
                    OffsetX = 0f,
                    OffsetY = 0f,
                    OffsetZ = 0f,
                    RotationX = 0f,
                    RotationY = 0f,
                    RotationZ = 0f
                };
            }

            return config;
        }

        #region Creature Lists
        /// <summary>
        /// Unicorn and pegasus prefabs are listed under the horse kind, so they share the horse
        /// kind's settings unless their own entry overrides them.
        /// </summary>
        private static List<string> GetHorseCreatures()
        {
            return new List<string>
            {
                "mm_horse_white_wild",
                "mm_horse_black_wild",
                "mm_horse_gray_wild",
                "mm_horse_brown_wild",
                "mm_horse_palomino_wild",
                "mm_horse_cosmic_wild",
                "mm_unicorn_white_wild",
                "mm_unicorn_black_wild",
                "mm_pegasus_white_wild",
                "mm_pegasus_black_wild",
                "mm_horse_white_mount",
                "mm_horse_black_mount",
                "mm_horse_gray_mount",
                "mm_horse_brown_mount",
                "mm_horse_palomino_mount",
                "mm_horse_cosmic_mount",
                "mm_unicorn_white_mount",
                "mm_unicorn_black_mount",
                "mm_pegasus_white_mount",
                "mm_pegasus_black_mount"
            };
        }

        private static List<string> GetWolfCreatures()
        {
            return new List<string>
            {
                "mm_wolf_white_wild",
                "mm_wolf_black_wild",
                "mm_wolf_gray_wild",
                "mm_wolf_timber_wild",
                "mm_wolf_star_wild",
                "mm_wolf_cosmic_wild",
                "mm_wolf_white_mount",
                "mm_wolf_black_mount",
                "mm_wolf_gray_mount",
                "mm_wolf_timber_mount",
                "mm_wolf_star_mount",
                "mm_wolf_cosmic_mount"
            };
        }

        private static List<string> GetDeerCreatures()
        {
            return new List<string>
            {
                "mm_deer_white_wild",
                "mm_deer_black_wild",
                "mm_deer_red_wild",
                "mm_deer_brown_wild",
                "mm_deer_white_magic_wild",
                "mm_deer_black_magic_wild",
                "mm_deer_red_magic_wild",
                "mm_deer_cosmic_wild",
                "mm_deer_white_mount",
                "mm_deer_black_mount",
                "mm_deer_red_mount",
                "mm_deer_brown_mount",
                "mm_deer_white_magic_mount",
                "mm_deer_black_magic_mount",
                "mm_deer_red_magic_mount",
                "mm_deer_cosmic_mount"
            };
        }

        private static List<string> GetUndeadCreatures()
        {
            return new List<string>
            {
                "mm_undead_fire_wild",
                "mm_undead_ice_wild",
                "mm_undead_toxic_wild",
                "mm_undead_rotten_wild",
                "mm_undead_cosmic_wild",
                "mm_undead_fire_mount",
                "mm_undead_ice_mount",
                "mm_undead_toxic_mount",
                "mm_undead_rotten_mount",
                "mm_undead_cosmic_mount"
            };
        }

        private static List<string> GetRavenCreatures()
        {
            return new List<string>
            {
                "mm_raven_white_wild",
                "mm_raven_black_wild",
                "mm_raven_gray_wild",
                "mm_raven_blackwhite_wild",
                "mm_raven_blackyellow_wild",
                "mm_raven_cosmic_wild",
                "mm_raven_white_mount",
                "mm_raven_black_mount",
                "mm_raven_gray_mount",
                "mm_raven_blackwhite_mount",
                "mm_raven_blackyellow_mount",
                "mm_raven_cosmic_mount"
            };
        }

        private static List<string> GetDragonCreatures()
        {
            return new List<string>
            {
                "mm_dragon_red_wild",
                "mm_dragon_black_wild",
                "mm_dragon_green_wild",
                "mm_dragon_brown_wild",
                "mm_dragon_cosmic_wild",
                "mm_dragon_red_mount",
                "mm_dragon_black_mount",
                "mm_dragon_green_mount",
                "mm_dragon_brown_mount",
                "mm_dragon_cosmic_mount"
            };
        }
        #endregion

        #region Manual YAML Formatting

        /// <summary>
        /// Writes only these six kind keys, in this order. A kind key outside them stays in memory
        /// and in the sync payload but does not appear in the written file. When CreatureTypes is
        /// null, only the header is written.
        /// </summary>
        private static string GenerateFormattedYaml()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("# ========================================");
            sb.AppendLine("# MagicalMounts - Saddle Configuration");
            sb.AppendLine("# ========================================");
            sb.AppendLine();

            if (_saddleConfig.CreatureTypes != null)
            {
                // Nesting is by spaces: kinds at two, kind fields at four, the creatures map at
                // six and prefab fields at eight.
                sb.AppendLine("creature_types:");
                // Write each creature type in order
                WriteCreatureType(sb, "horse", "HORSES");
                WriteCreatureType(sb, "wolf", "WOLVES");
                WriteCreatureType(sb, "deer", "DEER");
                WriteCreatureType(sb, "undead", "UNDEAD");
                WriteCreatureType(sb, "raven", "RAVENS");
                WriteCreatureType(sb, "dragon", "DRAGONS");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Skips a kind missing from the config. Creatures are grouped by the _wild ending (all
        /// others with the _mount ones) and sorted by key within each group.
        /// </summary>
        private static void WriteCreatureType(StringBuilder sb, string typeName, string displayName)
        {
            if (!_saddleConfig.CreatureTypes.TryGetValue(typeName, out var typeConfig))
                return;

            // Header
            sb.AppendLine($"# ===== {displayName} =====");
            sb.AppendLine($"  {typeName}:");

            // Type-level settings
            WriteSaddleOffset(sb, new SaddleOffset
            {
                AnimationTrigger = typeConfig.AnimationTrigger,
                OffsetX = typeConfig.OffsetX,
                OffsetY = typeConfig.OffsetY,
                OffsetZ = typeConfig.OffsetZ,
                RotationX = typeConfig.RotationX,
                RotationY = typeConfig.RotationY,
                RotationZ = typeConfig.RotationZ
            }, "    ");
            sb.AppendLine();

            if (typeConfig.Creatures != null)
            {
                sb.AppendLine("    creatures:");
                // Wild variants
                var wildCreatures = typeConfig.Creatures.Where(c => c.Key.EndsWith("_wild")).OrderBy(c => c.Key);
                // Both queries are lazy, so each one is evaluated once for Any and again for its
                // loop. Prefabs are re-sorted by key on every save, whatever their order in the
                // file.
                var mountCreatures = typeConfig.Creatures.Where(c => !c.Key.EndsWith("_wild")).OrderBy(c => c.Key);

                if (wildCreatures.Any())
                {
                    // The section heading is a YAML comment, so its indentation does not affect
                    // parsing.
                    sb.AppendLine("  # ----- WILD Variants -----");
                    foreach (var creature in wildCreatures)
                    {
                        sb.AppendLine($"      {creature.Key}:");
                        // F writes a null override as an empty value. That reads back as null,
                        // which GetConfig treats the same as false.
                        sb.AppendLine(PadToColumn($"        override: {F(creature.Value.Override)}", 100) + "# Default: false | Options: true, false | Use creature-specific settings");
                        WriteSaddleOffset(sb, new SaddleOffset
                        {
                            AnimationTrigger = creature.Value.AnimationTrigger,
                            OffsetX = creature.Value.OffsetX,
                            OffsetY = creature.Value.OffsetY,
                            OffsetZ = creature.Value.OffsetZ,
                            RotationX = creature.Value.RotationX,
                            RotationY = creature.Value.RotationY,
                            RotationZ = creature.Value.RotationZ
                        }, "        ");
                        sb.AppendLine();
                    }
                }

                if (mountCreatures.Any())
                {
                    sb.AppendLine("  # ----- MOUNT Variants -----");
                    foreach (var creature in mountCreatures)
                    {
                        sb.AppendLine($"      {creature.Key}:");
                        sb.AppendLine(PadToColumn($"        override: {F(creature.Value.Override)}", 100) + "# Default: false | Options: true, false | Use creature-specific settings");
                        WriteSaddleOffset(sb, new SaddleOffset
                        {
                            AnimationTrigger = creature.Value.AnimationTrigger,
                            OffsetX = creature.Value.OffsetX,
                            OffsetY = creature.Value.OffsetY,
                            OffsetZ = creature.Value.OffsetZ,
                            RotationX = creature.Value.RotationX,
                            RotationY = creature.Value.RotationY,
                            RotationZ = creature.Value.RotationZ
                        }, "        ");
                        sb.AppendLine();
                    }
                }
            }
        }

        private static void WriteSaddleOffset(StringBuilder sb, SaddleOffset offset, string indent)
        {
            // The trigger is written unquoted. A null trigger leaves the value empty, which reads
            // back as null.
            sb.AppendLine(PadToColumn($"{indent}animation_trigger: {offset.AnimationTrigger}", 100) + "# Default: attach_lox | Animation trigger name for saddle attachment");
            sb.AppendLine(PadToColumn($"{indent}offset_x: {F(offset.OffsetX)}", 100) + "# Default: 0 | Left/Right offset");
            sb.AppendLine(PadToColumn($"{indent}offset_y: {F(offset.OffsetY)}", 100) + "# Default: 0 | Up/Down offset");
            sb.AppendLine(PadToColumn($"{indent}offset_z: {F(offset.OffsetZ)}", 100) + "# Default: 0 | Forward/Back offset");
            sb.AppendLine(PadToColumn($"{indent}rotation_x: {F(offset.RotationX)}", 100) + "# Default: 0 | Pitch rotation");
            sb.AppendLine(PadToColumn($"{indent}rotation_y: {F(offset.RotationY)}", 100) + "# Default: 0 | Yaw rotation");
            sb.AppendLine(PadToColumn($"{indent}rotation_z: {F(offset.RotationZ)}", 100) + "# Default: 0 | Roll rotation");
        }

        /// <summary>
        /// Pads each line to a fixed width so the trailing comments line up. Example: "
        /// offset_x: 0" is 15 characters and gets 85 spaces, which puts # at index 100. Text of 100
        /// characters or more gets one space, because YAML treats # as a comment only after
        /// whitespace.
        /// </summary>
        private static string PadToColumn(string text, int column)
        {
            if (text.Length >= column)
                return text + " "; // If too long, just add one space
            return text + new string(' ', column - text.Length);
        }

        /// <summary>
        /// Formats numbers with the invariant culture so the file always uses a dot; for example,
        /// 1.5f becomes "1.5" even where the system locale uses a comma. Bools become lowercase
        /// true or false, and null becomes empty.
        /// </summary>
        private static string F(object value)
        {
            return value switch
            {
                float f => f.ToString(System.Globalization.CultureInfo.InvariantCulture),
                double d => d.ToString(System.Globalization.CultureInfo.InvariantCulture),
                decimal m => m.ToString(System.Globalization.CultureInfo.InvariantCulture),
                bool b => b.ToString().ToLower(),
                null => "",
                _ => value.ToString() ?? ""
            };
        }

        #endregion

        /// <summary>
        /// Runs when the synced value changes. Because a server returns early, the apply steps
        /// below only run elsewhere.
        /// </summary>
        private static void OnYamlDataChanged()
        {
            // An empty value is skipped, so it never clears the loaded config, and so is the
            // server's own push.
            if (_syncedYamlData == null || string.IsNullOrEmpty(_syncedYamlData.Value) || ZNet.instance?.IsServer() == true)
                return;

            try
            {
                // The flag is set before anything else so it covers the file write and the event
                // handlers. It is cleared in finally even if a step fails.
                _isUpdatingFromSync = true;
                // If this throws, the catch leaves the previous _saddleConfig and the local file
                // unchanged.
                _saddleConfig = _deserializer.Deserialize<SaddleYamlConfig>(_syncedYamlData.Value);

                if (_saddleConfig == null)
                    _saddleConfig = new SaddleYamlConfig();

                // Apply with manual formatting
                string yamlString = GenerateFormattedYaml();
                // Overwrites the local file with the received settings, in the same layout the
                // server writes.
                File.WriteAllText(ConfigFilePath, yamlString);

                OnConfigReloaded?.Invoke();
            }
            catch (Exception ex)
            {
                MagicalMountsPlugin.MagicalMountsLogger.LogError($"Error applying synced saddle config: {ex}");
            }
            finally
            {
                _isUpdatingFromSync = false;
            }
        }
    }
}

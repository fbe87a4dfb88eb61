/*
 * Keeps per-prefab build-piece settings in a YAML file under the BepInEx config folder, shares
 * them from server to clients through a ServerSync value, and writes them onto the game's Piece,
 * WearNTear, StationExtension and tool prefabs. Callers hand in each piece with its defaults
 * through RegisterPiece, then FinalizeAndSave merges those defaults with any existing file and
 * writes the file back in a commented layout. ReloadAndApply rereads the file on the server, or
 * when no ZNet exists, pushes it into the synced value and applies it. Clients instead apply
 * whatever arrives through OnYamlDataChanged. All paths share the static config dictionary and the
 * _isUpdatingFromSync flag, which stops a reload from pushing its own result back into the synced
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using BepInEx;
using BepInEx.Configuration;
using ServerSync;
using UnityEngine;
using HarmonyLib;
using PieceManager;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using UnityEngine.SceneManagement;
using MagicalMounts.YAML;
using MagicalMounts.YAML.Utils;
using Random = System.Random;

namespace MagicalMounts.YAML
{
    /// <summary>
    /// Named Piece inside MagicalMounts.YAML, so the game's own Piece component is always reached
    /// as global::Piece in this class.
    /// </summary>
    public static class Piece 
    {
        /// <summary>
        /// A subfolder of the BepInEx config path. LoadConfig creates it when it is missing, and
        /// SaveConfig and client sync both write Pieces.yml inside it.
        /// </summary>
        private static readonly string ConfigFolderPath = Path.Combine(Paths.ConfigPath, "WelriDor", "MagicalMounts");
        private static readonly string ConfigFileName = "Pieces.yml";
        private static readonly string ConfigFilePath = Path.Combine(ConfigFolderPath, ConfigFileName);
        
        /// <summary>
        /// Keyed by prefab name. Each successful file load or sync replaces the whole dictionary
        /// rather than merging into it; only FinalizeAndSave adds registered defaults to what a
        /// file holds.
        /// </summary>
        private static Dictionary<string, PieceConfig> _pieceConfigs = new Dictionary<string, PieceConfig>();
        /// <summary>
        /// Null until Initialize runs. Every writer checks for null, so loading and saving before
        /// Initialize only touch the file.
        /// </summary>
        private static ServerSync.CustomSyncedValue<string> _syncedYamlData;
        /// <summary>
        /// While true, LoadConfig and SaveConfig do not write the synced value. ReloadAndApply and
        /// OnYamlDataChanged set it and clear it in a finally block.
        /// </summary>
        private static bool _isUpdatingFromSync = false;
        /// <summary>
        /// Holds the PieceManager BuildPiece for each prefab recorded by RegisterPiece.
        /// ApplyPieceSettings uses it to set category, tools and admin-only through the
        /// PieceManager API as well. Prefabs that appear only in the YAML have no entry here and
        /// skip that step.
        /// </summary>
        private static readonly Dictionary<string, BuildPiece> _registeredPieces = new Dictionary<string, BuildPiece>();
        
        /// <summary>
        /// The underscored convention maps PascalCase properties to snake_case keys, for example
        /// NoRoofWear to no_roof_wear. These are the same keys GenerateFormattedYaml writes by
        /// hand, so both outputs parse with the deserializer below.
        /// </summary>
        private static readonly ISerializer _serializer = YamlHelper.CreateSerializerBuilder()
            .WithNamingConvention(UnderscoredNamingConvention.Instance)
            .Build();

        /// <summary>
        /// IgnoreUnmatchedProperties makes unknown keys in a hand-edited file be skipped instead of
        /// failing the whole parse.
        /// </summary>
        private static readonly IDeserializer _deserializer = YamlHelper.CreateDeserializerBuilder()
            .WithNamingConvention(UnderscoredNamingConvention.Instance)
            .IgnoreUnmatchedProperties()
            .Build();

        /// <summary>
        /// Raised after settings are applied, both by ReloadAndApply and by a client receiving
        /// server data.
        /// </summary>
        public static event Action OnConfigReloaded;
        
        /// <summary>
        /// The synced value and its handler are set up before LoadConfig, so a LoadConfig running
        /// as server can push the file at once. If no file exists yet, LoadConfig calls SaveConfig,
        /// which writes whatever configs are registered so far.
        /// </summary>
        public static void Initialize(ServerSync.ConfigSync configSync)
        {
            // The empty initial value is the one OnYamlDataChanged ignores, so the first change
            // event cannot clear the loaded configs.
            _syncedYamlData = new ServerSync.CustomSyncedValue<string>(configSync, "PieceConfigYaml", "");
            _syncedYamlData.ValueChanged += OnYamlDataChanged;
            LoadConfig();
        }

        /// <summary>
        /// The first registration for a prefab name wins, and later calls with the same name are
        /// ignored. If the key is already present, either from an earlier call or from a file
        /// loaded by Initialize, neither the config nor the BuildPiece is recorded.
        /// </summary>
        public static void RegisterPiece(BuildPiece piece, PieceConfig config)
        {
            string prefabName = piece.Prefab.name;
            
            // Example: registering two pieces whose prefabs are both named "X" keeps the first
            // config and the first BuildPiece only.
            if (!_pieceConfigs.ContainsKey(prefabName))
            {
                _pieceConfigs[prefabName] = config;
                _registeredPieces[prefabName] = piece;
            }
        }

        /// <summary>
        /// Call after all RegisterPiece calls. File entries win over registered defaults, and the
        /// defaults only fill in prefab names the file lacks. With nothing registered it neither
        /// reads nor writes.
        /// </summary>
        public static void FinalizeAndSave()
        {
            if (_pieceConfigs.Count > 0)
            {
                // A copy is taken because _pieceConfigs is replaced by the parsed file below, and
                // the registered defaults are still needed for the merge.
                Dictionary<string, PieceConfig> defaultConfigs = new Dictionary<string, PieceConfig>(_pieceConfigs);
                
                if (File.Exists(ConfigFilePath))
                {
                    string existingContent = File.ReadAllText(ConfigFilePath);
                    try
                    {
                        // The parsed file replaces the dictionary entirely. A document that parses
                        // to null, such as an empty file, becomes an empty dictionary, so every
                        // registered default is then added back.
                        _pieceConfigs = _deserializer.Deserialize<Dictionary<string, PieceConfig>>(existingContent) ?? new Dictionary<string, PieceConfig>();
                    }
                    catch (Exception ex)
                    {
                        MagicalMountsPlugin.MagicalMountsLogger.LogError($"Error loading piece config: {ex}");
                        // On a parse error the file is left as it is and nothing is saved.
                        // _pieceConfigs still holds the registered defaults, because the
                        // assignment above never completed.
                        return;
                    }
                }

                // Merge example: the file has A with edited values, and A and B are registered.
                // The result keeps the file's A unchanged and adds B with its defaults. Entries
                // are never merged field by field.
                foreach (var kvp in defaultConfigs)
                {
                    if (!_pieceConfigs.ContainsKey(kvp.Key))
                    {
                        _pieceConfigs[kvp.Key] = kvp.Value;
                    }
                }

                // Rewrites the whole file in the generated layout, so hand-made formatting or
                // comments in the file are replaced.
                SaveConfig();
            }
        }

        /// <summary>
        /// Rereads Pieces.yml, reapplies it to prefabs and tool tables, rebuilds the build menu,
        /// and notifies listeners.
        /// </summary>
        public static void ReloadAndApply()
        {
            // Clients return here, because their settings come only from the server through
            // OnYamlDataChanged. The method runs on a server or when ZNet.instance is null.
            if (ZNet.instance != null && !ZNet.instance.IsServer()) return;
            
            // On the server, LoadConfig pushes the reloaded file to the clients. While this flag
            // is set, SaveConfig leaves the synced value alone. It is cleared at the end of this
            // method, after OnConfigReloaded has run, even when something before it throws.
            LoadConfig();
            _isUpdatingFromSync = true;
            try
            {
                // Refresh categories before applying settings
                if (Hud.instance != null)
                {
                    // The refresh flag is set before each CreateCategoryTabs call so the tabs are
                    // rebuilt, including any custom categories named in the reloaded file.
                    PiecePrefabManager.CategoryRefreshNeeded = true;
                    PiecePrefabManager.CreateCategoryTabs();
                }
            
                ApplyPieceSettings();
            
                // Refresh build menu AFTER tools are updated
                if (Hud.instance != null && Player.m_localPlayer != null && Player.m_localPlayer.m_buildPieces != null)
                {
                    // Runs a second time, after ApplyPieceSettings has changed tool tables and
                    // categories. It then hands the player's current build-piece table back to
                    // SetPlaceMode so the open menu reflects the changes.
                    PiecePrefabManager.CategoryRefreshNeeded = true;
                    PiecePrefabManager.CreateCategoryTabs();
                    Player.m_localPlayer.SetPlaceMode(Player.m_localPlayer.m_buildPieces);
                }
            
                OnConfigReloaded?.Invoke();
            }
            finally
            {
                _isUpdatingFromSync = false;
            }
            
            // The success message is logged only after the player has spawned and outside the
            // initial load, so startup reloads stay quiet.
            if (MagicalMounts.YAML.Utils.Reload.PlayerHasSpawned && !MagicalMounts.YAML.Utils.Reload.IsInitialLoad)
            {
                MagicalMountsPlugin.MagicalMountsLogger.LogInfo($"[Pieces.yml] ✔ Config reloaded successfully");
            }
        }

        /// <summary>
        /// Returns the type's default when the prefab name has no entry. The lookup uses the
        /// dictionary loaded last, which may come from the file, the registered defaults or server
        /// sync.
        /// </summary>
        public static PieceConfig GetConfig(string prefabName)
        {
            _pieceConfigs.TryGetValue(prefabName, out PieceConfig config);
            return config;
        }

        /// <summary>
        /// Walks every config entry and writes its set values onto the live prefab, the tool build
        /// tables and, for registered pieces, the PieceManager BuildPiece. Null strings and unset
        /// nullable values leave the prefab's current value alone. When ObjectDB.instance is null,
        /// the tool, category and admin-only steps are skipped for every entry.
        /// </summary>
        private static void ApplyPieceSettings()
        {
            foreach (var kvp in _pieceConfigs)
            {
                string pieceName = kvp.Key;
                PieceConfig config = kvp.Value;
                
                // Entries whose prefab is not in ZNetScene, or all entries when ZNetScene.instance
                // is null, are skipped without a message.
                GameObject prefab = ZNetScene.instance?.GetPrefab(pieceName);
                if (prefab == null)
                {
                    continue;
                }

                global::Piece piece = prefab.GetComponent<global::Piece>();
                if (piece == null)
                {
                    continue;
                }

                // Apply name
                if (!string.IsNullOrEmpty(config.Name))
                    piece.m_name = config.Name;

                // Apply description
                if (!string.IsNullOrEmpty(config.Description))
                    piece.m_description = config.Description;

                // Apply comfort
                if (config.Comfort.HasValue)
                    piece.m_comfort = config.Comfort.Value;

                // Apply WearNTear settings
                WearNTear wearNTear = prefab.GetComponent<WearNTear>();
                // Every WearNTear field below is changed only when set in the config. Prefabs
                // without WearNTear ignore health, material and damage settings.
                if (wearNTear != null)
                {
                    if (config.Health.HasValue)
                        wearNTear.m_health = config.Health.Value;

                    // Enum.TryParse without ignoreCase is case-sensitive: "Stone" is applied, but
                    // "stone" fails and leaves the material unchanged.
                    if (!string.IsNullOrEmpty(config.MaterialType) && 
                        Enum.TryParse<WearNTear.MaterialType>(config.MaterialType, out var matType))
                        wearNTear.m_materialType = matType;

                    if (config.NoRoofWear.HasValue)
                        wearNTear.m_noRoofWear = config.NoRoofWear.Value;

                    if (config.NoSupportWear.HasValue)
                        wearNTear.m_noSupportWear = config.NoSupportWear.Value;

                    if (config.AshDamageImmune.HasValue)
                        wearNTear.m_ashDamageImmune = config.AshDamageImmune.Value;

                    if (config.AshDamageResist.HasValue)
                        wearNTear.m_ashDamageResist = config.AshDamageResist.Value;

                    if (config.Burnable.HasValue)
                        wearNTear.m_burnable = config.Burnable.Value;

                    if (config.Supports.HasValue)
                        wearNTear.m_supports = config.Supports.Value;

                    if (config.MinToolTier.HasValue)
                        wearNTear.m_minToolTier = config.MinToolTier.Value;

                    // Apply damage modifiers
                    if (config.DamageModifiers != null)
                    {
                        // Each value must parse case-sensitively as a HitData.DamageModifier. A
                        // value that fails to parse is skipped, and the other entries are still
                        // applied.
                        foreach (var damageMod in config.DamageModifiers)
                        {
                            if (Enum.TryParse<HitData.DamageModifier>(damageMod.Value, out var modValue))
                            {
                                // Keys must match exactly as written here. Any other key, for
                                // example "blunt", is ignored.
                                switch (damageMod.Key)
                                {
                                    case "Blunt": wearNTear.m_damages.m_blunt = modValue; break;
                                    case "Slash": wearNTear.m_damages.m_slash = modValue; break;
                                    case "Pierce": wearNTear.m_damages.m_pierce = modValue; break;
                                    case "Chop": wearNTear.m_damages.m_chop = modValue; break;
                                    case "Pickaxe": wearNTear.m_damages.m_pickaxe = modValue; break;
                                    case "Fire": wearNTear.m_damages.m_fire = modValue; break;
                                    case "Frost": wearNTear.m_damages.m_frost = modValue; break;
                                    case "Lightning": wearNTear.m_damages.m_lightning = modValue; break;
                                    case "Poison": wearNTear.m_damages.m_poison = modValue; break;
                                    case "Spirit": wearNTear.m_damages.m_spirit = modValue; break;
                                }
                            }
                        }
                    }
                }

                // Apply crafting station
                if (!string.IsNullOrEmpty(config.CraftingStation))
                {
                    // "Custom" is matched case-insensitively and needs CustomCraftingStation.
                    // Otherwise the string must parse case-sensitively as a
                    // PieceManager.CraftingTable.
                    if (config.CraftingStation.Equals("Custom", StringComparison.OrdinalIgnoreCase) &&
                        !string.IsNullOrEmpty(config.CustomCraftingStation))
                    {
                        GameObject customStationPrefab = ZNetScene.instance?.GetPrefab(config.CustomCraftingStation);
                        // If the custom station prefab is not found, the piece's station becomes
                        // null.
                        piece.m_craftingStation = customStationPrefab?.GetComponent<CraftingStation>();
                    }
                    else if (Enum.TryParse<PieceManager.CraftingTable>(config.CraftingStation, out var station))
                    {
                        // "None" clears the station, so the piece can be built anywhere the game
                        // allows.
                        if (station == PieceManager.CraftingTable.None)
                        {
                            piece.m_craftingStation = null;
                        }
                        else
                        {
                            // The enum is mapped to a prefab name through GetCraftingStationName.
                            // If that prefab is not found, the current station stays in place.
                            GameObject stationPrefab = ZNetScene.instance?.GetPrefab(GetCraftingStationName(station));
                            if (stationPrefab != null)
                                piece.m_craftingStation = stationPrefab.GetComponent<CraftingStation>();
                        }
                    }
                }

                // Apply required items (resources)
                if (config.RequiredItems != null)
                {
                    // A non-null map replaces the cost list entirely, and every requirement is
                    // marked as recoverable.
                    List<global::Piece.Requirement> resources = new List<global::Piece.Requirement>();
                    foreach (var item in config.RequiredItems)
                    {
                        GameObject itemPrefab = ObjectDB.instance?.GetItemPrefab(item.Key);
                        // Items without a prefab in ObjectDB are dropped silently. Example: {Wood:
                        // 10, Nothing: 5} with no "Nothing" prefab gives one requirement of 10
                        // Wood. An empty map gives a piece with no costs.
                        if (itemPrefab != null)
                        {
                            resources.Add(new global::Piece.Requirement
                            {
                                m_resItem = itemPrefab.GetComponent<ItemDrop>(),
                                m_amount = item.Value,
                                m_recover = true
                            });
                        }
                    }
                    // An unset map skips this whole block, so the prefab's costs stay as they
                    // were.
                    piece.m_resources = resources.ToArray();
                    
                    // Update all existing instances of this piece in the world
                    foreach (var existingPiece in UnityEngine.Object.FindObjectsByType<global::Piece>(FindObjectsSortMode.None))
                    {
                        // Loaded instances are matched by m_name, which is compared after any name
                        // change above, and take the prefab's new array.
                        if (existingPiece.m_name == piece.m_name)
                            existingPiece.m_resources = piece.m_resources;
                    }
                }

                // Apply StationExtension settings
                StationExtension stationExt = prefab.GetComponent<StationExtension>();
                // Extension settings apply only to prefabs that already carry a StationExtension.
                // The parsing rules match the crafting station rules above.
                if (stationExt != null)
                {
                    if (!string.IsNullOrEmpty(config.ExtendsStation))
                    {
                        if (config.ExtendsStation.Equals("Custom", StringComparison.OrdinalIgnoreCase) &&
                            !string.IsNullOrEmpty(config.CustomExtendStation))
                        {
                            GameObject customStationPrefab = ZNetScene.instance?.GetPrefab(config.CustomExtendStation);
                            // A "Custom" name with no matching prefab leaves the extension with no
                            // station.
                            stationExt.m_craftingStation = customStationPrefab?.GetComponent<CraftingStation>();
                        }
                        else if (Enum.TryParse<PieceManager.CraftingTable>(config.ExtendsStation, out var extStation))
                        {
                            if (extStation == PieceManager.CraftingTable.None)
                            {
                                stationExt.m_craftingStation = null;
                            }
                            else
                            {
                                GameObject stationPrefab = ZNetScene.instance?.GetPrefab(GetCraftingStationName(extStation));
                                if (stationPrefab != null)
                                    stationExt.m_craftingStation = stationPrefab.GetComponent<CraftingStation>();
                            }
                        }
                    }

                    // Applied whether or not ExtendsStation is set.
                    if (config.MaxStationDistance.HasValue)
                        stationExt.m_maxStationDistance = config.MaxStationDistance.Value;
                }

                // Apply category and tool settings
                // Also handle tools directly for immediate visual refresh
                if (ObjectDB.instance != null)
                {
                    // Handle tools directly for immediate update without restart
                    if ((!string.IsNullOrEmpty(config.Tools) && config.Tools.Equals("None", StringComparison.OrdinalIgnoreCase)) ||
                        (config.Category?.Equals("None", StringComparison.OrdinalIgnoreCase) == true))
                    {
                        // Hide from ALL tools
                        string[] allTools = { "Hammer", "Hoe", "Cultivator" };
                        // Reached when tools is "None" or category is "None". The piece is removed
                        // from whichever of Hammer, Hoe and Cultivator exist, and no tool gets it
                        // back here. The category step below still runs unless the category is
                        // None, and the PieceManager tool step still runs unless tools is None.
                        foreach (string toolName in allTools)
                        {
                            GameObject toolPrefab = ObjectDB.instance.GetItemPrefab(toolName);
                            if (toolPrefab != null)
                            {
                                ItemDrop itemDrop = toolPrefab.GetComponent<ItemDrop>();
                                if (itemDrop?.m_itemData?.m_shared?.m_buildPieces?.m_pieces != null)
                                {
                                    itemDrop.m_itemData.m_shared.m_buildPieces.m_pieces.Remove(prefab);
                                }
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(config.Tools))
                    {
                        // Show on specified tools only
                        string[] tools = config.Tools.Split(',').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).ToArray();
                        
                        // Remove from ALL tools first
                        if (tools.Length > 0)
                        {
                            // Split example: " Hammer, Cultivator ," gives Hammer and Cultivator.
                            // The piece is taken out of all three tool tables, then put back only
                            // into the listed ones, so the list replaces the current tools rather
                            // than adding to them. A string made only of commas and spaces yields
                            // no names and changes nothing.
                            string[] allTools = { "Hammer", "Hoe", "Cultivator" };
                            foreach (string toolName in allTools)
                            {
                                GameObject toolPrefab = ObjectDB.instance.GetItemPrefab(toolName);
                                if (toolPrefab != null)
                                {
                                    ItemDrop itemDrop = toolPrefab.GetComponent<ItemDrop>();
                                    if (itemDrop?.m_itemData?.m_shared?.m_buildPieces?.m_pieces != null)
                                    {
                                        itemDrop.m_itemData.m_shared.m_buildPieces.m_pieces.Remove(prefab);
                                    }
                                }
                            }
                            
                            // Add to specified tools
                            foreach (string toolName in tools)
                            {
                                // Unknown tool names are skipped. The Contains check prevents a
                                // second copy of the prefab when settings are applied again.
                                GameObject toolPrefab = ObjectDB.instance.GetItemPrefab(toolName);
                                if (toolPrefab != null)
                                {
                                    ItemDrop itemDrop = toolPrefab.GetComponent<ItemDrop>();
                                    if (itemDrop?.m_itemData?.m_shared?.m_buildPieces != null)
                                    {
                                        if (!itemDrop.m_itemData.m_shared.m_buildPieces.m_pieces.Contains(prefab))
                                        {
                                            itemDrop.m_itemData.m_shared.m_buildPieces.m_pieces.Add(prefab);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                    // Update BuildPiece.Category.Allowed for immediate HUD refresh (so it shows in build menu)
                    if (Hud.instance != null && !string.IsNullOrEmpty(config.Category) && 
                        !config.Category.Equals("None", StringComparison.OrdinalIgnoreCase))
                    {
                        // The category is set on the game Piece only while a Hud exists. "Custom"
                        // uses CustomCategory through PiecePrefabManager, and any other value must
                        // parse case-sensitively as a BuildPieceCategory.
                        if (config.Category.Equals("Custom", StringComparison.OrdinalIgnoreCase) &&
                            !string.IsNullOrEmpty(config.CustomCategory))
                        {
                            piece.m_category = PiecePrefabManager.GetCategory(config.CustomCategory);
                        }
                        else if (Enum.TryParse<PieceManager.BuildPieceCategory>(config.Category, out var category))
                        {
                            // The PieceManager category is cast to the game's enum by its numeric
                            // value.
                            piece.m_category = (global::Piece.PieceCategory)category;
                        }
                    }
                    
                    // Use PieceManager API for other settings (if piece was registered via PieceManager)
                    if (_registeredPieces.TryGetValue(pieceName, out var buildPiece))
                    {
                        // Apply category settings
                        if (!string.IsNullOrEmpty(config.Category) && 
                            !config.Category.Equals("None", StringComparison.OrdinalIgnoreCase))
                        {
                            // Only for pieces recorded by RegisterPiece. Their PieceManager
                            // category is updated with the same Custom and enum rules as above.
                            if (config.Category.Equals("Custom", StringComparison.OrdinalIgnoreCase) &&
                                !string.IsNullOrEmpty(config.CustomCategory))
                            {
                                buildPiece.Category.Set(config.CustomCategory);
                            }
                            else if (Enum.TryParse<PieceManager.BuildPieceCategory>(config.Category, out var category))
                            {
                                buildPiece.Category.Set(category);
                            }
                        }

                        // Apply tool settings
                        if (!string.IsNullOrEmpty(config.Tools) &&
                            !config.Tools.Equals("None", StringComparison.OrdinalIgnoreCase))
                        {
                            // The same comma split as above. An empty result leaves the
                            // BuildPiece's tool list untouched instead of clearing it.
                            string[] pieceTools = config.Tools.Split(',').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).ToArray();
                            if (pieceTools.Length > 0)
                            {
                                // Cleared before adding, so the PieceManager tool list ends up
                                // equal to the configured list.
                                buildPiece.Tool.Tools.Clear();
                                foreach (string pieceTool in pieceTools)
                                {
                                    buildPiece.Tool.Add(pieceTool);
                                }
                            }
                        }

                        // Apply special properties
                        if (config.AdminOnly.HasValue)
                        {
                            // Set only when admin_only has a value. An empty admin_only in the
                            // file reads back as unset and leaves the property alone.
                            buildPiece.SpecialProperties.AdminOnly = config.AdminOnly.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each PieceManager station to the game prefab name looked up in ZNetScene. Members
        /// not listed here, including None, map to an empty string.
        /// </summary>
        private static string GetCraftingStationName(PieceManager.CraftingTable station)
        {
            return station switch
            {
                PieceManager.CraftingTable.Workbench => "piece_workbench",
                PieceManager.CraftingTable.Forge => "forge",
                PieceManager.CraftingTable.Cauldron => "piece_cauldron",
                PieceManager.CraftingTable.ArtisanTable => "piece_artisanstation",
                PieceManager.CraftingTable.StoneCutter => "piece_stonecutter",
                PieceManager.CraftingTable.MageTable => "piece_magetable",
                PieceManager.CraftingTable.BlackForge => "blackforge",
                _ => ""
            };
        }

        /// <summary>
        /// Reads Pieces.yml into _pieceConfigs. On the server it also pushes the raw file text to
        /// clients. A missing file is created from the current configs. Parse errors are logged
        /// with the file path and leave the current configs in place.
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
                    // Retry reading file if it might still be written
                    string content = "";
                    // Up to three reads. A read longer than 30000 characters is kept at once;
                    // otherwise the method sleeps 100 ms and reads again. Example: a 500-character
                    // file is read three times with two sleeps, and the last read is used.
                    int retries = 3;
                    for (int i = 0; i < retries; i++)
                    {
                        content = File.ReadAllText(ConfigFilePath);
                        if (content.Length > 30000)
                        {
                            break;
                        }
                        if (i < retries - 1)
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    
                    // An empty file changes nothing and pushes nothing.
                    if (content.Length == 0) return;
                    
                    try
                    {
                        var deserialized = _deserializer.Deserialize<Dictionary<string, PieceConfig>>(content);
                        
                        // A document that parses to null or to no entries clears all configs, so
                        // later applies and saves work on an empty set.
                        if (deserialized != null && deserialized.Count > 0)
                        {
                            _pieceConfigs = deserialized;
                        }
                        else
                        {
                            _pieceConfigs = new Dictionary<string, PieceConfig>();
                        }
                    }
                    catch (YamlDotNet.Core.YamlException yamlEx)
                    {
                        MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Piece.yml] YAML PARSE ERROR!");
                        MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Piece.yml] File: {ConfigFilePath}");
                        // The location is logged only when YamlDotNet reports a line above zero.
                        if (yamlEx.Start.Line > 0)
                            MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Piece.yml] Location: Line {yamlEx.Start.Line}, Column {yamlEx.Start.Column}");
                        MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Piece.yml] Error: {yamlEx.Message}");
                        
                        // Don't overwrite default config if parsing fails
                        return;
                    }
                    catch (Exception ex)
                    {
                        MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Piece.yml] Error loading config!");
                        MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Piece.yml] File: {ConfigFilePath}");
                        MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Piece.yml] Error: {ex.Message}");
                        
                        // Don't overwrite default config if parsing fails
                        return;
                    }

                    // The exact file text is pushed, not a reserialized form, and only when it
                    // differs from the current value, so an unchanged file sends nothing.
                    if (!_isUpdatingFromSync && _syncedYamlData != null)
                    {
                        if (ZNet.instance?.IsServer() == true && _syncedYamlData.Value != content)
                        {
                            _syncedYamlData.Value = content;
                        }
                    }
                }
                else
                {
                    // No file yet: SaveConfig writes the current configs, which may be none if
                    // nothing has been registered.
                    SaveConfig();
                }
            }
            catch (Exception ex)
            {
                // Catches folder, read and save failures. The configs stay as they were before the
                // call.
                MagicalMountsPlugin.MagicalMountsLogger.LogError($"[Piece.yml] Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Writes the commented layout to disk, then on the server puts the plain serializer output
        /// into the synced value. Clients may therefore receive either this form or the raw file
        /// text from LoadConfig, and both parse with the same deserializer.
        /// </summary>
        private static void SaveConfig()
        {
            try
            {
                string formattedContent = GenerateFormattedYaml();
                File.WriteAllText(ConfigFilePath, formattedContent);

                // Serialized separately from the file text, so the comparison below is made
                // against plain YAML, not the commented layout.
                string serialized = _serializer.Serialize(_pieceConfigs);
                if (!_isUpdatingFromSync && _syncedYamlData != null)
                {
                    if (ZNet.instance?.IsServer() == true && _syncedYamlData.Value != serialized)
                    {
                        _syncedYamlData.Value = serialized;
                    }
                }
            }
            catch (Exception ex)
            {
                MagicalMountsPlugin.MagicalMountsLogger.LogError($"Error saving piece config: {ex}");
            }
        }

        /// <summary>
        /// Pads a key and value so the trailing comment starts at the given column. Example: "
        /// name: Cart" (12 characters) gets 88 spaces to reach column 100. Text already at or past
        /// the column gets a single space.
        /// </summary>
        private static string PadToColumn(string text, int column)
        {
            if (text.Length >= column) return text + " ";
            return text + new string(' ', column - text.Length);
        }

        /// <summary>
        /// Writes numbers with the invariant culture, so 1.5 stays "1.5" in locales that use a
        /// decimal comma. Booleans are written in YAML's lowercase form, and null becomes an empty
        /// string.
        /// </summary>
        private static string F(object value)
        {
            return value switch
            {
                float f => f.ToString(System.Globalization.CultureInfo.InvariantCulture),
                double d => d.ToString(System.Globalization.CultureInfo.InvariantCulture),
                decimal dc => dc.ToString(System.Globalization.CultureInfo.InvariantCulture),
                bool b => b.ToString().ToLower(),
                _ => value?.ToString() ?? ""
            };
        }
        
        private static string FB(bool? value) => value?.ToString().ToLower() ?? "false";
        private static string FN(float? value) => value?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "0";

        /// <summary>
        /// Builds the commented YAML by hand, with one block per prefab and a trailing comment
        /// after each value that repeats the current value as its "Default". Keys use the same
        /// snake_case names as the serializer so the deserializer reads them back.
        /// </summary>
        private static string GenerateFormattedYaml()
        {
            StringBuilder sb = new StringBuilder();
            
            sb.AppendLine("# ========================================");
            sb.AppendLine("# MagicalMounts - Piece Configuration");
            sb.AppendLine("# ========================================");
            sb.AppendLine("# Configure build pieces and their crafting requirements");
            sb.AppendLine("# Singleplayer: Changes take effect immediately on save");
            sb.AppendLine("# Multiplayer: Server config syncs to all clients immediately on save");
            sb.AppendLine();
            
            Dictionary<string, List<KeyValuePair<string, PieceConfig>>> categorized = new Dictionary<string, List<KeyValuePair<string, PieceConfig>>>();
            
            foreach (var item in _pieceConfigs)
            {
                // Entries are grouped by Utils.Category.GetCategory, keyed by prefab name.
                string category = MagicalMounts.YAML.Utils.Category.GetCategory(item.Key);
                if (!categorized.ContainsKey(category))
                    categorized[category] = new List<KeyValuePair<string, PieceConfig>>();
                categorized[category].Add(item);
            }
            
            // Groups are written in CategoryOrder. An entry whose category is not listed there is
            // not written to the file.
            foreach (var category in MagicalMounts.YAML.Utils.Category.CategoryOrder)
            {
                if (!categorized.ContainsKey(category)) 
                    continue;
                
                sb.AppendLine($"# ===== {category.ToUpper()} =====");
                sb.AppendLine();
                
                foreach (var item in categorized[category])
                {
                    sb.AppendLine($"{item.Key}:");
                    var pieceConfig = item.Value;
                    
                    sb.AppendLine($"  # ===== DISPLAY =====");
                    // "Default" in each trailing comment echoes the value being written, not a
                    // separate built-in default.
                    sb.AppendLine($"{PadToColumn($"  name: {F(pieceConfig.Name)}", 100)}# Default: {F(pieceConfig.Name)} | Display name for this piece");
                    sb.AppendLine($"{PadToColumn($"  description: {F(pieceConfig.Description)}", 100)}# Default: {F(pieceConfig.Description)} | Description for this piece");
                    sb.AppendLine();
                    
                    sb.AppendLine("  # ===== SPECIAL PROPERTIES =====");
                    // A null admin_only is written with no value, which reads back as unset.
                    sb.AppendLine($"{PadToColumn($"  admin_only: {pieceConfig.AdminOnly?.ToString().ToLower()}", 100)}# Default: {pieceConfig.AdminOnly?.ToString().ToLower()} | Options: true, false | Only admins can build this piece");
                    sb.AppendLine();
                    
                    // Comfort is written only when above zero, so a comfort of 0 disappears from
                    // the file and reads back as unset.
                    if (pieceConfig.Comfort.HasValue && pieceConfig.Comfort.Value > 0)
                    {
                        sb.AppendLine($"  # ===== COMFORT =====");
                        sb.AppendLine($"{PadToColumn($"  comfort: {F(pieceConfig.Comfort.Value)}", 100)}# Default: {F(pieceConfig.Comfort.Value)} | Comfort value");
                        sb.AppendLine();
                    }
                    
                    sb.AppendLine("  # ===== WEAR AND TEAR =====");
                    // Each wear-and-tear line is written only when set, so unset fields stay unset
                    // after a round trip.
                    if (pieceConfig.Health.HasValue)
                        sb.AppendLine($"{PadToColumn($"  health: {pieceConfig.Health.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}", 100)}# Default: {pieceConfig.Health.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)} | Piece health");
                    if (!string.IsNullOrEmpty(pieceConfig.MaterialType))
                        sb.AppendLine($"{PadToColumn($"  material_type: {pieceConfig.MaterialType}", 100)}# Default: {pieceConfig.MaterialType} | Options: Wood, Stone, Iron, HardWood, Marble, Ashstone, Ancient, BlackMarble | Material type for damage calculation");
                    if (pieceConfig.NoRoofWear.HasValue)
                        sb.AppendLine($"{PadToColumn($"  no_roof_wear: {pieceConfig.NoRoofWear.Value.ToString().ToLower()}", 100)}# Default: {pieceConfig.NoRoofWear.Value.ToString().ToLower()} | Options: true, false | Immune to rain damage when exposed");
                    if (pieceConfig.NoSupportWear.HasValue)
                        sb.AppendLine($"{PadToColumn($"  no_support_wear: {pieceConfig.NoSupportWear.Value.ToString().ToLower()}", 100)}# Default: {pieceConfig.NoSupportWear.Value.ToString().ToLower()} | Options: true, false | Immune to damage from lack of support");
                    if (pieceConfig.AshDamageImmune.HasValue)
                        sb.AppendLine($"{PadToColumn($"  ash_damage_immune: {pieceConfig.AshDamageImmune.Value.ToString().ToLower()}", 100)}# Default: {pieceConfig.AshDamageImmune.Value.ToString().ToLower()} | Options: true, false | Immune to ashlands damage");
                    if (pieceConfig.AshDamageResist.HasValue)
                        sb.AppendLine($"{PadToColumn($"  ash_damage_resist: {pieceConfig.AshDamageResist.Value.ToString().ToLower()}", 100)}# Default: {pieceConfig.AshDamageResist.Value.ToString().ToLower()} | Options: true, false | Resists ashlands damage");
                    if (pieceConfig.Burnable.HasValue)
                        sb.AppendLine($"{PadToColumn($"  burnable: {pieceConfig.Burnable.Value.ToString().ToLower()}", 100)}# Default: {pieceConfig.Burnable.Value.ToString().ToLower()} | Options: true, false | Can catch fire");
                    if (pieceConfig.Supports.HasValue)
                        sb.AppendLine($"{PadToColumn($"  supports: {pieceConfig.Supports.Value.ToString().ToLower()}", 100)}# Default: {pieceConfig.Supports.Value.ToString().ToLower()} | Options: true, false | Provides structural support");
                    if (pieceConfig.MinToolTier.HasValue)
                        sb.AppendLine($"{PadToColumn($"  min_tool_tier: {pieceConfig.MinToolTier.Value}", 100)}# Default: {pieceConfig.MinToolTier.Value} | Minimum tool tier required");
                    
                    // Modifiers are written as a nested map, indented four spaces under
                    // damage_modifiers.
                    if (pieceConfig.DamageModifiers != null && pieceConfig.DamageModifiers.Count > 0)
                    {
                        sb.AppendLine($"{PadToColumn("  damage_modifiers:", 100)}# Damage resistances");
                        foreach (var dmg in pieceConfig.DamageModifiers)
                        {
                            sb.AppendLine($"{PadToColumn($"    {dmg.Key}: {dmg.Value}", 100)}# Damage modifier for {dmg.Key}");
                        }
                    }
                    sb.AppendLine();
                    
                    sb.AppendLine("  # ===== TOOLS =====");
                    // A null Tools is written as "Hammer", so after the file is read back, the
                    // next apply gives the piece the Hammer only.
                    sb.AppendLine($"{PadToColumn($"  tools: {pieceConfig.Tools ?? "Hammer"}", 100)}# Default: {pieceConfig.Tools ?? "Hammer"} | Comma-separated list of tools");
                    sb.AppendLine();
                    
                    sb.AppendLine("  # ===== BUILD CATEGORY =====");
                    // A null Category is written as "Misc" and reads back as Misc on the next
                    // load.
                    sb.AppendLine($"{PadToColumn($"  category: {pieceConfig.Category ?? "Misc"}", 100)}# Default: {pieceConfig.Category ?? "Misc"} | Options: Misc, Crafting, BuildingWorkbench, BuildingStonecutter, Furniture, All, Custom | Build menu category");
                    if (!string.IsNullOrEmpty(pieceConfig.CustomCategory))
                        sb.AppendLine($"{PadToColumn($"  custom_category: {pieceConfig.CustomCategory}", 100)}# Default: {pieceConfig.CustomCategory} | Custom category name");
                    sb.AppendLine();
                    
                    sb.AppendLine("  # ===== CRAFTING STATION =====");
                    // Always written. A null station produces an empty value, which reads back as
                    // unset.
                    sb.AppendLine($"{PadToColumn($"  crafting_station: {pieceConfig.CraftingStation}", 100)}# Default: {pieceConfig.CraftingStation} | Options: None, Workbench, Forge, Cauldron, ArtisanTable, StoneCutter, MageTable, BlackForge, Custom | Required crafting station");
                    if (!string.IsNullOrEmpty(pieceConfig.CustomCraftingStation))
                        sb.AppendLine($"{PadToColumn($"  custom_crafting_station: {pieceConfig.CustomCraftingStation}", 100)}# Default: {pieceConfig.CustomCraftingStation} | Custom crafting station prefab name");
                    sb.AppendLine();
                    
                    sb.AppendLine("  # ===== CRAFTING REQUIREMENTS =====");
                    if (pieceConfig.RequiredItems != null && pieceConfig.RequiredItems.Count > 0)
                    {
                        sb.AppendLine($"{PadToColumn($"  required_items:", 100)}# Materials needed");
                        foreach (var req in pieceConfig.RequiredItems)
                            sb.AppendLine($"{PadToColumn($"    {req.Key}: {req.Value}", 100)}# Default: {req.Value} | Amount required");
                    }
                    else
                    {
                        // The doubled braces write a literal {} for an empty map, which reads back
                        // as set, so the piece has no costs. An unset map is written with no value
                        // and reads back unset, so the piece keeps its costs.
                        string empty = pieceConfig.RequiredItems != null ? "{}" : "";
                        sb.AppendLine($"{PadToColumn($"  required_items: {empty}", 100)}# Default: {empty} | Materials needed");
                    }
                    
                    // The whole extension block, including max_station_distance, is written only
                    // when ExtendsStation is set.
                    if (!string.IsNullOrEmpty(pieceConfig.ExtendsStation))
                    {
                        sb.AppendLine();
                        sb.AppendLine("  # ===== STATION EXTENSION =====");
                        sb.AppendLine($"{PadToColumn($"  extends_station: {pieceConfig.ExtendsStation}", 100)}# Default: {pieceConfig.ExtendsStation} | Options: None, Workbench, Forge, Cauldron, ArtisanTable, StoneCutter, MageTable, BlackForge, Custom | Station this piece extends");
                        if (!string.IsNullOrEmpty(pieceConfig.CustomExtendStation))
                            sb.AppendLine($"{PadToColumn($"  custom_extend_station: {pieceConfig.CustomExtendStation}", 100)}# Default: {pieceConfig.CustomExtendStation} | Custom station prefab name");
                        if (pieceConfig.MaxStationDistance.HasValue)
                            sb.AppendLine($"{PadToColumn($"  max_station_distance: {pieceConfig.MaxStationDistance.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}", 100)}# Default: {pieceConfig.MaxStationDistance.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)} | Max distance from station");
                    }
                    
                    sb.AppendLine();
                }
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Fires on clients when the server's YAML arrives. The empty initial value from Initialize
        /// is ignored, so it cannot wipe the loaded configs, and so is the server's own push.
        /// </summary>
        private static void OnYamlDataChanged()
        {
            // Skips a missing value, the empty initial value and a server receiving its own push.
            // When ZNet.instance is null the change is still applied.
            if (_syncedYamlData == null || string.IsNullOrEmpty(_syncedYamlData.Value) || ZNet.instance?.IsServer() == true) return;

            try
            {
                // Set before parsing and cleared in finally, so nothing run during the apply can
                // write the synced value back.
                _isUpdatingFromSync = true;
                _pieceConfigs = _deserializer.Deserialize<Dictionary<string, PieceConfig>>(_syncedYamlData.Value) 
                                ?? new Dictionary<string, PieceConfig>();
                
                // Regenerate YAML when server config syncs to client
                string formattedContent = GenerateFormattedYaml();
                // The client's Pieces.yml is overwritten with the server's settings in the
                // commented layout.
                File.WriteAllText(ConfigFilePath, formattedContent);
                
                // Applied straight from the received data. A client does not reread its own file
                // here.
                ApplyPieceSettings();
                OnConfigReloaded?.Invoke();
            }
            catch (Exception ex)
            {
                // If deserialization throws, _pieceConfigs is left as it was. A failure after that
                // point leaves the server's configs in memory, possibly only partly applied.
                MagicalMountsPlugin.MagicalMountsLogger.LogError($"Error applying synced piece config: {ex}");
            }
            finally
            {
                _isUpdatingFromSync = false;
            }
        }
    }
}

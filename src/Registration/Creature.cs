/*
 * Registers 34 tameable creature prefabs from one asset bundle through CreatureManager and keeps
 * them in sync with a per-prefab YAML configuration. RegisterAll builds each creature, snapshots
 * its prefab and CreatureManager settings into a YAML.CreatureConfig keyed by prefab name, saves
 * the configs, and writes them straight back onto the prefabs and onto any live characters of that
 * prefab. Later YAML reloads repeat the apply step and refresh flight settings.
 * RefreshConfigsFromPrefabs re-extracts prefab values and fills only the fields an existing config
 * leaves null. Three methods repeat the same hand-written list of all 34 properties.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using HarmonyLib;
using MagicalMounts;
using UnityEngine;

namespace MagicalMounts.Registration;

/// <summary>
/// Shared static state: every property below is null until RegisterAll runs, and only the Register*
/// methods assign them. Each loop in the class skips a null entry, so one creature that was never
/// assigned does not stop the others.
/// </summary>
public static class Creature
{
    #region Prefab Storage
    /// <summary>
    /// Six horse variants, assigned in RegisterHorses. Most of them use a single shared template,
    /// so their differences are listed on their constructor lines.
    /// </summary>
    public static CreatureManager.Creature HorseWhiteWild { get; private set; }
    public static CreatureManager.Creature HorseBlackWild { get; private set; }
    public static CreatureManager.Creature HorseGrayWild { get; private set; }
    public static CreatureManager.Creature HorseBrownWild { get; private set; }
    public static CreatureManager.Creature HorsePalominoWild { get; private set; }
    public static CreatureManager.Creature HorseCosmicWild { get; private set; }

    /// <summary>
    /// Two unicorn variants, assigned in RegisterUnicorns, both in the Demon faction.
    /// </summary>
    public static CreatureManager.Creature UnicornWhiteWild { get; private set; }
    public static CreatureManager.Creature UnicornBlackWild { get; private set; }

    /// <summary>
    /// Two pegasus variants, assigned in RegisterPegasus, both in the Demon faction.
    /// </summary>
    public static CreatureManager.Creature PegasusWhiteWild { get; private set; }
    public static CreatureManager.Creature PegasusBlackWild { get; private set; }

    /// <summary>
    /// Five undead variants, assigned in RegisterUndeadHorses. Fire, Ice and Toxic are
    /// ForestMonsters; Rotten and Cosmic are Undead.
    /// </summary>
    public static CreatureManager.Creature UndeadFireWild { get; private set; }
    public static CreatureManager.Creature UndeadIceWild { get; private set; }
    public static CreatureManager.Creature UndeadToxicWild { get; private set; }
    public static CreatureManager.Creature UndeadRottenWild { get; private set; }
    public static CreatureManager.Creature UndeadCosmicWild { get; private set; }
    
    /// <summary>
    /// Eight deer variants, assigned in RegisterDeer. Only the Red and Cosmic deer have CanSpawn
    /// set to true.
    /// </summary>
    public static CreatureManager.Creature DeerWhiteWild { get; private set; }
    public static CreatureManager.Creature DeerBlackWild { get; private set; }
    public static CreatureManager.Creature DeerRedWild { get; private set; }
    public static CreatureManager.Creature DeerBrownWild { get; private set; }
    public static CreatureManager.Creature DeerWhiteMagicWild { get; private set; }
    public static CreatureManager.Creature DeerBlackMagicWild { get; private set; }
    public static CreatureManager.Creature DeerRedMagicWild { get; private set; }
    public static CreatureManager.Creature DeerCosmicWild { get; private set; }


    /// <summary>
    /// Six wolf variants, assigned in RegisterWolves. Timber and Cosmic are MountainMonsters set to
    /// spawn in the Mountain biome.
    /// </summary>
    public static CreatureManager.Creature WolfWhiteWild { get; private set; }
    public static CreatureManager.Creature WolfBlackWild { get; private set; }
    public static CreatureManager.Creature WolfGrayWild { get; private set; }
    public static CreatureManager.Creature WolfTimberWild { get; private set; }
    public static CreatureManager.Creature WolfStarWild { get; private set; }
    public static CreatureManager.Creature WolfCosmicWild { get; private set; }


    /// <summary>
    /// Five dragon variants, assigned in RegisterDragons. All are Demon faction, and none has
    /// CanSpawn set.
    /// </summary>
    public static CreatureManager.Creature DragonRedWild { get; private set; }
    public static CreatureManager.Creature DragonBlackWild { get; private set; }
    public static CreatureManager.Creature DragonGreenWild { get; private set; }
    public static CreatureManager.Creature DragonBrownWild { get; private set; }
    public static CreatureManager.Creature DragonCosmicWild { get; private set; }
    #endregion
    
    /// <summary>
    /// Entry point. bundleName goes unchanged to all 34 CreatureManager constructors. Each call
    /// adds another pair of reload handlers, because C# events keep every subscription. A second
    /// call would therefore run both handlers twice on each reload, so it is meant to be called
    /// once.
    /// </summary>
    public static void RegisterAll(string bundleName)
    {
#region Registration
        RegisterHorses(bundleName);
        RegisterUnicorns(bundleName);
        RegisterPegasus(bundleName);
        RegisterUndeadHorses(bundleName);
        RegisterDeer(bundleName);
        RegisterWolves(bundleName);
        RegisterDragons(bundleName);
#endregion
        
        // Extract, register, save and then apply, all in one pass. The creatures get their YAML
        // values at startup without waiting for a reload event.
        RegisterAllCreaturesWithYaml();
        
        // Subscribe to config changes
        YAML.Creature.OnConfigReloaded += ApplyYamlConfigsToCreatures;
        // Handlers run in subscription order on each reload: the prefab and live-instance update
        // runs first, then the flight controller refresh.
        YAML.Creature.OnConfigReloaded += UpdateFlightControllers;
    }
    
    /// <summary>
    /// Parameterless wrapper, so the flight update matches the reload event's delegate shape
    /// alongside ApplyYamlConfigsToCreatures.
    /// </summary>
    private static void UpdateFlightControllers()
    {
        Patches.MountController.Controls.Flight.UpdateAllFlightConfigs();
    }
    
    /// <summary>
    /// All six horses share the same template: ForestMonsters, tameable with mm_cosmic_treat,
    /// Meadows, and altitude 5–1000. They differ only in prefab name and spawn switch. Palomino
    /// (chance 30) and Cosmic (chance 0.5) are the only ones with CanSpawn true.
    /// </summary>
    private static void RegisterHorses(string bundleName)
    {
        #region HorseWhiteWild
        // Template used by most creatures in this file. ConfigurationEnabled false keeps
        // CreatureManager's own config off, because YAML drives the settings. The spawn fields
        // (Meadows, clear skies, maximum 1, check interval 600, group 0–1) are still set when
        // CanSpawn is false. ExtractCreatureConfig copies them into the YAML file either way.
        // SpawnChance 100 here appears in YAML as 100.
        HorseWhiteWild = new(bundleName, "mm_horse_white_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        // Gives every creature a Tar drop entry with amount 1–2. ExtractCreatureConfig reads it
        // back as RangeConfig Min 1, Max 2. ApplyYamlToCreatures casts those to ints 1 and 2 when
        // it rebuilds CharacterDrop.
        HorseWhiteWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        // The chance is an explicit 0, so the YAML entry carries DropChance 0.
        // ApplyYamlToCreatures then uses that 0 rather than its 1f fallback for a missing chance.
        HorseWhiteWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region HorseBlackWild
        // Same template as the white horse; only the prefab name differs.
        HorseBlackWild = new(bundleName, "mm_horse_black_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        HorseBlackWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        HorseBlackWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region HorseGrayWild
        // Same template as the white horse; only the prefab name differs.
        HorseGrayWild = new(bundleName, "mm_horse_gray_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        HorseGrayWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        HorseGrayWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region HorseBrownWild
        // Same template as the white horse; only the prefab name differs.
        HorseBrownWild = new(bundleName, "mm_horse_brown_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        HorseBrownWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        HorseBrownWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region HorsePalominoWild
        // One of the two horses with CanSpawn true. SpawnChance 30f is the only setting that sets
        // it apart from the Cosmic horse.
        HorsePalominoWild = new(bundleName, "mm_horse_palomino_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = true,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 30f,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        HorsePalominoWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        HorsePalominoWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region HorseCosmicWild
        // CanSpawn true with SpawnChance 0.5f. That is 60 times lower than the Palomino's 30.
        HorseCosmicWild = new(bundleName, "mm_horse_cosmic_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = true,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 0.5f,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        HorseCosmicWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        HorseCosmicWild.Drops["Tar"].DropChance = 0f;
        #endregion
    }

    /// <summary>
    /// Both unicorns use the horse template but with Faction Demon, and neither has CanSpawn set.
    /// </summary>
    private static void RegisterUnicorns(string bundleName)
    {
#region UnicornWhiteWild
        UnicornWhiteWild = new(bundleName, "mm_unicorn_white_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.Demon,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        UnicornWhiteWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        UnicornWhiteWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region UnicornBlackWild
        // Same settings as the white unicorn except the prefab name.
        UnicornBlackWild = new(bundleName, "mm_unicorn_black_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.Demon,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        UnicornBlackWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        UnicornBlackWild.Drops["Tar"].DropChance = 0f;
        #endregion
    }

    /// <summary>
    /// Both pegasi match the unicorn settings: Demon faction, CanSpawn false.
    /// </summary>
    private static void RegisterPegasus(string bundleName)
    {
#region PegasusWhiteWild
        PegasusWhiteWild = new(bundleName, "mm_pegasus_white_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.Demon,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        PegasusWhiteWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        PegasusWhiteWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region PegasusBlackWild
        // Same settings as the white pegasus except the prefab name.
        PegasusBlackWild = new(bundleName, "mm_pegasus_black_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.Demon,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        PegasusBlackWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        PegasusBlackWild.Drops["Tar"].DropChance = 0f;
        #endregion
    }

    /// <summary>
    /// Fire, Ice and Toxic copy the horse template with CanSpawn false. Rotten and Cosmic switch to
    /// the Undead faction and turn spawning on. Rotten spawns in the Swamp at chance 100; Cosmic
    /// spawns in the Meadows at chance 0.2.
    /// </summary>
    private static void RegisterUndeadHorses(string bundleName)
    {
#region UndeadFireWild
        UndeadFireWild = new(bundleName, "mm_undead_fire_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        UndeadFireWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        UndeadFireWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region UndeadIceWild
        // Same settings as the fire variant except the prefab name.
        UndeadIceWild = new(bundleName, "mm_undead_ice_wild", "assets")
        {
            ConfigurationEnabled = false,
            CanSpawn = false,
            SpawnsTamed = false,
            CanBeTamed = true,
            Faction = Character.Faction.ForestMonsters,
            FoodItems = "mm_cosmic_treat",
            FedDuration = 600,
            TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
            RequiredGlobalKey = CreatureManager.GlobalKey.None,
            RequiredWeather = CreatureManager.Weather.ClearSkies,
            SpawnChance = 100,
            Maximum = 1,
            CheckSpawnInterval = 600,
            GroupSize = new(0, 1),
            CanHaveStars = true,
            AttackImmediately = false
        };
        UndeadIceWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        UndeadIceWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region UndeadToxicWild
        // Same settings as the fire variant except the prefab name.
        UndeadToxicWild = new(bundleName, "mm_undead_toxic_wild", "assets")
        {
            ConfigurationEnabled = false,
            CanSpawn = false,
            SpawnsTamed = false,
            CanBeTamed = true,
            Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        UndeadToxicWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        UndeadToxicWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region UndeadRottenWild
        // The only creature here whose Biome is Swamp. It is Undead faction with CanSpawn true at
        // chance 100, so its YAML defaults come out as Biome "Swamp" and Faction "Undead".
        UndeadRottenWild = new(bundleName, "mm_undead_rotten_wild", "assets")
        {
            ConfigurationEnabled = false,
            CanSpawn = true,
            SpawnsTamed = false,
            CanBeTamed = true,
            Faction = Character.Faction.Undead,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Swamp,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        UndeadRottenWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        UndeadRottenWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region UndeadCosmicWild
        // Undead faction and CanSpawn true, but the biome stays Meadows, with SpawnChance 0.2f.
        UndeadCosmicWild = new(bundleName, "mm_undead_cosmic_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = true,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.Undead,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 0.2f,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        UndeadCosmicWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        UndeadCosmicWild.Drops["Tar"].DropChance = 0f;
        #endregion
    }

    /// <summary>
    /// Eight deer on the horse template. Red and Cosmic have CanSpawn true and Biome BlackForest,
    /// at chances 100 and 0.2. The other six, including the three Magic variants, do not have
    /// spawning turned on.
    /// </summary>
    private static void RegisterDeer(string bundleName)
    {
        #region DeerWhiteWild
        DeerWhiteWild = new(bundleName, "mm_deer_white_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        DeerWhiteWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DeerWhiteWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region DeerBlackWild
        DeerBlackWild = new(bundleName, "mm_deer_black_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        DeerBlackWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DeerBlackWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region DeerRedWild
        // CanSpawn true in BlackForest at chance 100. The other settings match the template.
        DeerRedWild = new(bundleName, "mm_deer_red_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = true,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.BlackForest,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        DeerRedWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DeerRedWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region DeerBrownWild
        DeerBrownWild = new(bundleName, "mm_deer_brown_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        DeerBrownWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DeerBrownWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region DeerWhiteMagicWild
        // The three Magic deer match the white deer except for prefab name.
        DeerWhiteMagicWild = new(bundleName, "mm_deer_white_magic_wild", "assets")
        {
            ConfigurationEnabled = false,
            CanSpawn = false,
            SpawnsTamed = false,
            CanBeTamed = true,
            Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
            FedDuration = 600,
            TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
            RequiredGlobalKey = CreatureManager.GlobalKey.None,
            RequiredWeather = CreatureManager.Weather.ClearSkies,
            SpawnChance = 100,
            Maximum = 1,
            CheckSpawnInterval = 600,
            GroupSize = new(0, 1),
            CanHaveStars = true,
            AttackImmediately = false
        };
        DeerWhiteMagicWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DeerWhiteMagicWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region DeerBlackMagicWild
        DeerBlackMagicWild = new(bundleName, "mm_deer_black_magic_wild", "assets")
        {
            ConfigurationEnabled = false,
            CanSpawn = false,
            SpawnsTamed = false,
            CanBeTamed = true,
            Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
            FedDuration = 600,
            TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
            RequiredGlobalKey = CreatureManager.GlobalKey.None,
            RequiredWeather = CreatureManager.Weather.ClearSkies,
            SpawnChance = 100,
            Maximum = 1,
            CheckSpawnInterval = 600,
            GroupSize = new(0, 1),
            CanHaveStars = true,
            AttackImmediately = false
        };
        DeerBlackMagicWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DeerBlackMagicWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region DeerRedMagicWild
        DeerRedMagicWild = new(bundleName, "mm_deer_red_magic_wild", "assets")
        {
            ConfigurationEnabled = false,
            CanSpawn = false,
            SpawnsTamed = false,
            CanBeTamed = true,
            Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
            FedDuration = 600,
            TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
            RequiredGlobalKey = CreatureManager.GlobalKey.None,
            RequiredWeather = CreatureManager.Weather.ClearSkies,
            SpawnChance = 100,
            Maximum = 1,
            CheckSpawnInterval = 600,
            GroupSize = new(0, 1),
            CanHaveStars = true,
            AttackImmediately = false
        };
        DeerRedMagicWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DeerRedMagicWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region DeerCosmicWild
        // CanSpawn true in BlackForest at chance 0.2f, the same low chance as the undead and wolf
        // Cosmic variants.
        DeerCosmicWild = new(bundleName, "mm_deer_cosmic_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = true,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.BlackForest,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 0.2f,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        DeerCosmicWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DeerCosmicWild.Drops["Tar"].DropChance = 0f;
        #endregion
    }


    /// <summary>
    /// Six wolves. Timber and Cosmic are MountainMonsters in the Mountain biome with CanSpawn true,
    /// at chances 100 and 0.2. The other four keep the ForestMonsters and Meadows template with
    /// CanSpawn false.
    /// </summary>
    private static void RegisterWolves(string bundleName)
    {
        #region WolfWhiteWild
        WolfWhiteWild = new(bundleName, "mm_wolf_white_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        WolfWhiteWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        WolfWhiteWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region WolfBlackWild
        // The only creature whose RequiredWeather is AshlandsAshrain instead of ClearSkies.
        // CanSpawn is false, and the weather value still goes into its YAML as "AshlandsAshrain".
        WolfBlackWild = new(bundleName, "mm_wolf_black_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.AshlandsAshrain,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        WolfBlackWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        WolfBlackWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region WolfGrayWild
        WolfGrayWild = new(bundleName, "mm_wolf_gray_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        WolfGrayWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        WolfGrayWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region WolfTimberWild
        // CanSpawn true, with Faction MountainMonsters and Biome Mountain, at chance 100.
        WolfTimberWild = new(bundleName, "mm_wolf_timber_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = true,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.MountainMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Mountain,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        WolfTimberWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        WolfTimberWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region WolfStarWild
        WolfStarWild = new(bundleName, "mm_wolf_star_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.ForestMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        WolfStarWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        WolfStarWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region WolfCosmicWild
        // Same Mountain and MountainMonsters setup as Timber, but SpawnChance 0.2f.
        WolfCosmicWild = new(bundleName, "mm_wolf_cosmic_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = true,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.MountainMonsters,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Mountain,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 0.2f,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        WolfCosmicWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        WolfCosmicWild.Drops["Tar"].DropChance = 0f;
        #endregion
    }

    /// <summary>
    /// All five dragons use Faction Demon on the Meadows template with CanSpawn false.
    /// </summary>
    private static void RegisterDragons(string bundleName)
    {
        #region DragonRedWild
        DragonRedWild = new(bundleName, "mm_dragon_red_wild", "assets")
        {
            ConfigurationEnabled = false,
            CanSpawn = false,
            SpawnsTamed = false,
            CanBeTamed = true,
            Faction = Character.Faction.Demon,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        DragonRedWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DragonRedWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region DragonBlackWild
        DragonBlackWild = new(bundleName, "mm_dragon_black_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.Demon,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        DragonBlackWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DragonBlackWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region DragonGreenWild
        DragonGreenWild = new(bundleName, "mm_dragon_green_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.Demon,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        DragonGreenWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DragonGreenWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region DragonBrownWild
        DragonBrownWild = new(bundleName, "mm_dragon_brown_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.Demon,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        DragonBrownWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DragonBrownWild.Drops["Tar"].DropChance = 0f;
        #endregion
        #region DragonCosmicWild
        // Unlike the horse, undead, deer and wolf Cosmic variants, this one keeps CanSpawn false
        // and SpawnChance 100.
        DragonCosmicWild = new(bundleName, "mm_dragon_cosmic_wild", "assets")
		{
			ConfigurationEnabled = false,
			CanSpawn = false,
			SpawnsTamed = false,
			CanBeTamed = true,
			Faction = Character.Faction.Demon,
			FoodItems = "mm_cosmic_treat",
			FedDuration = 600,
			TamingTime = 1800,
			Biome = Heightmap.Biome.Meadows,
			SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
			ForestSpawn = CreatureManager.Forest.Both,
			SpawnAltitude = 10,
			RequiredAltitude = new(5f, 1000f),
			RequiredOceanDepth = new(0f, 0f),
			SpecificSpawnTime = CreatureManager.SpawnTime.Always,
			RequiredGlobalKey = CreatureManager.GlobalKey.None,
			RequiredWeather = CreatureManager.Weather.ClearSkies,
			SpawnChance = 100,
			Maximum = 1,
			CheckSpawnInterval = 600,
			GroupSize = new(0, 1),
			CanHaveStars = true,
			AttackImmediately = false
		};
        DragonCosmicWild.Drops["Tar"].Amount = new CreatureManager.Range(1f, 2f);
        DragonCosmicWild.Drops["Tar"].DropChance = 0f;
        #endregion
    }
    
    /// <summary>
    /// Startup half of the YAML sync: register defaults, write them to disk, then apply whatever
    /// the YAML store returns for each prefab.
    /// </summary>
    private static void RegisterAllCreaturesWithYaml()
    {
        RegisterCreaturesWithYaml(HorseWhiteWild, HorseBlackWild, HorseGrayWild, HorseBrownWild,
            HorsePalominoWild, HorseCosmicWild, UnicornWhiteWild, UnicornBlackWild,
            PegasusWhiteWild, PegasusBlackWild, UndeadFireWild, UndeadIceWild, UndeadToxicWild,
            UndeadRottenWild, UndeadCosmicWild, DeerWhiteWild, DeerBlackWild, DeerRedWild,
            DeerBrownWild, DeerWhiteMagicWild, DeerBlackMagicWild, DeerRedMagicWild, DeerCosmicWild,
            WolfWhiteWild, WolfBlackWild, WolfGrayWild, WolfTimberWild, WolfStarWild, WolfCosmicWild,
            DragonRedWild, DragonBlackWild, DragonGreenWild, DragonBrownWild, DragonCosmicWild);

        // Save YAML configs to disk immediately
        YAML.Creature.FinalizeAndSave();

        // Apply YAML configs to creature prefabs
        ApplyYamlConfigsToCreatures();
    }

    /// <summary>
    /// Turns each creature's current prefab and CreatureManager state into a YAML.CreatureConfig,
    /// and hands it to the YAML store under the prefab's name.
    /// </summary>
    private static void RegisterCreaturesWithYaml(params CreatureManager.Creature[] creatures)
    {
        foreach (var creature in creatures)
        {
            // A null entry is a property that was never assigned; it is skipped so the rest still
            // register.
            if (creature == null) continue;

            // Disable the built-in configuration - YAML controls the creature settings
            creature.ConfigurationEnabled = false;

            // Extract creature configuration and register with YAML system
            var cfg = ExtractCreatureConfig(creature);
            // The prefab name is the shared key. ApplyYamlToCreatures and RefreshCreatureConfigs
            // look the config up by it, and UpdateLiveCreatureInstances matches live characters by
            // the same string.
            YAML.Creature.RegisterCreature(creature.Prefab.name, cfg);
        }
    }

    /// <summary>
    /// Reload handler. It runs the same apply pass as startup over the same 34 creatures.
    /// </summary>
    private static void ApplyYamlConfigsToCreatures()
    {
        ApplyYamlToCreatures(HorseWhiteWild, HorseBlackWild, HorseGrayWild, HorseBrownWild,
            HorsePalominoWild, HorseCosmicWild, UnicornWhiteWild, UnicornBlackWild,
            PegasusWhiteWild, PegasusBlackWild, UndeadFireWild, UndeadIceWild, UndeadToxicWild,
            UndeadRottenWild, UndeadCosmicWild, DeerWhiteWild, DeerBlackWild, DeerRedWild,
            DeerBrownWild, DeerWhiteMagicWild, DeerBlackMagicWild, DeerRedMagicWild, DeerCosmicWild,
            WolfWhiteWild, WolfBlackWild, WolfGrayWild, WolfTimberWild, WolfStarWild, WolfCosmicWild,
            DragonRedWild, DragonBlackWild, DragonGreenWild, DragonBrownWild, DragonCosmicWild);
    }

    /// <summary>
    /// Writes YAML values onto the prefab components and the CreatureManager wrapper, then onto
    /// live characters of that prefab. Each field is applied only when the config has a value: a
    /// nullable without a value, a null reference, or an empty string leaves the prefab's current
    /// setting in place. Because the prefab itself is changed, characters spawned afterwards get
    /// the new values too.
    /// </summary>
    private static void ApplyYamlToCreatures(params CreatureManager.Creature[] creatures)
    {
        foreach (var creature in creatures)
        {
            if (creature == null) continue;

            // No config for this prefab name means nothing is applied, and the live-instance
            // update at the end of the loop is skipped as well.
            var cfg = YAML.Creature.GetConfig(creature.Prefab.name);
            if (cfg == null) continue;

            // Get all possible components
            var humanoid = creature.Prefab.GetComponent<Humanoid>();
            // Each lookup may return null, and every block below checks its own component first. A
            // creature without a Character component gets none of the damage, movement, jump,
            // swim, flight, tolerance or faction settings.
            var character = creature.Prefab.GetComponent<Character>();
            // Passing true includes inactive child objects in the search, so a Sadle on a disabled
            // child is still found.
            var sadle = creature.Prefab.GetComponentInChildren<Sadle>(true);
            var tameable = creature.Prefab.GetComponent<Tameable>();
            var baseAI = creature.Prefab.GetComponent<BaseAI>();
            var monsterAI = creature.Prefab.GetComponent<MonsterAI>();

            // Apply basic stats
            if (cfg.Health.HasValue && humanoid != null) humanoid.m_health = cfg.Health.Value;
            // Stamina lives on the Sadle, not the Character. A prefab without one ignores the
            // three stamina fields.
            if (sadle != null)
            {
                if (cfg.Stamina.HasValue) sadle.m_maxStamina = cfg.Stamina.Value;
                if (cfg.StaminaRegen.HasValue) sadle.m_staminaRegen = cfg.StaminaRegen.Value;
                if (cfg.StaminaRegenHungry.HasValue) sadle.m_staminaRegenHungry = cfg.StaminaRegenHungry.Value;
            }

            // Apply damage modifiers
            if (cfg.DamageModifiers != null && character != null)
            {
                // Each entry maps a damage type name to a modifier enum name.
                foreach (var modifier in cfg.DamageModifiers)
                {
                    // Enum.TryParse is case-sensitive here, so "resistant" fails while "Resistant"
                    // parses. A value that fails to parse is skipped with no message, and a
                    // numeric string parses to that number even if no named member matches it.
                    if (Enum.TryParse<HitData.DamageModifier>(modifier.Value, out var damageModifier))
                    {
                        // Keys must match one of these ten names exactly. For example, {"Fire":
                        // "Resistant"} sets m_fire, while "fire" or "Water" is ignored.
                        switch (modifier.Key)
                        {
                            case "Blunt": character.m_damageModifiers.m_blunt = damageModifier; break;
                            case "Slash": character.m_damageModifiers.m_slash = damageModifier; break;
                            case "Pierce": character.m_damageModifiers.m_pierce = damageModifier; break;
                            case "Chop": character.m_damageModifiers.m_chop = damageModifier; break;
                            case "Pickaxe": character.m_damageModifiers.m_pickaxe = damageModifier; break;
                            case "Fire": character.m_damageModifiers.m_fire = damageModifier; break;
                            case "Frost": character.m_damageModifiers.m_frost = damageModifier; break;
                            case "Lightning": character.m_damageModifiers.m_lightning = damageModifier; break;
                            case "Poison": character.m_damageModifiers.m_poison = damageModifier; break;
                            case "Spirit": character.m_damageModifiers.m_spirit = damageModifier; break;
                        }
                    }
                }
            }

            // Apply movement speeds
            if (character != null)
            {
                // Movement fields are copied one to one; only fields with a value overwrite the
                // prefab.
                if (cfg.CrouchSpeed.HasValue) character.m_crouchSpeed = cfg.CrouchSpeed.Value;
                if (cfg.WalkSpeed.HasValue) character.m_walkSpeed = cfg.WalkSpeed.Value;
                if (cfg.Speed.HasValue) character.m_speed = cfg.Speed.Value;
                if (cfg.RunSpeed.HasValue) character.m_runSpeed = cfg.RunSpeed.Value;
                if (cfg.TurnSpeed.HasValue) character.m_turnSpeed = cfg.TurnSpeed.Value;
                if (cfg.RunTurnSpeed.HasValue) character.m_runTurnSpeed = cfg.RunTurnSpeed.Value;
                if (cfg.Acceleration.HasValue) character.m_acceleration = cfg.Acceleration.Value;
            }

            // Apply jump settings
            if (character != null)
            {
                if (cfg.JumpForce.HasValue) character.m_jumpForce = cfg.JumpForce.Value;
                if (cfg.JumpForceForward.HasValue) character.m_jumpForceForward = cfg.JumpForceForward.Value;
                if (cfg.JumpForceTiredFactor.HasValue) character.m_jumpForceTiredFactor = cfg.JumpForceTiredFactor.Value;
                if (cfg.JumpStaminaUsage.HasValue) character.m_jumpStaminaUsage = cfg.JumpStaminaUsage.Value;
                if (cfg.AirControl.HasValue) character.m_airControl = cfg.AirControl.Value;
            }

            // Apply swimming settings
            if (character != null)
            {
                // CanSwim and SwimDepth are written to the prefab only.
                // UpdateLiveCreatureInstances does not copy them, so existing characters keep
                // their old values until they respawn.
                if (cfg.CanSwim.HasValue) character.m_canSwim = cfg.CanSwim.Value;
                if (cfg.SwimDepth.HasValue) character.m_swimDepth = cfg.SwimDepth.Value;
                if (cfg.SwimSpeed.HasValue) character.m_swimSpeed = cfg.SwimSpeed.Value;
                if (cfg.SwimTurnSpeed.HasValue) character.m_swimTurnSpeed = cfg.SwimTurnSpeed.Value;
                if (cfg.SwimAcceleration.HasValue) character.m_swimAcceleration = cfg.SwimAcceleration.Value;
            }

            // Apply flying speeds
            if (character != null)
            {
                if (cfg.FlySlowSpeed.HasValue) character.m_flySlowSpeed = cfg.FlySlowSpeed.Value;
                if (cfg.FlyFastSpeed.HasValue) character.m_flyFastSpeed = cfg.FlyFastSpeed.Value;
                if (cfg.FlyTurnSpeed.HasValue) character.m_flyTurnSpeed = cfg.FlyTurnSpeed.Value;
            }

            // Apply AI sensing capabilities
            if (baseAI != null)
            {
                // View, hearing and mist settings live on BaseAI.
                if (cfg.ViewRange.HasValue) baseAI.m_viewRange = cfg.ViewRange.Value;
                if (cfg.ViewAngle.HasValue) baseAI.m_viewAngle = cfg.ViewAngle.Value;
                if (cfg.HearRange.HasValue) baseAI.m_hearRange = cfg.HearRange.Value;
                // YAML stores MistVision as a float, and anything above zero turns it on. For
                // example, 0.5 gives true and 0 or -1 gives false, the reverse of the 1f/0f
                // encoding in ExtractCreatureConfig.
                if (cfg.MistVision.HasValue) baseAI.m_mistVision = cfg.MistVision.Value > 0f;
            }

            // Apply MonsterAI specific settings
            if (monsterAI != null)
            {
                // These fields exist only on MonsterAI, looked up separately from BaseAI, so a
                // prefab whose AI component is not a MonsterAI skips them.
                if (cfg.AlertRange.HasValue) monsterAI.m_alertRange = cfg.AlertRange.Value;
                if (cfg.MaxChaseDistance.HasValue) monsterAI.m_maxChaseDistance = cfg.MaxChaseDistance.Value;
                if (cfg.AttackPlayerObjects.HasValue) monsterAI.m_attackPlayerObjects = cfg.AttackPlayerObjects.Value;
                if (cfg.EnableHuntPlayer.HasValue) monsterAI.m_enableHuntPlayer = cfg.EnableHuntPlayer.Value;
                if (cfg.CirculateWhileCharging.HasValue) monsterAI.m_circulateWhileCharging = cfg.CirculateWhileCharging.Value;
            }

            // Apply BaseAI aggression settings
            if (baseAI != null)
            {
                // Aggravatable is kept apart from the other BaseAI fields, but it uses the same
                // null guard.
                if (cfg.Aggravatable.HasValue) baseAI.m_aggravatable = cfg.Aggravatable.Value;
            }

            // Apply Character environmental resistances
            if (character != null)
            {
                // Environmental tolerances are Character fields; they do not reach live instances.
                if (cfg.TolerateFire.HasValue) character.m_tolerateFire = cfg.TolerateFire.Value;
                if (cfg.TolerateWater.HasValue) character.m_tolerateWater = cfg.TolerateWater.Value;
                if (cfg.TolerateSmoke.HasValue) character.m_tolerateSmoke = cfg.TolerateSmoke.Value;
                if (cfg.TolerateTar.HasValue) character.m_tolerateTar = cfg.TolerateTar.Value;
            }

            // Apply BaseAI environmental avoidance
            if (baseAI != null)
            {
                // Avoidance settings are BaseAI fields; they do not reach live instances.
                if (cfg.AvoidFire.HasValue) baseAI.m_avoidFire = cfg.AvoidFire.Value;
                if (cfg.AfraidOfFire.HasValue) baseAI.m_afraidOfFire = cfg.AfraidOfFire.Value;
                if (cfg.AvoidWater.HasValue) baseAI.m_avoidWater = cfg.AvoidWater.Value;
            }

            // Apply faction
            if (!string.IsNullOrEmpty(cfg.Faction) && character != null)
            {
                // Same parse rules as the damage modifiers. A name that does not match a
                // Character.Faction member leaves the current faction unchanged.
                if (Enum.TryParse<Character.Faction>(cfg.Faction, out var faction))
                    character.m_faction = faction;
            }

            // Update food items
            if (!string.IsNullOrEmpty(cfg.FoodItems))
                creature.FoodItems = cfg.FoodItems;

            // Apply tameable settings
            if (tameable != null)
            {
                // Taming numbers go on the Tameable component, not the CreatureManager wrapper, so
                // a prefab without Tameable ignores them.
                if (cfg.FedDuration.HasValue) tameable.m_fedDuration = cfg.FedDuration.Value;
                if (cfg.TamingTime.HasValue) tameable.m_tamingTime = cfg.TamingTime.Value;
            }

            // Apply spawn settings
            if (cfg.CanSpawn.HasValue) creature.CanSpawn = cfg.CanSpawn.Value;
            // SpawnsTamed is written to Tameable.m_startsTamed, not to the wrapper's SpawnsTamed
            // property, and is dropped when the prefab has no Tameable.
            if (tameable != null && cfg.SpawnsTamed.HasValue) tameable.m_startsTamed = cfg.SpawnsTamed.Value;

            // Apply biome and spawn location
            if (!string.IsNullOrEmpty(cfg.Biome))
            {
                // For the enum strings below, Enum.TryParse also accepts comma-separated names
                // joined by OR. For example, "Meadows, BlackForest" yields both biome bits. An
                // unknown name leaves the earlier value.
                if (Enum.TryParse<Heightmap.Biome>(cfg.Biome, out var biome))
                    creature.Biome = biome;
            }
            if (!string.IsNullOrEmpty(cfg.SpecificSpawnArea))
            {
                // Same rules as the biome: a non-empty string that fails to parse is ignored.
                if (Enum.TryParse<CreatureManager.SpawnArea>(cfg.SpecificSpawnArea, out var area))
                    creature.SpecificSpawnArea = area;
            }
            if (!string.IsNullOrEmpty(cfg.ForestSpawn))
            {
                if (Enum.TryParse<CreatureManager.Forest>(cfg.ForestSpawn, out var forest))
                    creature.ForestSpawn = forest;
            }

            // Apply spawn conditions
            if (cfg.SpawnAltitude.HasValue) creature.SpawnAltitude = cfg.SpawnAltitude.Value;
            // Min and Max go through as given, with no ordering check. A YAML range of Min 1000
            // and Max 5 reaches the creature unchanged.
            if (cfg.RequiredAltitude != null)
                creature.RequiredAltitude = new(cfg.RequiredAltitude.Min, cfg.RequiredAltitude.Max);
            // Same construction as the altitude range, from the config's ocean depth Min and Max.
            if (cfg.RequiredOceanDepth != null)
                creature.RequiredOceanDepth = new(cfg.RequiredOceanDepth.Min, cfg.RequiredOceanDepth.Max);
            if (!string.IsNullOrEmpty(cfg.SpecificSpawnTime))
            {
                // Spawn time, weather and global key each follow the same parse-or-keep rule.
                if (Enum.TryParse<CreatureManager.SpawnTime>(cfg.SpecificSpawnTime, out var spawnTime))
                    creature.SpecificSpawnTime = spawnTime;
            }
            if (!string.IsNullOrEmpty(cfg.RequiredWeather))
            {
                if (Enum.TryParse<CreatureManager.Weather>(cfg.RequiredWeather, out var weather))
                    creature.RequiredWeather = weather;
            }
            if (!string.IsNullOrEmpty(cfg.RequiredGlobalKey))
            {
                if (Enum.TryParse<CreatureManager.GlobalKey>(cfg.RequiredGlobalKey, out var globalKey))
                    creature.RequiredGlobalKey = globalKey;
            }

            // Apply spawn chance and limits
            if (cfg.SpawnChance.HasValue) creature.SpawnChance = cfg.SpawnChance.Value;
            // Maximum and the check interval are copied directly when present.
            if (cfg.Maximum.HasValue) creature.Maximum = cfg.Maximum.Value;
            if (cfg.CheckSpawnInterval.HasValue) creature.CheckSpawnInterval = cfg.CheckSpawnInterval.Value;
            // The group size range is rebuilt from Min and Max, with no ordering check.
            if (cfg.GroupSize != null)
                creature.GroupSize = new(cfg.GroupSize.Min, cfg.GroupSize.Max);

            // Apply misc settings
            if (cfg.CanHaveStars.HasValue) creature.CanHaveStars = cfg.CanHaveStars.Value;
            // AttackImmediately and CanHaveStars are applied only when set in YAML.
            if (cfg.AttackImmediately.HasValue) creature.AttackImmediately = cfg.AttackImmediately.Value;

            // Apply drops
            if (cfg.Drops != null && cfg.Drops.Count > 0)
            {
                // Drops are replaced only when the config lists at least one. A null or empty
                // Drops map leaves the prefab's CharacterDrop untouched.
                var characterDrop = creature.Prefab.GetComponent<CharacterDrop>();
                if (characterDrop != null)
                {
                    // Clear existing drops and add config ones
                    characterDrop.m_drops.Clear();
                    // Each key is an item prefab name looked up in ObjectDB.
                    foreach (var dropConfig in cfg.Drops)
                    {
                        // The list was cleared above, so names that resolve to nothing are
                        // dropped. If ObjectDB.instance is null, every lookup is null and the
                        // prefab ends up with no drops at all.
                        var itemPrefab = ObjectDB.instance?.GetItemPrefab(dropConfig.Key);
                        if (itemPrefab != null)
                        {
                            // Amounts are cast to int, which drops the fraction: Min 1.9 becomes
                            // 1. A missing Amount gives 1–1, and a missing chance gives 1f. The
                            // seeded Tar entry (1–2, chance 0) becomes min 1, max 2, chance 0.
                            var drop = new CharacterDrop.Drop
                            {
                                m_prefab = itemPrefab,
                                m_amountMin = dropConfig.Value.Amount != null ? (int)dropConfig.Value.Amount.Min : 1,
                                m_amountMax = dropConfig.Value.Amount != null ? (int)dropConfig.Value.Amount.Max : 1,
                                m_chance = dropConfig.Value.DropChance ?? 1f,
                                m_onePerPlayer = false,
                                m_levelMultiplier = true
                            };
                            // Drops are added in the config's enumeration order.
                            characterDrop.m_drops.Add(drop);
                        }
                    }
                }
            }

            // If creature instances exist, update them immediately
            UpdateLiveCreatureInstances(creature.Prefab.name, cfg);
        }
    }

    /// <summary>
    /// Pushes a subset of the config onto characters already in the scene with this prefab name. It
    /// covers health, movement, jump, swim speeds, flight, stamina, taming and faction. Damage
    /// modifiers, CanSwim, SwimDepth, AI and tolerance fields, and spawn and drop settings are not
    /// copied to live instances.
    /// </summary>
    private static void UpdateLiveCreatureInstances(string prefabName, YAML.CreatureConfig config)
    {
        // Find all live instances of this creature type
        var allCreatures = UnityEngine.Object.FindObjectsByType<Character>(FindObjectsSortMode.None);
        // FindObjectsByType runs once per creature on each apply pass, so a full pass scans all
        // active characters 34 times. The None sort mode skips ordering the results.
        foreach (var creature in allCreatures)
        {
            var znv = creature.GetComponent<ZNetView>();
            // Characters without a ZNetView, or whose network prefab name differs, are not
            // touched.
            if (znv == null || znv.GetPrefabName() != prefabName) continue;

            // The as-cast gives null for characters that are not Humanoid, and health is then
            // skipped.
            var humanoid = creature as Humanoid;
            var sadle = creature.GetComponentInChildren<Sadle>(true);
            var tameable = creature.GetComponent<Tameable>();

            // Update stats immediately
            if (config.Health.HasValue && humanoid != null) humanoid.m_health = config.Health.Value;

            // Update movement speeds
            if (config.CrouchSpeed.HasValue) creature.m_crouchSpeed = config.CrouchSpeed.Value;
            if (config.WalkSpeed.HasValue) creature.m_walkSpeed = config.WalkSpeed.Value;
            if (config.Speed.HasValue) creature.m_speed = config.Speed.Value;
            if (config.RunSpeed.HasValue) creature.m_runSpeed = config.RunSpeed.Value;
            if (config.TurnSpeed.HasValue) creature.m_turnSpeed = config.TurnSpeed.Value;
            if (config.RunTurnSpeed.HasValue) creature.m_runTurnSpeed = config.RunTurnSpeed.Value;
            if (config.Acceleration.HasValue) creature.m_acceleration = config.Acceleration.Value;

            // Update jump settings
            if (config.JumpForce.HasValue) creature.m_jumpForce = config.JumpForce.Value;
            if (config.JumpForceForward.HasValue) creature.m_jumpForceForward = config.JumpForceForward.Value;
            if (config.JumpForceTiredFactor.HasValue) creature.m_jumpForceTiredFactor = config.JumpForceTiredFactor.Value;
            if (config.JumpStaminaUsage.HasValue) creature.m_jumpStaminaUsage = config.JumpStaminaUsage.Value;
            if (config.AirControl.HasValue) creature.m_airControl = config.AirControl.Value;

            // Update swimming settings
            if (config.SwimSpeed.HasValue) creature.m_swimSpeed = config.SwimSpeed.Value;
            // Only the swim speed, turn and acceleration fields are updated here. CanSwim and
            // SwimDepth change only on the prefab.
            if (config.SwimTurnSpeed.HasValue) creature.m_swimTurnSpeed = config.SwimTurnSpeed.Value;
            if (config.SwimAcceleration.HasValue) creature.m_swimAcceleration = config.SwimAcceleration.Value;

            // Update flying speeds
            if (config.FlySlowSpeed.HasValue) creature.m_flySlowSpeed = config.FlySlowSpeed.Value;
            if (config.FlyFastSpeed.HasValue) creature.m_flyFastSpeed = config.FlyFastSpeed.Value;
            if (config.FlyTurnSpeed.HasValue) creature.m_flyTurnSpeed = config.FlyTurnSpeed.Value;

            // Update sadle stamina
            if (sadle != null)
            {
                // Same Sadle lookup, including inactive children, as on the prefab.
                if (config.Stamina.HasValue) sadle.m_maxStamina = config.Stamina.Value;
                if (config.StaminaRegen.HasValue) sadle.m_staminaRegen = config.StaminaRegen.Value;
                if (config.StaminaRegenHungry.HasValue) sadle.m_staminaRegenHungry = config.StaminaRegenHungry.Value;
            }

            // Update tameable settings
            if (tameable != null)
            {
                // Unlike the prefab pass, m_startsTamed is updated here inside the Tameable block
                // together with the taming fields.
                if (config.FedDuration.HasValue) tameable.m_fedDuration = config.FedDuration.Value;
                if (config.TamingTime.HasValue) tameable.m_tamingTime = config.TamingTime.Value;
                if (config.SpawnsTamed.HasValue) tameable.m_startsTamed = config.SpawnsTamed.Value;
            }

            // Update faction
            if (!string.IsNullOrEmpty(config.Faction))
            {
                // Same case-sensitive parse; an unknown faction name leaves the live character's
                // faction as it was.
                if (Enum.TryParse<Character.Faction>(config.Faction, out var faction))
                    creature.m_faction = faction;
            }
        }
    }

    /// <summary>
    /// Builds a full config snapshot from one creature. Component fields are read from the prefab,
    /// and spawn settings from the CreatureManager wrapper. Fixed defaults are added for features
    /// this file does not apply. Fields whose component is missing stay unset. MergeConfigs treats
    /// unset as "take the prefab value", and ApplyYamlToCreatures treats it as "leave alone".
    /// </summary>
    private static YAML.CreatureConfig ExtractCreatureConfig(CreatureManager.Creature creature)
    {
        // A fresh config object each call, so callers may keep or discard it without affecting
        // other creatures.
        var config = new YAML.CreatureConfig();
        
        // Get all possible components
        var humanoid = creature.Prefab.GetComponent<Humanoid>();
        // The same six component lookups as in ApplyYamlToCreatures, so the fields extracted here
        // are the ones that can be applied back.
        var character = creature.Prefab.GetComponent<Character>();
        var sadle = creature.Prefab.GetComponentInChildren<Sadle>(true);
        var tameable = creature.Prefab.GetComponent<Tameable>();
        var baseAI = creature.Prefab.GetComponent<BaseAI>();
        var monsterAI = creature.Prefab.GetComponent<MonsterAI>();

        // Extract basic info
        if (character != null) config.Name = character.m_name;
        // Health is read only from a Humanoid, matching the Humanoid-only write in the apply pass.
        if (humanoid != null) config.Health = humanoid.m_health;
        
        // Extract stamina
        if (sadle != null)
        {
            config.Stamina = sadle.m_maxStamina;
            config.StaminaRegen = sadle.m_staminaRegen;
            config.StaminaRegenHungry = sadle.m_staminaRegenHungry;
        }
        
        // Extract damage modifiers
        if (character != null)
        {
            // Modifier enums are stored by name through ToString, so ApplyYamlToCreatures can
            // parse them back. All ten keys are always written when a Character exists.
            config.DamageModifiers = new Dictionary<string, string>();
            var mods = character.m_damageModifiers;
            config.DamageModifiers["Blunt"] = mods.m_blunt.ToString();
            config.DamageModifiers["Slash"] = mods.m_slash.ToString();
            config.DamageModifiers["Pierce"] = mods.m_pierce.ToString();
            config.DamageModifiers["Chop"] = mods.m_chop.ToString();
            config.DamageModifiers["Pickaxe"] = mods.m_pickaxe.ToString();
            config.DamageModifiers["Fire"] = mods.m_fire.ToString();
            config.DamageModifiers["Frost"] = mods.m_frost.ToString();
            config.DamageModifiers["Lightning"] = mods.m_lightning.ToString();
            config.DamageModifiers["Poison"] = mods.m_poison.ToString();
            config.DamageModifiers["Spirit"] = mods.m_spirit.ToString();
        }
        
        // Extract movement speeds
        if (character != null)
        {
            config.CrouchSpeed = character.m_crouchSpeed;
            config.WalkSpeed = character.m_walkSpeed;
            config.Speed = character.m_speed;
            config.RunSpeed = character.m_runSpeed;
            config.TurnSpeed = character.m_turnSpeed;
            config.RunTurnSpeed = character.m_runTurnSpeed;
            config.Acceleration = character.m_acceleration;
        }
        
        // Extract jump settings
        if (character != null)
        {
            config.JumpForce = character.m_jumpForce;
            config.JumpForceForward = character.m_jumpForceForward;
            config.JumpForceTiredFactor = character.m_jumpForceTiredFactor;
            config.JumpStaminaUsage = character.m_jumpStaminaUsage;
            config.AirControl = character.m_airControl;
        }
        
        // Extract swimming settings
        if (character != null)
        {
            config.CanSwim = character.m_canSwim;
            config.SwimDepth = character.m_swimDepth;
            config.SwimSpeed = character.m_swimSpeed;
            config.SwimTurnSpeed = character.m_swimTurnSpeed;
            config.SwimAcceleration = character.m_swimAcceleration;
        }
        
        // Extract flying speeds
        if (character != null)
        {
            config.FlySlowSpeed = character.m_flySlowSpeed;
            config.FlyFastSpeed = character.m_flyFastSpeed;
            config.FlyTurnSpeed = character.m_flyTurnSpeed;
        }
        
        // Extract flight controller config (if available)
        var prefabName = creature.Prefab?.name ?? "";
        // Flight values come from Flight.GetConfig. When it returns null, every Flight* field
        // stays unset. ApplyYamlToCreatures never reads these fields; after a reload,
        // UpdateFlightControllers runs instead.
        var flightConfig = Flight.GetConfig(prefabName);
        if (flightConfig != null)
        {
            // Field-by-field copy. The last one, TiltReturnSmoothTime, has no Flight prefix in the
            // YAML config.
            config.FlightMinAltitude = flightConfig.MinAltitude;
            config.FlightGroundClearance = flightConfig.GroundClearance;
            config.FlightAltitudeDrift = flightConfig.AltitudeDrift;
            config.FlightAltitudeLift = flightConfig.AltitudeLift;
            config.FlightAscendSpeed = flightConfig.AscendSpeed;
            config.FlightDescendSpeed = flightConfig.DescendSpeed;
            config.FlightSprintMultiplier = flightConfig.SprintMultiplier;
            config.FlightSkyPiercerMultiplier = flightConfig.SkyPiercerMultiplier;
            config.FlightPowerDiveMultiplier = flightConfig.PowerDiveMultiplier;
            config.FlightMaxSpeed = flightConfig.MaxSpeed;
            config.FlightMinSpeed = flightConfig.MinSpeed;
            config.FlightTurnSpeed = flightConfig.TurnSpeed;
            config.FlightAcceleration = flightConfig.Acceleration;
            config.FlightDeceleration = flightConfig.Deceleration;
            config.FlightAirDrag = flightConfig.AirDrag;
            config.FlightBankAngleMax = flightConfig.BankAngleMax;
            config.FlightBankSpeed = flightConfig.BankSpeed;
            config.FlightPitchAngleMax = flightConfig.PitchAngleMax;
            config.FlightPitchSpeed = flightConfig.PitchSpeed;
            config.FlightYawSpeed = flightConfig.YawSpeed;
            config.FlightSkyPiercerPitch = flightConfig.SkyPiercerPitch;
            config.FlightPowerDivePitch = flightConfig.PowerDivePitch;
            config.TiltReturnSmoothTime = flightConfig.TiltReturnSmoothTime;
        }

        // Extract AI sensing capabilities
        if (baseAI != null)
        {
            config.ViewRange = baseAI.m_viewRange;
            config.ViewAngle = baseAI.m_viewAngle;
            config.HearRange = baseAI.m_hearRange;
            // Booleans become 1f or 0f so they round-trip through the "> 0f" test in the apply
            // pass.
            config.MistVision = baseAI.m_mistVision ? 1f : 0f;
        }

        // Extract MonsterAI specific settings
        if (monsterAI != null)
        {
            // These are read only when a MonsterAI is present; otherwise the five fields stay
            // unset.
            config.AlertRange = monsterAI.m_alertRange;
            config.MaxChaseDistance = monsterAI.m_maxChaseDistance;
            config.AttackPlayerObjects = monsterAI.m_attackPlayerObjects;
            config.EnableHuntPlayer = monsterAI.m_enableHuntPlayer;
            config.CirculateWhileCharging = monsterAI.m_circulateWhileCharging;
        }

        // Extract aggression behavior
        if (baseAI != null)
        {
            // Aggravatable is the only aggression field read from BaseAI.
            config.Aggravatable = baseAI.m_aggravatable;
        }

        // Extract environmental resistances
        if (character != null)
        {
            // The four tolerance flags come straight from the prefab's Character.
            config.TolerateFire = character.m_tolerateFire;
            config.TolerateWater = character.m_tolerateWater;
            config.TolerateSmoke = character.m_tolerateSmoke;
            config.TolerateTar = character.m_tolerateTar;
        }

        if (baseAI != null)
        {
            // The fire and water avoidance flags come from BaseAI.
            config.AvoidFire = baseAI.m_avoidFire;
            config.AfraidOfFire = baseAI.m_afraidOfFire;
            config.AvoidWater = baseAI.m_avoidWater;
        }
        
        // Extract CreatureManager specific data
        config.CanBeTamed = creature.CanBeTamed;
        // Faction comes from the wrapper's Faction property set in the initializer, not from
        // Character.m_faction. The apply pass writes the parsed value into m_faction.
        config.Faction = creature.Faction.ToString();
        // FoodItems is exported as the raw string set in the initializer ("mm_cosmic_treat" for
        // all 34).
        config.FoodItems = creature.FoodItems;
        
        // Extract tameable settings
        if (tameable != null)
        {
            // The taming numbers are read back from Tameable, not from the initializer's
            // FedDuration and TamingTime.
            config.FedDuration = tameable.m_fedDuration;
            config.TamingTime = tameable.m_tamingTime;
        }

        // Consumption & healing defaults
        config.FoodWhitelist = new List<string>();
        // Fixed starting values, not read from the prefab. New collections are created on each
        // call, so no two configs share a list or dictionary. ApplyYamlToCreatures reads none of
        // these fields.
        config.FoodBlacklist = new List<string>();
        config.FlatHealItems = new Dictionary<string, float>();
        config.FoodHealMultiplier = 1f;
        config.FoodHealCooldown = 10f;

        // Armor defaults
        config.ArmorBufferAmount = 0f;
        // Armor defaults are constants here and are not applied in this file.
        config.ArmorRegenRate = 5f;
        config.ArmorRegenDelay = 5f;

        // Resting defaults
        config.RestEnabled = false;
        // Rest times are written as plain "HH:mm" strings. The empty strings mark prefab and
        // effect names as not set, and the rest fields are constants not applied here.
        config.RestStartTime = "20:00";
        config.RestEndTime = "08:00";
        config.RestPiecePrefab = "";
        config.RestRadius = 10f;
        config.RestHealthRegen = 10f;
        config.RestStaminaRegen = 10f;
        config.RestArmorRegen = 10f;
        config.RestStartSFX = "";
        config.RestStartVFX = "";
        config.RestEndSFX = "";
        config.RestEndVFX = "";

        // Extract spawn settings
        config.CanSpawn = creature.CanSpawn;
        // SpawnsTamed is read from Tameable.m_startsTamed only when the prefab has that component;
        // otherwise it stays unset.
        if (tameable != null) config.SpawnsTamed = tameable.m_startsTamed;
        // Enum values are stored by name. A combined flags value prints as "A, B", which the
        // comma-aware TryParse in the apply pass reads back.
        config.Biome = creature.Biome.ToString();
        config.SpecificSpawnArea = creature.SpecificSpawnArea.ToString();
        config.ForestSpawn = creature.ForestSpawn.ToString();
        config.SpawnAltitude = creature.SpawnAltitude;
        // Ranges are copied into new RangeConfig objects, so later edits to the YAML ranges do not
        // reach the wrapper until they are applied.
        config.RequiredAltitude = new YAML.RangeConfig { Min = creature.RequiredAltitude.min, Max = creature.RequiredAltitude.max };
        config.RequiredOceanDepth = new YAML.RangeConfig { Min = creature.RequiredOceanDepth.min, Max = creature.RequiredOceanDepth.max };
        config.SpecificSpawnTime = creature.SpecificSpawnTime.ToString();
        config.RequiredWeather = creature.RequiredWeather.ToString();
        config.RequiredGlobalKey = creature.RequiredGlobalKey.ToString();
        // The spawn chance, maximum and check interval are copied exactly as the initializers set
        // them, e.g. 0.2 for the cosmic wolf.
        config.SpawnChance = creature.SpawnChance;
        config.Maximum = creature.Maximum;
        config.CheckSpawnInterval = creature.CheckSpawnInterval;
        config.GroupSize = new YAML.RangeConfig { Min = creature.GroupSize.min, Max = creature.GroupSize.max };
        // Star and aggression flags come from the wrapper's initializer values.
        config.CanHaveStars = creature.CanHaveStars;
        config.AttackImmediately = creature.AttackImmediately;
        
        // Respawn defaults
        config.RespawnEnabled = false;
        // Respawn settings are constant defaults; the apply pass does not read them.
        config.RespawnCooldown = 600f;
        config.RespawnPiecePrefab = "";
        config.RespawnSaveInventory = true;
        config.RespawnDropTombstone = false;
        config.RespawnTombstonePrefab = "";
        config.RespawnSFX = "";
        config.RespawnVFX = "";

        // Extract drops
        if (creature.Drops.drops != null && creature.Drops.drops.Count > 0)
        {
            // Drops stay null when the creature has none, so MergeConfigs then has nothing to fill
            // in.
            config.Drops = new Dictionary<string, YAML.DropConfig>();
            foreach (var drop in creature.Drops.drops)
            {
                // Keyed by the same drop name used in the indexer, e.g. "Tar" with Min 1, Max 2
                // and chance 0.
                config.Drops[drop.Key] = new YAML.DropConfig
                {
                    Amount = new YAML.RangeConfig { Min = drop.Value.Amount.min, Max = drop.Value.Amount.max },
                    DropChance = drop.Value.DropChance
                };
            }
        }
        
        // The returned config is not stored here; the caller decides whether to register it or
        // merge from it.
        return config;
    }

    /// <summary>
    /// Refresh all creature configs from prefabs
    /// This updates YAML configs with current prefab values, even if configs already exist
    /// </summary>
    public static void RefreshConfigsFromPrefabs()
    {
        // Same 34-creature list as at startup. Unlike startup, this pass does not apply the
        // results to prefabs or live characters.
        RefreshCreatureConfigs(HorseWhiteWild, HorseBlackWild, HorseGrayWild, HorseBrownWild,
            HorsePalominoWild, HorseCosmicWild, UnicornWhiteWild, UnicornBlackWild,
            PegasusWhiteWild, PegasusBlackWild, UndeadFireWild, UndeadIceWild, UndeadToxicWild,
            UndeadRottenWild, UndeadCosmicWild, DeerWhiteWild, DeerBlackWild, DeerRedWild,
            DeerBrownWild, DeerWhiteMagicWild, DeerBlackMagicWild, DeerRedMagicWild, DeerCosmicWild,
            WolfWhiteWild, WolfBlackWild, WolfGrayWild, WolfTimberWild, WolfStarWild, WolfCosmicWild,
            DragonRedWild, DragonBlackWild, DragonGreenWild, DragonBrownWild, DragonCosmicWild);
    }

    /// <summary>
    /// For each creature, an extract is always built. It either fills gaps in the existing YAML
    /// entry or becomes the new entry when the prefab has none.
    /// </summary>
    private static void RefreshCreatureConfigs(params CreatureManager.Creature[] creatures)
    {
        foreach (var creature in creatures)
        {
            if (creature == null) continue;

            // The lookup comes before the extract, so an existing entry decides between merge and
            // register.
            var existing = YAML.Creature.GetConfig(creature.Prefab.name);
            var extracted = ExtractCreatureConfig(creature);

            // MergeConfigs edits the object GetConfig returned in place, and it is not passed to
            // RegisterCreature again.
            if (existing != null)
            {
                // Merge: use existing values if they exist, otherwise use extracted values
                MergeConfigs(existing, extracted);
            }
            else
            {
                YAML.Creature.RegisterCreature(creature.Prefab.name, extracted);
            }
        }

        // One save after the whole loop, not one save per creature.
        YAML.Creature.FinalizeAndSave();
    }

    /// <summary>
    /// Fills only null fields of existing from prefab, so any value already in YAML wins, even one
    /// equal to a default. Reference fields such as dictionaries, lists and ranges are taken by
    /// reference from the fresh extract.
    /// </summary>
    private static void MergeConfigs(YAML.CreatureConfig existing, YAML.CreatureConfig prefab)
    {
        // For each property, use existing if not null, otherwise use prefab value
        if (existing.Health == null) existing.Health = prefab.Health;
        // The three stamina fields stay null when the prefab has no Sadle.
        if (existing.Stamina == null) existing.Stamina = prefab.Stamina;
        if (existing.StaminaRegen == null) existing.StaminaRegen = prefab.StaminaRegen;
        if (existing.StaminaRegenHungry == null) existing.StaminaRegenHungry = prefab.StaminaRegenHungry;
        // The whole damage modifier map is taken or kept; a YAML map missing one key is not topped
        // up from the prefab.
        if (existing.DamageModifiers == null) existing.DamageModifiers = prefab.DamageModifiers;
        if (existing.CrouchSpeed == null) existing.CrouchSpeed = prefab.CrouchSpeed;
        if (existing.WalkSpeed == null) existing.WalkSpeed = prefab.WalkSpeed;
        if (existing.Speed == null) existing.Speed = prefab.Speed;
        if (existing.RunSpeed == null) existing.RunSpeed = prefab.RunSpeed;
        if (existing.TurnSpeed == null) existing.TurnSpeed = prefab.TurnSpeed;
        if (existing.RunTurnSpeed == null) existing.RunTurnSpeed = prefab.RunTurnSpeed;
        if (existing.Acceleration == null) existing.Acceleration = prefab.Acceleration;
        if (existing.JumpForce == null) existing.JumpForce = prefab.JumpForce;
        if (existing.JumpForceForward == null) existing.JumpForceForward = prefab.JumpForceForward;
        if (existing.JumpForceTiredFactor == null) existing.JumpForceTiredFactor = prefab.JumpForceTiredFactor;
        if (existing.JumpStaminaUsage == null) existing.JumpStaminaUsage = prefab.JumpStaminaUsage;
        if (existing.AirControl == null) existing.AirControl = prefab.AirControl;
        if (existing.CanSwim == null) existing.CanSwim = prefab.CanSwim;
        if (existing.SwimDepth == null) existing.SwimDepth = prefab.SwimDepth;
        if (existing.SwimSpeed == null) existing.SwimSpeed = prefab.SwimSpeed;
        if (existing.SwimTurnSpeed == null) existing.SwimTurnSpeed = prefab.SwimTurnSpeed;
        if (existing.SwimAcceleration == null) existing.SwimAcceleration = prefab.SwimAcceleration;
        if (existing.FlySlowSpeed == null) existing.FlySlowSpeed = prefab.FlySlowSpeed;
        if (existing.FlyFastSpeed == null) existing.FlyFastSpeed = prefab.FlyFastSpeed;
        if (existing.FlyTurnSpeed == null) existing.FlyTurnSpeed = prefab.FlyTurnSpeed;
        // Flight fields fill in only when Flight.GetConfig found a config during extraction;
        // otherwise both sides are null and nothing changes.
        if (existing.FlightMinAltitude == null) existing.FlightMinAltitude = prefab.FlightMinAltitude;
        if (existing.FlightGroundClearance == null) existing.FlightGroundClearance = prefab.FlightGroundClearance;
        if (existing.FlightAltitudeDrift == null) existing.FlightAltitudeDrift = prefab.FlightAltitudeDrift;
        if (existing.FlightAltitudeLift == null) existing.FlightAltitudeLift = prefab.FlightAltitudeLift;
        if (existing.FlightAscendSpeed == null) existing.FlightAscendSpeed = prefab.FlightAscendSpeed;
        if (existing.FlightDescendSpeed == null) existing.FlightDescendSpeed = prefab.FlightDescendSpeed;
        if (existing.FlightSprintMultiplier == null) existing.FlightSprintMultiplier = prefab.FlightSprintMultiplier;
        if (existing.FlightSkyPiercerMultiplier == null) existing.FlightSkyPiercerMultiplier = prefab.FlightSkyPiercerMultiplier;
        if (existing.FlightPowerDiveMultiplier == null) existing.FlightPowerDiveMultiplier = prefab.FlightPowerDiveMultiplier;
        if (existing.FlightMaxSpeed == null) existing.FlightMaxSpeed = prefab.FlightMaxSpeed;
        if (existing.FlightMinSpeed == null) existing.FlightMinSpeed = prefab.FlightMinSpeed;
        if (existing.FlightTurnSpeed == null) existing.FlightTurnSpeed = prefab.FlightTurnSpeed;
        if (existing.FlightAcceleration == null) existing.FlightAcceleration = prefab.FlightAcceleration;
        if (existing.FlightDeceleration == null) existing.FlightDeceleration = prefab.FlightDeceleration;
        if (existing.FlightAirDrag == null) existing.FlightAirDrag = prefab.FlightAirDrag;
        if (existing.FlightBankAngleMax == null) existing.FlightBankAngleMax = prefab.FlightBankAngleMax;
        if (existing.FlightBankSpeed == null) existing.FlightBankSpeed = prefab.FlightBankSpeed;
        if (existing.FlightPitchAngleMax == null) existing.FlightPitchAngleMax = prefab.FlightPitchAngleMax;
        if (existing.FlightPitchSpeed == null) existing.FlightPitchSpeed = prefab.FlightPitchSpeed;
        if (existing.FlightYawSpeed == null) existing.FlightYawSpeed = prefab.FlightYawSpeed;
        if (existing.FlightSkyPiercerPitch == null) existing.FlightSkyPiercerPitch = prefab.FlightSkyPiercerPitch;
        if (existing.FlightPowerDivePitch == null) existing.FlightPowerDivePitch = prefab.FlightPowerDivePitch;
        if (existing.TiltReturnSmoothTime == null) existing.TiltReturnSmoothTime = prefab.TiltReturnSmoothTime;
        if (existing.ViewRange == null) existing.ViewRange = prefab.ViewRange;
        if (existing.ViewAngle == null) existing.ViewAngle = prefab.ViewAngle;
        if (existing.HearRange == null) existing.HearRange = prefab.HearRange;
        // The 1f/0f encoding from extraction is copied as is.
        if (existing.MistVision == null) existing.MistVision = prefab.MistVision;
        if (existing.AlertRange == null) existing.AlertRange = prefab.AlertRange;
        if (existing.MaxChaseDistance == null) existing.MaxChaseDistance = prefab.MaxChaseDistance;
        if (existing.AttackPlayerObjects == null) existing.AttackPlayerObjects = prefab.AttackPlayerObjects;
        if (existing.EnableHuntPlayer == null) existing.EnableHuntPlayer = prefab.EnableHuntPlayer;
        if (existing.CirculateWhileCharging == null) existing.CirculateWhileCharging = prefab.CirculateWhileCharging;
        if (existing.Aggravatable == null) existing.Aggravatable = prefab.Aggravatable;
        if (existing.TolerateFire == null) existing.TolerateFire = prefab.TolerateFire;
        if (existing.TolerateWater == null) existing.TolerateWater = prefab.TolerateWater;
        if (existing.TolerateSmoke == null) existing.TolerateSmoke = prefab.TolerateSmoke;
        if (existing.TolerateTar == null) existing.TolerateTar = prefab.TolerateTar;
        if (existing.AvoidFire == null) existing.AvoidFire = prefab.AvoidFire;
        if (existing.AfraidOfFire == null) existing.AfraidOfFire = prefab.AfraidOfFire;
        if (existing.AvoidWater == null) existing.AvoidWater = prefab.AvoidWater;
        if (existing.CanBeTamed == null) existing.CanBeTamed = prefab.CanBeTamed;
        // Only null counts as missing for strings. An empty Faction or FoodItems in YAML is kept,
        // and ApplyYamlToCreatures then skips it as empty.
        if (existing.Faction == null) existing.Faction = prefab.Faction;
        if (existing.FoodItems == null) existing.FoodItems = prefab.FoodItems;
        if (existing.FedDuration == null) existing.FedDuration = prefab.FedDuration;
        if (existing.TamingTime == null) existing.TamingTime = prefab.TamingTime;
        // An empty list already in YAML is not null, so it is kept instead of being replaced.
        if (existing.FoodWhitelist == null) existing.FoodWhitelist = prefab.FoodWhitelist;
        if (existing.FoodBlacklist == null) existing.FoodBlacklist = prefab.FoodBlacklist;
        if (existing.FlatHealItems == null) existing.FlatHealItems = prefab.FlatHealItems;
        if (existing.FoodHealMultiplier == null) existing.FoodHealMultiplier = prefab.FoodHealMultiplier;
        if (existing.FoodHealCooldown == null) existing.FoodHealCooldown = prefab.FoodHealCooldown;
        if (existing.ArmorBufferAmount == null) existing.ArmorBufferAmount = prefab.ArmorBufferAmount;
        if (existing.ArmorRegenRate == null) existing.ArmorRegenRate = prefab.ArmorRegenRate;
        if (existing.ArmorRegenDelay == null) existing.ArmorRegenDelay = prefab.ArmorRegenDelay;
        // The rest defaults fill in only where the YAML entry has them null.
        if (existing.RestEnabled == null) existing.RestEnabled = prefab.RestEnabled;
        if (existing.RestStartTime == null) existing.RestStartTime = prefab.RestStartTime;
        if (existing.RestEndTime == null) existing.RestEndTime = prefab.RestEndTime;
        if (existing.RestPiecePrefab == null) existing.RestPiecePrefab = prefab.RestPiecePrefab;
        if (existing.RestRadius == null) existing.RestRadius = prefab.RestRadius;
        if (existing.RestHealthRegen == null) existing.RestHealthRegen = prefab.RestHealthRegen;
        if (existing.RestStaminaRegen == null) existing.RestStaminaRegen = prefab.RestStaminaRegen;
        if (existing.RestArmorRegen == null) existing.RestArmorRegen = prefab.RestArmorRegen;
        if (existing.RestStartSFX == null) existing.RestStartSFX = prefab.RestStartSFX;
        if (existing.RestStartVFX == null) existing.RestStartVFX = prefab.RestStartVFX;
        if (existing.RestEndSFX == null) existing.RestEndSFX = prefab.RestEndSFX;
        if (existing.RestEndVFX == null) existing.RestEndVFX = prefab.RestEndVFX;
        // Respawn defaults fill in the same way.
        if (existing.RespawnEnabled == null) existing.RespawnEnabled = prefab.RespawnEnabled;
        if (existing.RespawnCooldown == null) existing.RespawnCooldown = prefab.RespawnCooldown;
        if (existing.RespawnPiecePrefab == null) existing.RespawnPiecePrefab = prefab.RespawnPiecePrefab;
        if (existing.RespawnSaveInventory == null) existing.RespawnSaveInventory = prefab.RespawnSaveInventory;
        if (existing.RespawnDropTombstone == null) existing.RespawnDropTombstone = prefab.RespawnDropTombstone;
        if (existing.RespawnTombstonePrefab == null) existing.RespawnTombstonePrefab = prefab.RespawnTombstonePrefab;
        if (existing.RespawnSFX == null) existing.RespawnSFX = prefab.RespawnSFX;
        if (existing.RespawnVFX == null) existing.RespawnVFX = prefab.RespawnVFX;
        // Spawn settings follow the same null-only rule, so a YAML CanSpawn of false is never
        // overwritten by a prefab value.
        if (existing.CanSpawn == null) existing.CanSpawn = prefab.CanSpawn;
        if (existing.SpawnsTamed == null) existing.SpawnsTamed = prefab.SpawnsTamed;
        if (existing.Biome == null) existing.Biome = prefab.Biome;
        if (existing.SpecificSpawnArea == null) existing.SpecificSpawnArea = prefab.SpecificSpawnArea;
        if (existing.ForestSpawn == null) existing.ForestSpawn = prefab.ForestSpawn;
        if (existing.SpawnAltitude == null) existing.SpawnAltitude = prefab.SpawnAltitude;
        // Ranges are merged whole; a range present in YAML is kept as is.
        if (existing.RequiredAltitude == null) existing.RequiredAltitude = prefab.RequiredAltitude;
        if (existing.RequiredOceanDepth == null) existing.RequiredOceanDepth = prefab.RequiredOceanDepth;
        if (existing.SpecificSpawnTime == null) existing.SpecificSpawnTime = prefab.SpecificSpawnTime;
        if (existing.RequiredWeather == null) existing.RequiredWeather = prefab.RequiredWeather;
        if (existing.RequiredGlobalKey == null) existing.RequiredGlobalKey = prefab.RequiredGlobalKey;
        if (existing.SpawnChance == null) existing.SpawnChance = prefab.SpawnChance;
        if (existing.Maximum == null) existing.Maximum = prefab.Maximum;
        if (existing.CheckSpawnInterval == null) existing.CheckSpawnInterval = prefab.CheckSpawnInterval;
        if (existing.GroupSize == null) existing.GroupSize = prefab.GroupSize;
        if (existing.CanHaveStars == null) existing.CanHaveStars = prefab.CanHaveStars;
        if (existing.AttackImmediately == null) existing.AttackImmediately = prefab.AttackImmediately;
        // A creature without drops leaves a null Drops entry null.
        if (existing.Drops == null) existing.Drops = prefab.Drops;
    }
}

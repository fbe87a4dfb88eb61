/*
 * Builds forty statue build pieces from an asset bundle, gives each English texts, a DeerMeat
 * recipe, the Statues category and the Workbench station, and hands them to the YAML piece layer.
 * RegisterAll turns off PieceManager's own configuration, runs eight group methods that fill the
 * static properties, then passes every piece through ExtractPieceConfig. That method reads a
 * default PieceConfig from the BuildPiece and from its prefab's Piece, WearNTear and
 * StationExtension components. Each piece is then registered with YAML.Piece, and the configs are
 * saved and reapplied. RefreshConfigsFromPrefabs later finds the same properties by reflection,
 * rebuilds their defaults and fills only the null fields of the stored configs before saving
 * again, so it depends on RegisterAll having run first.
 */
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Logging;
using HarmonyLib;
using MagicalMounts.YAML;
using UnityEngine;

namespace MagicalMounts.Registration;

/// <summary>
/// Holds one static property per statue, settable only inside this class. A new statue needs three
/// things: a property here, a block in one of the group methods, and an entry in the argument list
/// of RegisterAllPiecesWithYaml. Without the last, the piece is built but never handed to the YAML
/// layer, and the later refresh finds no config for it and skips it.
/// </summary>
public static class Piece
{
    // Horse Statues
    public static PieceManager.BuildPiece HorseWhiteStatue { get; private set; }
    /// <summary>
    /// Each property stays null until its group method in RegisterAll runs; RegisterPiecesWithYaml
    /// and RefreshConfigsFromPrefabs both skip a null property rather than throwing.
    /// </summary>
    public static PieceManager.BuildPiece HorseBlackStatue { get; private set; }
    public static PieceManager.BuildPiece HorseGrayStatue { get; private set; }
    public static PieceManager.BuildPiece HorseBrownStatue { get; private set; }
    public static PieceManager.BuildPiece HorsePalominoStatue { get; private set; }
    public static PieceManager.BuildPiece HorseCosmicStatue { get; private set; }
    
    // Unicorn Statues
    public static PieceManager.BuildPiece UnicornWhiteStatue { get; private set; }
    public static PieceManager.BuildPiece UnicornBlackStatue { get; private set; }
    
    // Pegasus Statues
    public static PieceManager.BuildPiece PegasusWhiteStatue { get; private set; }
    public static PieceManager.BuildPiece PegasusBlackStatue { get; private set; }
    
    // Undead Horse Statues
    public static PieceManager.BuildPiece UndeadFireStatue { get; private set; }
    public static PieceManager.BuildPiece UndeadIceStatue { get; private set; }
    public static PieceManager.BuildPiece UndeadToxicStatue { get; private set; }
    public static PieceManager.BuildPiece UndeadRottenStatue { get; private set; }
    public static PieceManager.BuildPiece UndeadCosmicStatue { get; private set; }
    
    // Deer Statues
    public static PieceManager.BuildPiece DeerWhiteStatue { get; private set; }
    public static PieceManager.BuildPiece DeerBlackStatue { get; private set; }
    public static PieceManager.BuildPiece DeerRedStatue { get; private set; }
    public static PieceManager.BuildPiece DeerBrownStatue { get; private set; }
    public static PieceManager.BuildPiece DeerWhiteMagicStatue { get; private set; }
    public static PieceManager.BuildPiece DeerBlackMagicStatue { get; private set; }
    public static PieceManager.BuildPiece DeerRedMagicStatue { get; private set; }
    public static PieceManager.BuildPiece DeerCosmicStatue { get; private set; }
    
    // Wolf Statues
    public static PieceManager.BuildPiece WolfWhiteStatue { get; private set; }
    public static PieceManager.BuildPiece WolfBlackStatue { get; private set; }
    public static PieceManager.BuildPiece WolfGrayStatue { get; private set; }
    public static PieceManager.BuildPiece WolfTimberStatue { get; private set; }
    public static PieceManager.BuildPiece WolfStarStatue { get; private set; }
    public static PieceManager.BuildPiece WolfCosmicStatue { get; private set; }
    
    // Dragon Statues
    public static PieceManager.BuildPiece DragonRedStatue { get; private set; }
    public static PieceManager.BuildPiece DragonGreenStatue { get; private set; }
    public static PieceManager.BuildPiece DragonBrownStatue { get; private set; }
    public static PieceManager.BuildPiece DragonBlackStatue { get; private set; }
    public static PieceManager.BuildPiece DragonCosmicStatue { get; private set; }
    
    // Raven Statues
    public static PieceManager.BuildPiece RavenWhiteStatue { get; private set; }
    public static PieceManager.BuildPiece RavenBlackStatue { get; private set; }
    public static PieceManager.BuildPiece RavenBlackWhiteStatue { get; private set; }
    public static PieceManager.BuildPiece RavenBlackYellowStatue { get; private set; }
    public static PieceManager.BuildPiece RavenGrayStatue { get; private set; }
    public static PieceManager.BuildPiece RavenCosmicStatue { get; private set; }
    
    /// <summary>
    /// Has to run before RefreshConfigsFromPrefabs. The statues are all built first and only then
    /// passed, together, to the YAML step, so the YAML layer sees each piece with its name, recipe,
    /// category and station already set.
    /// </summary>
    public static void RegisterAll(string bundleName)
    {
        // IMPORTANT: Block PieceManager configuration so we can load YAML first
        PieceManager.BuildPiece.ConfigurationEnabled = false;
        
        // Set the plugin for all pieces
        PieceManager.BuildPiece._plugin = MagicalMountsPlugin.context;

        // The group methods only fill the static properties and never touch the YAML layer. Their
        // order decides construction order only; the order of YAML registration comes from the
        // argument list in RegisterAllPiecesWithYaml.
        RegisterHorseStatues(bundleName);
        RegisterUnicornStatues(bundleName);
        RegisterPegasusStatues(bundleName);
        RegisterUndeadHorseStatues(bundleName);
        RegisterDeerStatues(bundleName);
        RegisterWolfStatues(bundleName);
        RegisterDragonStatues(bundleName);
        RegisterRavenStatues(bundleName);
        
        // Register all pieces with YAML configuration system (this will apply YAMLs before registration)
        RegisterAllPiecesWithYaml();
    }

    /// <summary>
    /// Builds six horse statues. Every block here, and in each group method below, repeats the same
    /// recipe of five DeerMeat, the Statues category and the Workbench, so a recipe change has to
    /// be made in every block or the statues will differ.
    /// </summary>
    private static void RegisterHorseStatues(string bundleName)
    {
        // White Horse Statue
        HorseWhiteStatue = new PieceManager.BuildPiece(bundleName, "mm_horse_white_statue", "assets");
        // Name and description are set in English only. ExtractPieceConfig later takes the
        // config's Name and Description from the prefab's Piece component, not from these calls.
        HorseWhiteStatue.Name.English("White Horse Statue");
        HorseWhiteStatue.Description.English("A White Horse Statue!");
        // ExtractPieceConfig copies each requirement into a dictionary keyed by item name, so this
        // line becomes a RequiredItems entry of DeerMeat mapped to 5 in the default config.
        HorseWhiteStatue.RequiredItems.Add("DeerMeat", 5, true);
        HorseWhiteStatue.Category.Set("Statues");
        // ExtractPieceConfig reads the station back from the first entry of Crafting.Stations, not
        // from this call's argument.
        HorseWhiteStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        // Replaces the whole SpecialProperties object with one that sets only NoConfig.
        // ExtractPieceConfig takes AdminOnly from this same object, so the default config's
        // AdminOnly is whatever this initializer leaves in that field.
        HorseWhiteStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Black Horse Statue
        HorseBlackStatue = new PieceManager.BuildPiece(bundleName, "mm_horse_black_statue", "assets");
        HorseBlackStatue.Name.English("Black Horse Statue");
        HorseBlackStatue.Description.English("A Black Horse Statue!");
        HorseBlackStatue.RequiredItems.Add("DeerMeat", 5, true);
        HorseBlackStatue.Category.Set("Statues");
        HorseBlackStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        HorseBlackStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Gray Horse Statue
        HorseGrayStatue = new PieceManager.BuildPiece(bundleName, "mm_horse_gray_statue", "assets");
        HorseGrayStatue.Name.English("Gray Horse Statue");
        HorseGrayStatue.Description.English("A Gray Horse Statue!");
        HorseGrayStatue.RequiredItems.Add("DeerMeat", 5, true);
        HorseGrayStatue.Category.Set("Statues");
        HorseGrayStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        HorseGrayStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Brown Horse Statue
        HorseBrownStatue = new PieceManager.BuildPiece(bundleName, "mm_horse_brown_statue", "assets");
        HorseBrownStatue.Name.English("Brown Horse Statue");
        HorseBrownStatue.Description.English("A Brown Horse Statue!");
        HorseBrownStatue.RequiredItems.Add("DeerMeat", 5, true);
        HorseBrownStatue.Category.Set("Statues");
        HorseBrownStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        HorseBrownStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Palomino Horse Statue
        HorsePalominoStatue = new PieceManager.BuildPiece(bundleName, "mm_horse_palomino_statue", "assets");
        HorsePalominoStatue.Name.English("Palomino Horse Statue");
        HorsePalominoStatue.Description.English("A Palomino Horse Statue!");
        HorsePalominoStatue.RequiredItems.Add("DeerMeat", 5, true);
        HorsePalominoStatue.Category.Set("Statues");
        HorsePalominoStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        HorsePalominoStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Cosmic Horse Statue
        HorseCosmicStatue = new PieceManager.BuildPiece(bundleName, "mm_horse_cosmic_statue", "assets");
        HorseCosmicStatue.Name.English("Cosmic Horse Statue");
        HorseCosmicStatue.Description.English("A Cosmic Horse Statue!");
        HorseCosmicStatue.RequiredItems.Add("DeerMeat", 5, true);
        HorseCosmicStatue.Category.Set("Statues");
        HorseCosmicStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        HorseCosmicStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };
    }

    /// <summary>
    /// Builds two unicorn statues with the same recipe, category and station as the horse group.
    /// Only the bundle prefab id, which follows the mm_ animal variant statue pattern, and the
    /// English texts differ between blocks.
    /// </summary>
    private static void RegisterUnicornStatues(string bundleName)
    {
        // White Unicorn Statue
        UnicornWhiteStatue = new PieceManager.BuildPiece(bundleName, "mm_unicorn_white_statue", "assets");
        UnicornWhiteStatue.Name.English("White Unicorn Statue");
        UnicornWhiteStatue.Description.English("A White Unicorn Statue!");
        UnicornWhiteStatue.RequiredItems.Add("DeerMeat", 5, true);
        UnicornWhiteStatue.Category.Set("Statues");
        UnicornWhiteStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        UnicornWhiteStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Black Unicorn Statue
        UnicornBlackStatue = new PieceManager.BuildPiece(bundleName, "mm_unicorn_black_statue", "assets");
        UnicornBlackStatue.Name.English("Black Unicorn Statue");
        UnicornBlackStatue.Description.English("A Black Unicorn Statue!");
        UnicornBlackStatue.RequiredItems.Add("DeerMeat", 5, true);
        UnicornBlackStatue.Category.Set("Statues");
        UnicornBlackStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        UnicornBlackStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };
    }

    /// <summary>
    /// Builds two pegasus statues on the same pattern as the horse and unicorn groups.
    /// </summary>
    private static void RegisterPegasusStatues(string bundleName)
    {
        // White Pegasus Statue
        PegasusWhiteStatue = new PieceManager.BuildPiece(bundleName, "mm_pegasus_white_statue", "assets");
        PegasusWhiteStatue.Name.English("White Pegasus Statue");
        PegasusWhiteStatue.Description.English("A White Pegasus Statue!");
        PegasusWhiteStatue.RequiredItems.Add("DeerMeat", 5, true);
        PegasusWhiteStatue.Category.Set("Statues");
        PegasusWhiteStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        PegasusWhiteStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Black Pegasus Statue
        PegasusBlackStatue = new PieceManager.BuildPiece(bundleName, "mm_pegasus_black_statue", "assets");
        PegasusBlackStatue.Name.English("Black Pegasus Statue");
        PegasusBlackStatue.Description.English("A Black Pegasus Statue!");
        PegasusBlackStatue.RequiredItems.Add("DeerMeat", 5, true);
        PegasusBlackStatue.Category.Set("Statues");
        PegasusBlackStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        PegasusBlackStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };
    }

    /// <summary>
    /// Builds five undead horse statues, identical in recipe, category and station to the other
    /// groups.
    /// </summary>
    private static void RegisterUndeadHorseStatues(string bundleName)
    {
        // Undead Fire Horse Statue
        UndeadFireStatue = new PieceManager.BuildPiece(bundleName, "mm_undead_fire_statue", "assets");
        UndeadFireStatue.Name.English("Fire Undead Horse Statue");
        UndeadFireStatue.Description.English("A fire undead horse Statue!");
        UndeadFireStatue.RequiredItems.Add("DeerMeat", 5, true);
        UndeadFireStatue.Category.Set("Statues");
        UndeadFireStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        UndeadFireStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Undead Ice Horse Statue
        UndeadIceStatue = new PieceManager.BuildPiece(bundleName, "mm_undead_ice_statue", "assets");
        UndeadIceStatue.Name.English("Ice Undead Horse Statue");
        UndeadIceStatue.Description.English("An ice undead horse statue!");
        UndeadIceStatue.RequiredItems.Add("DeerMeat", 5, true);
        UndeadIceStatue.Category.Set("Statues");
        UndeadIceStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        UndeadIceStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Undead Toxic Horse Statue
        UndeadToxicStatue = new PieceManager.BuildPiece(bundleName, "mm_undead_toxic_statue", "assets");
        UndeadToxicStatue.Name.English("Toxic undead Horse Statue");
        UndeadToxicStatue.Description.English("A toxic undead horse statue!");
        UndeadToxicStatue.RequiredItems.Add("DeerMeat", 5, true);
        UndeadToxicStatue.Category.Set("Statues");
        UndeadToxicStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        UndeadToxicStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Undead Rotten Horse Statue
        UndeadRottenStatue = new PieceManager.BuildPiece(bundleName, "mm_undead_rotten_statue", "assets");
        UndeadRottenStatue.Name.English("Rotten Undead Horse Statue");
        UndeadRottenStatue.Description.English("A rotten undead horse statue!");
        UndeadRottenStatue.RequiredItems.Add("DeerMeat", 5, true);
        UndeadRottenStatue.Category.Set("Statues");
        UndeadRottenStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        UndeadRottenStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Undead Cosmic Horse Statue
        UndeadCosmicStatue = new PieceManager.BuildPiece(bundleName, "mm_undead_cosmic_statue", "assets");
        UndeadCosmicStatue.Name.English("Cosmic Undead Statue");
        UndeadCosmicStatue.Description.English("A Cosmic Undead Statue!");
        UndeadCosmicStatue.RequiredItems.Add("DeerMeat", 5, true);
        UndeadCosmicStatue.Category.Set("Statues");
        UndeadCosmicStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        UndeadCosmicStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };
    }

    /// <summary>
    /// Builds the largest group, with eight deer statues. Three of them are magic variants whose
    /// ids insert magic before the statue suffix.
    /// </summary>
    private static void RegisterDeerStatues(string bundleName)
    {
        // White Deer Statue
        DeerWhiteStatue = new PieceManager.BuildPiece(bundleName, "mm_deer_white_statue", "assets");
        DeerWhiteStatue.Name.English("White Deer Statue");
        DeerWhiteStatue.Description.English("A White Deer Statue!");
        DeerWhiteStatue.RequiredItems.Add("DeerMeat", 5, true);
        DeerWhiteStatue.Category.Set("Statues");
        DeerWhiteStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DeerWhiteStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Black Deer Statue
        DeerBlackStatue = new PieceManager.BuildPiece(bundleName, "mm_deer_black_statue", "assets");
        DeerBlackStatue.Name.English("Black Deer Statue");
        DeerBlackStatue.Description.English("A Black Deer Statue!");
        DeerBlackStatue.RequiredItems.Add("DeerMeat", 5, true);
        DeerBlackStatue.Category.Set("Statues");
        DeerBlackStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DeerBlackStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Red Deer Statue
        DeerRedStatue = new PieceManager.BuildPiece(bundleName, "mm_deer_red_statue", "assets");
        DeerRedStatue.Name.English("Red Deer Statue");
        DeerRedStatue.Description.English("A Red Deer Statue!");
        DeerRedStatue.RequiredItems.Add("DeerMeat", 5, true);
        DeerRedStatue.Category.Set("Statues");
        DeerRedStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DeerRedStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Brown Deer Statue
        DeerBrownStatue = new PieceManager.BuildPiece(bundleName, "mm_deer_brown_statue", "assets");
        DeerBrownStatue.Name.English("Brown Deer Statue");
        DeerBrownStatue.Description.English("A Brown Deer Statue!");
        DeerBrownStatue.RequiredItems.Add("DeerMeat", 5, true);
        DeerBrownStatue.Category.Set("Statues");
        DeerBrownStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DeerBrownStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // White Magic Deer Statue
        DeerWhiteMagicStatue = new PieceManager.BuildPiece(bundleName, "mm_deer_white_magic_statue", "assets");
        DeerWhiteMagicStatue.Name.English("White Magic Deer Statue");
        DeerWhiteMagicStatue.Description.English("A White Magic Deer Statue!");
        DeerWhiteMagicStatue.RequiredItems.Add("DeerMeat", 5, true);
        DeerWhiteMagicStatue.Category.Set("Statues");
        DeerWhiteMagicStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DeerWhiteMagicStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Black Magic Deer Statue
        DeerBlackMagicStatue = new PieceManager.BuildPiece(bundleName, "mm_deer_black_magic_statue", "assets");
        DeerBlackMagicStatue.Name.English("Black Magic Deer Statue");
        DeerBlackMagicStatue.Description.English("A Black Magic Deer Statue!");
        DeerBlackMagicStatue.RequiredItems.Add("DeerMeat", 5, true);
        DeerBlackMagicStatue.Category.Set("Statues");
        DeerBlackMagicStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DeerBlackMagicStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Red Magic Deer Statue
        DeerRedMagicStatue = new PieceManager.BuildPiece(bundleName, "mm_deer_red_magic_statue", "assets");
        DeerRedMagicStatue.Name.English("Red Magic Deer Statue");
        DeerRedMagicStatue.Description.English("A Red Magic Deer Statue!");
        DeerRedMagicStatue.RequiredItems.Add("DeerMeat", 5, true);
        DeerRedMagicStatue.Category.Set("Statues");
        DeerRedMagicStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DeerRedMagicStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Cosmic Deer Statue
        DeerCosmicStatue = new PieceManager.BuildPiece(bundleName, "mm_deer_cosmic_statue", "assets");
        DeerCosmicStatue.Name.English("Cosmic Deer Statue");
        DeerCosmicStatue.Description.English("A Cosmic Deer Statue!");
        DeerCosmicStatue.RequiredItems.Add("DeerMeat", 5, true);
        DeerCosmicStatue.Category.Set("Statues");
        DeerCosmicStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DeerCosmicStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };
    }

    /// <summary>
    /// Builds six wolf statues on the shared pattern.
    /// </summary>
    private static void RegisterWolfStatues(string bundleName)
    {
        // White Wolf Statue
        WolfWhiteStatue = new PieceManager.BuildPiece(bundleName, "mm_wolf_white_statue", "assets");
        WolfWhiteStatue.Name.English("White Wolf Statue");
        WolfWhiteStatue.Description.English("A White Wolf Statue!");
        WolfWhiteStatue.RequiredItems.Add("DeerMeat", 5, true);
        WolfWhiteStatue.Category.Set("Statues");
        WolfWhiteStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        WolfWhiteStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Black Wolf Statue
        WolfBlackStatue = new PieceManager.BuildPiece(bundleName, "mm_wolf_black_statue", "assets");
        WolfBlackStatue.Name.English("Black Wolf Statue");
        WolfBlackStatue.Description.English("A Black Wolf Statue!");
        WolfBlackStatue.RequiredItems.Add("DeerMeat", 5, true);
        WolfBlackStatue.Category.Set("Statues");
        WolfBlackStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        WolfBlackStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Gray Wolf Statue
        WolfGrayStatue = new PieceManager.BuildPiece(bundleName, "mm_wolf_gray_statue", "assets");
        WolfGrayStatue.Name.English("Gray Wolf Statue");
        WolfGrayStatue.Description.English("A Gray Wolf Statue!");
        WolfGrayStatue.RequiredItems.Add("DeerMeat", 5, true);
        WolfGrayStatue.Category.Set("Statues");
        WolfGrayStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        WolfGrayStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Timber Wolf Statue
        WolfTimberStatue = new PieceManager.BuildPiece(bundleName, "mm_wolf_timber_statue", "assets");
        WolfTimberStatue.Name.English("Timber Wolf Statue");
        WolfTimberStatue.Description.English("A Timber Wolf Statue!");
        WolfTimberStatue.RequiredItems.Add("DeerMeat", 5, true);
        WolfTimberStatue.Category.Set("Statues");
        WolfTimberStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        WolfTimberStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Star Wolf Statue
        WolfStarStatue = new PieceManager.BuildPiece(bundleName, "mm_wolf_star_statue", "assets");
        WolfStarStatue.Name.English("Star Wolf Statue");
        WolfStarStatue.Description.English("A Star Wolf Statue!");
        WolfStarStatue.RequiredItems.Add("DeerMeat", 5, true);
        WolfStarStatue.Category.Set("Statues");
        WolfStarStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        WolfStarStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Cosmic Wolf Statue
        WolfCosmicStatue = new PieceManager.BuildPiece(bundleName, "mm_wolf_cosmic_statue", "assets");
        WolfCosmicStatue.Name.English("Cosmic Wolf Statue");
        WolfCosmicStatue.Description.English("A Cosmic Wolf Statue!");
        WolfCosmicStatue.RequiredItems.Add("DeerMeat", 5, true);
        WolfCosmicStatue.Category.Set("Statues");
        WolfCosmicStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        WolfCosmicStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };
    }

    /// <summary>
    /// Builds five dragon statues on the shared pattern.
    /// </summary>
    private static void RegisterDragonStatues(string bundleName)
    {
        // Red Dragon Statue
        DragonRedStatue = new PieceManager.BuildPiece(bundleName, "mm_dragon_red_statue", "assets");
        DragonRedStatue.Name.English("Red Dragon Statue");
        DragonRedStatue.Description.English("A Red Dragon Statue!");
        DragonRedStatue.RequiredItems.Add("DeerMeat", 5, true);
        DragonRedStatue.Category.Set("Statues");
        DragonRedStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DragonRedStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Green Dragon Statue
        DragonGreenStatue = new PieceManager.BuildPiece(bundleName, "mm_dragon_green_statue", "assets");
        DragonGreenStatue.Name.English("Green Dragon Statue");
        DragonGreenStatue.Description.English("A Green Dragon Statue!");
        DragonGreenStatue.RequiredItems.Add("DeerMeat", 5, true);
        DragonGreenStatue.Category.Set("Statues");
        DragonGreenStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DragonGreenStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Brown Dragon Statue
        DragonBrownStatue = new PieceManager.BuildPiece(bundleName, "mm_dragon_brown_statue", "assets");
        DragonBrownStatue.Name.English("Brown Dragon Statue");
        DragonBrownStatue.Description.English("A Brown Dragon Statue!");
        DragonBrownStatue.RequiredItems.Add("DeerMeat", 5, true);
        DragonBrownStatue.Category.Set("Statues");
        DragonBrownStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DragonBrownStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Black Dragon Statue
        DragonBlackStatue = new PieceManager.BuildPiece(bundleName, "mm_dragon_black_statue", "assets");
        DragonBlackStatue.Name.English("Black Dragon Statue");
        DragonBlackStatue.Description.English("A Black Dragon Statue!");
        DragonBlackStatue.RequiredItems.Add("DeerMeat", 5, true);
        DragonBlackStatue.Category.Set("Statues");
        DragonBlackStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DragonBlackStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Cosmic Dragon Statue
        DragonCosmicStatue = new PieceManager.BuildPiece(bundleName, "mm_dragon_cosmic_statue", "assets");
        DragonCosmicStatue.Name.English("Cosmic Dragon Statue");
        DragonCosmicStatue.Description.English("A Cosmic Dragon Statue!");
        DragonCosmicStatue.RequiredItems.Add("DeerMeat", 5, true);
        DragonCosmicStatue.Category.Set("Statues");
        DragonCosmicStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        DragonCosmicStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };
    }

    /// <summary>
    /// Builds six raven statues. The two-colour variants use run-together ids such as
    /// mm_raven_blackwhite_statue.
    /// </summary>
    private static void RegisterRavenStatues(string bundleName)
    {
        // White Raven Statue
        RavenWhiteStatue = new PieceManager.BuildPiece(bundleName, "mm_raven_white_statue", "assets");
        RavenWhiteStatue.Name.English("White Raven Statue");
        RavenWhiteStatue.Description.English("A White Raven Statue!");
        RavenWhiteStatue.RequiredItems.Add("DeerMeat", 5, true);
        RavenWhiteStatue.Category.Set("Statues");
        RavenWhiteStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        RavenWhiteStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Black Raven Statue
        RavenBlackStatue = new PieceManager.BuildPiece(bundleName, "mm_raven_black_statue", "assets");
        RavenBlackStatue.Name.English("Black Raven Statue");
        RavenBlackStatue.Description.English("A Black Raven Statue!");
        RavenBlackStatue.RequiredItems.Add("DeerMeat", 5, true);
        RavenBlackStatue.Category.Set("Statues");
        RavenBlackStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        RavenBlackStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Black White Raven Statue
        RavenBlackWhiteStatue = new PieceManager.BuildPiece(bundleName, "mm_raven_blackwhite_statue", "assets");
        RavenBlackWhiteStatue.Name.English("BlackWhite Raven Statue");
        RavenBlackWhiteStatue.Description.English("A BlackWhite Raven Statue!");
        RavenBlackWhiteStatue.RequiredItems.Add("DeerMeat", 5, true);
        RavenBlackWhiteStatue.Category.Set("Statues");
        RavenBlackWhiteStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        RavenBlackWhiteStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Black Yellow Raven Statue
        RavenBlackYellowStatue = new PieceManager.BuildPiece(bundleName, "mm_raven_blackyellow_statue", "assets");
        RavenBlackYellowStatue.Name.English("BlackYellow Raven Statue");
        RavenBlackYellowStatue.Description.English("A BlackYellow Raven Statue!");
        RavenBlackYellowStatue.RequiredItems.Add("DeerMeat", 5, true);
        RavenBlackYellowStatue.Category.Set("Statues");
        RavenBlackYellowStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        RavenBlackYellowStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Gray Raven Statue
        RavenGrayStatue = new PieceManager.BuildPiece(bundleName, "mm_raven_gray_statue", "assets");
        RavenGrayStatue.Name.English("Gray Raven Statue");
        RavenGrayStatue.Description.English("A Gray Raven Statue!");
        RavenGrayStatue.RequiredItems.Add("DeerMeat", 5, true);
        RavenGrayStatue.Category.Set("Statues");
        RavenGrayStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        RavenGrayStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };

        // Cosmic Raven Statue
        RavenCosmicStatue = new PieceManager.BuildPiece(bundleName, "mm_raven_cosmic_statue", "assets");
        RavenCosmicStatue.Name.English("Cosmic Raven Statue");
        RavenCosmicStatue.Description.English("A Cosmic Raven Statue!");
        RavenCosmicStatue.RequiredItems.Add("DeerMeat", 5, true);
        RavenCosmicStatue.Category.Set("Statues");
        RavenCosmicStatue.Crafting.Set(PieceManager.CraftingTable.Workbench);
        RavenCosmicStatue.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = false };
    }
    
    /// <summary>
    ///     Registers all pieces with YAML configuration loaded BEFORE registration
    /// </summary>
    private static void RegisterAllPiecesWithYaml()
    {
        // Collect all pieces
        RegisterPiecesWithYaml(
            // Horse Statues
            HorseWhiteStatue, HorseBlackStatue, HorseGrayStatue, HorseBrownStatue,
            HorsePalominoStatue, HorseCosmicStatue,
            
            // Unicorn Statues
            UnicornWhiteStatue, UnicornBlackStatue,
            
            // Pegasus Statues
            PegasusWhiteStatue, PegasusBlackStatue,
            
            // Undead Horse Statues
            UndeadFireStatue, UndeadIceStatue, UndeadToxicStatue, 
            UndeadRottenStatue, UndeadCosmicStatue,
            
            // Deer Statues
            DeerWhiteStatue, DeerBlackStatue, DeerRedStatue, DeerBrownStatue,
            DeerWhiteMagicStatue, DeerBlackMagicStatue, DeerRedMagicStatue, DeerCosmicStatue,
            
            // Wolf Statues
            WolfWhiteStatue, WolfBlackStatue, WolfGrayStatue, WolfTimberStatue,
            WolfStarStatue, WolfCosmicStatue,
            
            // Dragon Statues
            DragonRedStatue, DragonGreenStatue, DragonBrownStatue, 
            DragonBlackStatue, DragonCosmicStatue,
            
            // Raven Statues
            RavenWhiteStatue, RavenBlackStatue, RavenBlackWhiteStatue, 
            RavenBlackYellowStatue, RavenGrayStatue, RavenCosmicStatue
        );
        
        // Generate any missing YAML files and save all configs
        YAML.Piece.FinalizeAndSave();
        
        // CRITICAL: Reload static configs and apply to all pieces
        YAML.Piece.ReloadAndApply();
    }
    
    /// <summary>
    ///     Registers pieces using the static YAML configuration system
    /// </summary>
    private static void RegisterPiecesWithYaml(params PieceManager.BuildPiece[] pieces)
    {
        // Walks the array in argument order, so pieces reach YAML.Piece.RegisterPiece in the order
        // that RegisterAllPiecesWithYaml lists them. Each piece gets its own freshly extracted
        // PieceConfig, never a shared instance.
        foreach (var buildPiece in pieces)
        {
            // A null entry, such as a property whose group method never ran, is skipped without an
            // error, and that piece gets no YAML registration at all.
            if (buildPiece == null) continue;
            
            // Extract current PieceManager config
            var pieceConfig = ExtractPieceConfig(buildPiece);
            
            // Use static YAML system to register piece (this will load existing YAML or create new one)
            YAML.Piece.RegisterPiece(buildPiece, pieceConfig);
        }
    }
    
    /// <summary>
    ///     Extracts configuration from a PieceManager BuildPiece
    /// </summary>
    private static YAML.PieceConfig ExtractPieceConfig(PieceManager.BuildPiece piece)
    {
        // Starts a new config on every call and fills it only from what the piece and its prefab
        // hold at this moment. Fields whose source component is missing keep their defaults, and
        // MergeConfigs treats those left null as unset.
        var config = new YAML.PieceConfig
        {
            // Basic piece configuration
            AdminOnly = piece.SpecialProperties.AdminOnly
        };
        
        // Extract values from the prefab's Piece component
        global::Piece pieceComponent = piece.Prefab?.GetComponent<global::Piece>();
        // If the prefab is missing or has no Piece component, Name, Description and Comfort are
        // not written.
        if (pieceComponent != null)
        {
            config.Name = pieceComponent.m_name;
            config.Description = pieceComponent.m_description;
            // Comfort of zero or less is not written, so only prefabs that give comfort carry a
            // value. For example, m_comfort 2 becomes Comfort 2, while m_comfort 0 leaves the
            // field unset.
            if (pieceComponent.m_comfort > 0)
                config.Comfort = pieceComponent.m_comfort;
        }
        
        // Health from WearNTear component
        var wearNTear = piece.Prefab?.GetComponent<WearNTear>();
        // All durability fields come from WearNTear. A prefab without it leaves Health, material,
        // wear flags, supports, tool tier and DamageModifiers unset, and DamageModifiers then
        // stays null rather than empty.
        if (wearNTear != null)
        {
            // Copies the prefab's raw m_health, so the default YAML records the prefab's own
            // durability rather than a value chosen in this file.
            config.Health = wearNTear.m_health;
            // Stored as the enum member's name, so the YAML holds text rather than a number.
            config.MaterialType = wearNTear.m_materialType.ToString();
            config.NoRoofWear = wearNTear.m_noRoofWear;
            config.NoSupportWear = wearNTear.m_noSupportWear;
            config.AshDamageImmune = wearNTear.m_ashDamageImmune;
            config.AshDamageResist = wearNTear.m_ashDamageResist;
            config.Burnable = wearNTear.m_burnable;
            config.Supports = wearNTear.m_supports;
            // Supports and MinToolTier are copied as they are, with no range check here.
            config.MinToolTier = wearNTear.m_minToolTier;
            
            // Damage modifiers
            config.DamageModifiers = new System.Collections.Generic.Dictionary<string, string>();
            // Only modifiers that differ from Normal are written, each keyed by a capitalised
            // damage type. A prefab whose ten modifiers are all Normal yields an empty dictionary,
            // and one with only m_fire changed yields a single Fire entry holding that enum name.
            if (wearNTear.m_damages.m_blunt != HitData.DamageModifier.Normal)
                config.DamageModifiers["Blunt"] = wearNTear.m_damages.m_blunt.ToString();
            if (wearNTear.m_damages.m_slash != HitData.DamageModifier.Normal)
                config.DamageModifiers["Slash"] = wearNTear.m_damages.m_slash.ToString();
            if (wearNTear.m_damages.m_pierce != HitData.DamageModifier.Normal)
                config.DamageModifiers["Pierce"] = wearNTear.m_damages.m_pierce.ToString();
            if (wearNTear.m_damages.m_chop != HitData.DamageModifier.Normal)
                config.DamageModifiers["Chop"] = wearNTear.m_damages.m_chop.ToString();
            if (wearNTear.m_damages.m_pickaxe != HitData.DamageModifier.Normal)
                config.DamageModifiers["Pickaxe"] = wearNTear.m_damages.m_pickaxe.ToString();
            if (wearNTear.m_damages.m_fire != HitData.DamageModifier.Normal)
                config.DamageModifiers["Fire"] = wearNTear.m_damages.m_fire.ToString();
            if (wearNTear.m_damages.m_frost != HitData.DamageModifier.Normal)
                config.DamageModifiers["Frost"] = wearNTear.m_damages.m_frost.ToString();
            if (wearNTear.m_damages.m_lightning != HitData.DamageModifier.Normal)
                config.DamageModifiers["Lightning"] = wearNTear.m_damages.m_lightning.ToString();
            if (wearNTear.m_damages.m_poison != HitData.DamageModifier.Normal)
                config.DamageModifiers["Poison"] = wearNTear.m_damages.m_poison.ToString();
            // Spirit is the last of the ten damage types read here; a damage type not checked in
            // this list never appears in DamageModifiers.
            if (wearNTear.m_damages.m_spirit != HitData.DamageModifier.Normal)
                config.DamageModifiers["Spirit"] = wearNTear.m_damages.m_spirit.ToString();
        }
        
        // Crafting station
        if (piece.Crafting.Stations.Count > 0)
        {
            // Only the first station is recorded; any further stations the piece lists are not
            // written to the config.
            var station = piece.Crafting.Stations.First();
            // A Custom table with an empty custom name falls to the else branch. That branch still
            // writes Custom through ToString but leaves CustomCraftingStation unset.
            if (station.Table == PieceManager.CraftingTable.Custom && !string.IsNullOrEmpty(station.custom))
            {
                // The pair of Custom and the station's own name lets a named custom station be
                // kept in the config.
                config.CraftingStation = "Custom";
                config.CustomCraftingStation = station.custom;
            }
            else
            {
                // Writes the enum name as text; for example, PieceManager.CraftingTable.Workbench
                // becomes Workbench.
                config.CraftingStation = station.Table.ToString();
            }
        }
        
        // Required items
        config.RequiredItems = new System.Collections.Generic.Dictionary<string, int>();
        // Requirements are copied by item name through the indexer, so if two requirements name
        // the same item, only the later amount is kept. A piece with no requirements gets an empty
        // dictionary, never null.
        foreach (var req in piece.RequiredItems.Requirements)
        {
            config.RequiredItems[req.itemName] = req.amount;
        }
        
        // Category
        if (piece.Category.Category == PieceManager.BuildPieceCategory.Custom)
        {
            // A Custom category keeps its name in CustomCategory next to the literal Custom. Any
            // other category is written as its enum name, and CustomCategory is left unset.
            config.Category = "Custom";
            config.CustomCategory = piece.Category.custom;
        }
        else
        {
            config.Category = piece.Category.Category.ToString();
        }
        
        // Tools
        if (piece.Tool?.Tools != null && piece.Tool.Tools.Count > 0)
            config.Tools = string.Join(", ", piece.Tool.Tools);
        else 
            config.Tools = "Hammer"; // Default
            
        // Station extension settings
        var stationExtension = piece.Prefab?.GetComponent<StationExtension>();
        // Only prefabs with a StationExtension get ExtendsStation and MaxStationDistance; for all
        // others both stay unset.
        if (stationExtension != null)
        {
            // When the extension names no station, only MaxStationDistance is written.
            if (stationExtension.m_craftingStation != null)
            {
                // Get the crafting station prefab name and map it to a table name
                string stationName = stationExtension.m_craftingStation.name;
                // Turns the prefab name back into a table name. For example, a station named forge
                // maps to Forge, while an unrecognised name maps to Custom.
                string mappedStation = GetCraftingTableFromPrefab(stationName);
                if (mappedStation == "Custom")
                {
                    // For custom stations, store "Custom" and the prefab name
                    config.ExtendsStation = "Custom";
                    // Keeps the raw prefab name so a custom station can be told apart from the
                    // built-in tables.
                    config.CustomExtendStation = stationExtension.m_craftingStation.name;
                }
                else
                {
                    config.ExtendsStation = mappedStation;
                }
            }
            // Copied whether or not the extension names a station.
            config.MaxStationDistance = stationExtension.m_maxStationDistance;
        }
        
        // Nothing here keeps the object. RegisterPiecesWithYaml hands it to
        // YAML.Piece.RegisterPiece, and RefreshConfigsFromPrefabs merges it into an existing
        // config.
        return config;
    }
    
    /// <summary>
    ///     Maps crafting station prefab names back to enum values
    /// </summary>
    private static string GetCraftingTableFromPrefab(string prefabName)
    {
        // Exact, case-sensitive match on seven known prefab names. Any other name, including a
        // differently cased one, falls through to Custom.
        return prefabName switch
        {
            "piece_workbench" => "Workbench",
            "forge" => "Forge",
            "piece_cauldron" => "Cauldron",
            "piece_artisanstation" => "ArtisanTable",
            "piece_stonecutter" => "StoneCutter",
            "piece_magetable" => "MageTable",
            "blackforge" => "BlackForge",
            _ => "Custom"
        };
    }
    
    /// <summary>
    ///     Refreshes all piece configurations from PieceManager.cs defaults
    ///     This syncs existing YAML configs with code changes
    /// </summary>
    public static void RefreshConfigsFromPrefabs()
    {
        // Reflection collects every public static property of this class, and only those typed as
        // BuildPiece are used below, so each new statue property joins this refresh without
        // further changes here.
        var properties = typeof(Piece).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
        
        foreach (var property in properties)
        {
            // Uses an exact type comparison, so a property declared with any other type is
            // ignored.
            if (property.PropertyType == typeof(PieceManager.BuildPiece))
            {
                // A static property takes a null target. The as-cast gives null for an unset
                // property, and the next line skips that case along with pieces that have no
                // Prefab.
                var buildPiece = property.GetValue(null, null) as PieceManager.BuildPiece;
                if (buildPiece?.Prefab == null) continue;
                
                // Get the prefab name and find matching YAML piece
                string prefabName = buildPiece.Prefab.name;
                // Looks up configs by the prefab's Unity object name, so this refresh only reaches
                // pieces whose config is stored under that name.
                YAML.PieceConfig existingConfig = YAML.Piece.GetConfig(prefabName);
                
                // Pieces without an existing config are skipped. This method never creates a
                // config; it only fills gaps in configs that already exist.
                if (existingConfig == null) continue;
                
                // Extract fresh config from existing piece
                YAML.PieceConfig newConfig = ExtractPieceConfig(buildPiece);
                
                // Merge new config with existing, preserving user customizations where safe
                MergeConfigs(existingConfig, newConfig);
            }
        }
        
        // Save all updated configurations
        YAML.Piece.FinalizeAndSave();
    }
    
    /// <summary>
    ///     Merges prefab config with existing config, preserving non-null existing values
    /// </summary>
    private static void MergeConfigs(YAML.PieceConfig existing, YAML.PieceConfig prefab)
    {
        // Only update properties that are null in the existing config
        existing.AdminOnly ??= prefab.AdminOnly;
        // Each ??= assigns only when the existing value is null, so any value already present,
        // even false or 0, is kept. A Comfort left null because the prefab gave none stays null,
        // since the fresh config has none either.
        existing.Comfort ??= prefab.Comfort;
        existing.Health ??= prefab.Health;
        
        // Dictionaries are taken whole, and only when the existing one is missing. An existing
        // DamageModifiers dictionary is not merged key by key, so new non-Normal modifiers on the
        // prefab do not reach it. The prefab's dictionary object itself is assigned, not copied.
        if (existing.DamageModifiers == null && prefab.DamageModifiers != null)
            existing.DamageModifiers = prefab.DamageModifiers;
            
        existing.MaterialType ??= prefab.MaterialType;
        existing.NoRoofWear ??= prefab.NoRoofWear;
        existing.NoSupportWear ??= prefab.NoSupportWear;
        existing.AshDamageImmune ??= prefab.AshDamageImmune;
        existing.AshDamageResist ??= prefab.AshDamageResist;
        existing.Burnable ??= prefab.Burnable;
        existing.Supports ??= prefab.Supports;
        existing.MinToolTier ??= prefab.MinToolTier;
        // Tools is never null in a fresh config, because ExtractPieceConfig falls back to Hammer,
        // so after the merge every config has a Tools value.
        existing.Tools ??= prefab.Tools;
        // Category and CraftingStation are filled separately from their Custom companions. An
        // existing Category of Custom with a null CustomCategory takes the prefab's
        // CustomCategory, which may itself be null.
        existing.Category ??= prefab.Category;
        existing.CustomCategory ??= prefab.CustomCategory;
        existing.CraftingStation ??= prefab.CraftingStation;
        existing.CustomCraftingStation ??= prefab.CustomCraftingStation;
        
        // Like DamageModifiers, RequiredItems is replaced only when absent. Because
        // ExtractPieceConfig always builds this dictionary, an existing config without one ends up
        // with the prefab's full list.
        if (existing.RequiredItems == null && prefab.RequiredItems != null)
            existing.RequiredItems = prefab.RequiredItems;
            
        existing.ExtendsStation ??= prefab.ExtendsStation;
        existing.CustomExtendStation ??= prefab.CustomExtendStation;
        // Name and Description are not among the merged fields, so this refresh leaves whatever
        // the existing config holds for them.
        existing.MaxStationDistance ??= prefab.MaxStationDistance;
    }
}

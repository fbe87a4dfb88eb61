/*
 * Sorts creature prefab names into display categories. GetCategory handles this mod's prefabs with
 * case-insensitive substring tests, and GetVanillaCategory handles the base game's with
 * case-sensitive exact names and a few substrings. Both test in a fixed order and return the first
 * match, and the two arrays give the order in which those category names are listed.
 */
namespace MagicalMounts.YAML.Utils
{   
    /// <summary>
    /// CategoryOrder holds each name GetCategory can return. CategoryOrderWithVanilla holds those
    /// plus each name GetVanillaCategory can return, with Other last in both.
    /// </summary>
    public static class Category
    {
        // Category ordering for categories
        public static readonly string[] CategoryOrder = new[]
        {           
            "Horses",
            "Unicorns",
            "Pegasus",
            "Deer",
            "Undead",
            "Wolves",
            "Ravens",
            "Dragons",
            "Other"
        };

        // Category ordering with Vanilla Categories
        public static readonly string[] CategoryOrderWithVanilla = new[]
        {
            // MagicalMounts Categories
            "Horses",
            "Unicorns",
            "Pegasus",
            "Deer",
            "Undead",
            "Wolves",
            "Ravens",
            "Dragons",
            
            // Vanilla Categories by Biome (ALL Vanilla goes here)
            "Vanilla - Passive Creatures",
            "Vanilla - Meadows",
            "Vanilla - Black Forest",
            "Vanilla - Swamp",
            "Vanilla - Mountain",
            "Vanilla - Plains",
            "Vanilla - Mistlands",
            "Vanilla - Ashlands",
            "Vanilla - Ocean",
            "Vanilla - Mini Bosses",
            "Vanilla - Bosses",
            "Vanilla - Other",
            
            "Other"
        };

        public static string GetCategory(string prefabName)
        {
            // Lowercasing makes every test below case-insensitive.
            string lowerName = prefabName.ToLower();

            // The undead exclusion sends a name that holds both words to Undead. Example:
            // "mm_horse_white_wild" is Horses, while "mm_unicorn_white_mount" fails this test and
            // lands in Unicorns.
            if (lowerName.Contains("horse") && !lowerName.Contains("undead"))
                return "Horses";
            if (lowerName.Contains("unicorn"))
                return "Unicorns";
            if (lowerName.Contains("pegasus"))
                return "Pegasus";
            if (lowerName.Contains("deer"))
                return "Deer";
            if (lowerName.Contains("undead"))
                return "Undead";
            if (lowerName.Contains("wolf"))
                return "Wolves";
            if (lowerName.Contains("raven"))
                return "Ravens";
            // This test needs the mm_ prefix, so the base game's Dragon, lowercased to "dragon",
            // falls through to Other.
            if (lowerName.Contains("dragon") && lowerName.StartsWith("mm_"))
                return "Dragons";

            return "Other";
        }

        /// <summary>
        /// Bosses and mini bosses are tested first because later substring tests would otherwise
        /// claim them: SeekerQueen contains Seeker, GoblinShaman_Hildir contains Goblin and
        /// Charred_Melee_Dyrnwyn contains Charred. The swamp Blob test excludes BlobTar and
        /// BlobLava so they reach Plains and Ashlands. Comparisons are case-sensitive, so "boar"
        /// does not match Boar.
        /// </summary>
        public static string GetVanillaCategory(string prefabName)
        {
            // ===== BIOME 7: BOSSES (check first - highest priority) =====
            if (prefabName == "Eikthyr" || prefabName == "gd_king" || prefabName == "Bonemass" || 
                prefabName == "Dragon" || prefabName == "GoblinKing" || prefabName == "SeekerQueen" || 
                prefabName == "Fader")
                return "Vanilla - Bosses";
            
            // ===== BIOME 6: MINI BOSSES (check before regular creatures) =====
            if (prefabName == "Skeleton_Hildir" || prefabName == "Fenring_Cultist_Hildir" || 
                prefabName == "GoblinBruteBros" || prefabName == "GoblinShaman_Hildir" || 
                prefabName == "GoblinBrute_Hildir" || prefabName == "Charred_Melee_Dyrnwyn")
                return "Vanilla - Mini Bosses";
            
            // ===== PASSIVE CREATURES (cross-biome) =====
            if (prefabName == "Hen")
                return "Vanilla - Passive Creatures";
            
            // ===== BIOME 1: MEADOWS =====
            if (prefabName == "Boar" || prefabName == "Neck" || prefabName == "Greyling")
                return "Vanilla - Meadows";
            
            // ===== BIOME 2: BLACK FOREST =====
            if (prefabName.Contains("Greydwarf") || prefabName == "Troll" || prefabName == "Skeleton" || 
                prefabName == "Ghost" || prefabName == "TentaRoot" || prefabName == "Bjorn" || 
                prefabName == "Skeleton_Poison")
                return "Vanilla - Black Forest";
            
            // ===== BIOME 3: SWAMP =====
            if (prefabName == "Abomination" || (prefabName.Contains("Blob") && prefabName != "BlobTar" && prefabName != "BlobLava") || prefabName.Contains("Draugr") || 
                prefabName == "Leech" || prefabName == "Surtling" || prefabName == "Wraith" || 
                prefabName == "BogWitchKvastur")
                return "Vanilla - Swamp";
            
            // ===== BIOME 4: MOUNTAIN =====
            if (prefabName == "Wolf" || prefabName == "Hatchling" || prefabName == "Fenring" || 
                prefabName == "StoneGolem" || prefabName == "Bat" || prefabName == "Ulv" || 
                prefabName == "Fenring_Cultist")
                return "Vanilla - Mountain";
            
            // ===== BIOME 5: PLAINS =====
            if (prefabName == "Deathsquito" || prefabName.Contains("Goblin") || prefabName == "BlobTar" || 
                prefabName == "Lox")
                return "Vanilla - Plains";
            
            // ===== BIOME 9: MISTLANDS =====
            if (prefabName.Contains("Seeker") || prefabName == "Tick" || prefabName == "Gjall" || 
                prefabName.Contains("Dverger"))
                return "Vanilla - Mistlands";
            
            // ===== BIOME 10: ASHLANDS =====
            if (prefabName.Contains("Charred") || prefabName == "FallenValkyrie" || 
                prefabName == "BonemawSerpent" || prefabName == "Volture" || prefabName == "Morgen" || 
                prefabName == "BlobLava" || prefabName == "Asksvin")
                return "Vanilla - Ashlands";
            
            // ===== BIOME 11: OCEAN =====
            if (prefabName == "Serpent")
                return "Vanilla - Ocean";
            
            // Any name that matched nothing above ends here, including this mod's prefabs and
            // vanilla names with different casing.
            return "Vanilla - Other";
        }
    }
}

/*
 * Lists creature prefab names in twelve public static arrays grouped by kind, with wild names
 * ending in "_wild" and mounted names in "_mount". GetAllPrefabs merges all twelve into one array.
 * The wild unicorn list also holds the two wild pegasus names, which Flight registers flight
 * settings for too.
 */
using System.Linq;

namespace MagicalMounts.Registration
{
    public static class Footstep
    {
        /// <summary>
        /// Only the array references are readonly; the elements can still be reassigned, and such
        /// changes show up in later GetAllPrefabs results.
        /// </summary>
        public static readonly string[] WildHorsePrefabs = { "mm_horse_white_wild", "mm_horse_black_wild", "mm_horse_gray_wild", "mm_horse_brown_wild", "mm_horse_palomino_wild", "mm_horse_cosmic_wild" };
        public static readonly string[] WildUnicornPrefabs = { "mm_unicorn_white_wild", "mm_unicorn_black_wild", "mm_pegasus_white_wild", "mm_pegasus_black_wild" };
        public static readonly string[] WildUndeadPrefabs = { "mm_undead_fire_wild", "mm_undead_ice_wild", "mm_undead_toxic_wild", "mm_undead_rotten_wild", "mm_undead_cosmic_wild" };
        public static readonly string[] WildDeerPrefabs = { "mm_deer_white_wild", "mm_deer_black_wild", "mm_deer_brown_wild", "mm_deer_red_wild", "mm_deer_white_magic_wild", "mm_deer_black_magic_wild", "mm_deer_red_magic_wild", "mm_deer_cosmic_wild" };
        public static readonly string[] WildWolfPrefabs = { "mm_wolf_white_wild", "mm_wolf_black_wild", "mm_wolf_gray_wild", "mm_wolf_timber_wild", "mm_wolf_star_wild", "mm_wolf_cosmic_wild" };
        public static readonly string[] WildDragonPrefabs = { "mm_dragon_red_wild", "mm_dragon_black_wild", "mm_dragon_green_wild", "mm_dragon_brown_wild", "mm_dragon_cosmic_wild" };

        public static readonly string[] MountedHorsePrefabs = { "mm_horse_white_mount", "mm_horse_black_mount", "mm_horse_gray_mount", "mm_horse_brown_mount", "mm_horse_palomino_mount", "mm_horse_cosmic_mount" };
        public static readonly string[] MountedUndeadPrefabs = { "mm_undead_fire_mount", "mm_undead_ice_mount", "mm_undead_toxic_mount", "mm_undead_rotten_mount", "mm_undead_cosmic_mount" };
        public static readonly string[] MountedDeerPrefabs = { "mm_deer_white_mount", "mm_deer_black_mount", "mm_deer_brown_mount", "mm_deer_red_mount", "mm_deer_white_magic_mount", "mm_deer_black_magic_mount", "mm_deer_red_magic_mount", "mm_deer_cosmic_mount" };
        public static readonly string[] MountedWolfPrefabs = { "mm_wolf_white_mount", "mm_wolf_black_mount", "mm_wolf_gray_mount", "mm_wolf_timber_mount", "mm_wolf_star_mount", "mm_wolf_cosmic_mount" };
        /// <summary>
        /// Ravens appear only as mounted names here, matching the raven keys in Flight.
        /// </summary>
        public static readonly string[] MountedRavenPrefabs = { "mm_raven_white_mount", "mm_raven_black_mount", "mm_raven_gray_mount", "mm_raven_blackwhite_mount", "mm_raven_blackyellow_mount", "mm_raven_cosmic_mount" };
        public static readonly string[] MountedDragonPrefabs = { "mm_dragon_red_mount", "mm_dragon_black_mount", "mm_dragon_green_mount", "mm_dragon_brown_mount", "mm_dragon_cosmic_mount" };

        /// <summary>
        /// Chains Concat in declaration order, wild groups first and then mounted, giving 34 plus
        /// 36, or 70 names. Concat keeps duplicates, so a name placed in two arrays would appear
        /// twice.
        /// </summary>
        public static string[] GetAllPrefabs()
        {
            // ToArray copies the names into a new array on each call, so a caller can change the
            // result without touching these fields.
            return WildHorsePrefabs
                .Concat(WildUnicornPrefabs)
                .Concat(WildUndeadPrefabs)
                .Concat(WildDeerPrefabs)
                .Concat(WildWolfPrefabs)
                .Concat(WildDragonPrefabs)
                .Concat(MountedHorsePrefabs)
                .Concat(MountedUndeadPrefabs)
                .Concat(MountedDeerPrefabs)
                .Concat(MountedWolfPrefabs)
                .Concat(MountedRavenPrefabs)
                .Concat(MountedDragonPrefabs)
                .ToArray();
        }
    }
}

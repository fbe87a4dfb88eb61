/*
 * Registers a riding animation and a combat animation for each creature prefab listed here, once
 * for its wild form and once for its mount form, then runs the saddle YAML step. RegisterAll
 * drives the sequence: the wild pass, the mount pass, then YAML.Saddle.FinalizeAndSave followed by
 * ReloadAndApply. Both passes cover the same 40 variants across eight creature groups and differ
 * only in the _wild or _mount suffix, so each pass makes 40 Riding and 40 Combat calls. The class
 * has no fields; every registration goes straight to the static Riding, Combat and YAML.Saddle
 * members.
 */
using MagicalMounts.Patches.Creature.Animation;

namespace MagicalMounts.Registration;

public static class Saddle
{
    /// <summary>
    /// Runs both registration passes before the YAML calls, so by the time FinalizeAndSave runs,
    /// all 80 prefabs (40 wild, 40 mount) have had their Riding and Combat calls made. Moving the
    /// YAML calls above the passes would run them before any of these registrations exist.
    /// </summary>
    public static void RegisterAll(string bundleName)
    {
        // Wild forms come first; the mount pass then repeats the same prefab stems with the _mount
        // suffix.
        RegisterAllWildVariants();
        RegisterAllMountVariants();
        // FinalizeAndSave and ReloadAndApply each run once per RegisterAll call, after both
        // passes, with save ahead of reload.
        MagicalMounts.YAML.Saddle.FinalizeAndSave();
        MagicalMounts.YAML.Saddle.ReloadAndApply();
    }

    /// <summary>
    /// Covers the 40 wild prefabs, grouped by creature. In each group all Riding calls come first,
    /// then one Combat call per prefab in the same order. The two blocks must stay the same length,
    /// because a prefab added to one block but not the other gets only half its animation setup.
    /// Every Riding call passes the same second argument, mm_riding.
    /// </summary>
    public static void RegisterAllWildVariants()
    {
        // Horse variants
        Riding.RegisterCustomRidingAnimation("mm_horse_white_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_horse_black_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_horse_gray_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_horse_brown_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_horse_palomino_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_horse_cosmic_wild", "mm_riding");

        // Combat calls take the prefab name, then a group name and a controller name; all six
        // horse variants share Horse and Horse_Combat.
        Combat.RegisterCustomCombatAnimation("mm_horse_white_wild", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_horse_black_wild", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_horse_gray_wild", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_horse_brown_wild", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_horse_palomino_wild", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_horse_cosmic_wild", "Horse", "Horse_Combat");

        // Unicorn variants
        Riding.RegisterCustomRidingAnimation("mm_unicorn_white_wild", "mm_riding");
        // Only white and black exist for unicorns, so this group registers two prefabs.
        Riding.RegisterCustomRidingAnimation("mm_unicorn_black_wild", "mm_riding");

        // Unicorns get their own group and controller names rather than reusing the horse pair.
        Combat.RegisterCustomCombatAnimation("mm_unicorn_white_wild", "Unicorn", "Unicorn_Combat");
        Combat.RegisterCustomCombatAnimation("mm_unicorn_black_wild", "Unicorn", "Unicorn_Combat");

        // Pegasus variants
        Riding.RegisterCustomRidingAnimation("mm_pegasus_white_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_pegasus_black_wild", "mm_riding");

        // Pegasus prefabs likewise get Pegasus and Pegasus_Combat, not the horse pair.
        Combat.RegisterCustomCombatAnimation("mm_pegasus_white_wild", "Pegasus", "Pegasus_Combat");
        Combat.RegisterCustomCombatAnimation("mm_pegasus_black_wild", "Pegasus", "Pegasus_Combat");

        // Deer variants
        Riding.RegisterCustomRidingAnimation("mm_deer_white_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_deer_black_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_deer_red_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_deer_brown_wild", "mm_riding");
        // The three magic deer and the cosmic deer are separate prefabs. Each is registered with
        // the same riding and combat arguments as the plain deer.
        Riding.RegisterCustomRidingAnimation("mm_deer_white_magic_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_deer_black_magic_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_deer_red_magic_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_deer_cosmic_wild", "mm_riding");

        // Eight Combat calls for the eight deer prefabs above, in matching order, all using Deer
        // and Deer_Combat.
        Combat.RegisterCustomCombatAnimation("mm_deer_white_wild", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_black_wild", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_red_wild", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_brown_wild", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_white_magic_wild", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_black_magic_wild", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_red_magic_wild", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_cosmic_wild", "Deer", "Deer_Combat");

        // Undead Steed variants
        Riding.RegisterCustomRidingAnimation("mm_undead_fire_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_undead_ice_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_undead_toxic_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_undead_rotten_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_undead_cosmic_wild", "mm_riding");

        // Undead steeds have no combat pair of their own. All five reuse Horse and Horse_Combat,
        // so whatever that pair resolves to is shared between horses and undead steeds.
        Combat.RegisterCustomCombatAnimation("mm_undead_fire_wild", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_undead_ice_wild", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_undead_toxic_wild", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_undead_rotten_wild", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_undead_cosmic_wild", "Horse", "Horse_Combat");

        // Wolf variants
        Riding.RegisterCustomRidingAnimation("mm_wolf_white_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_wolf_black_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_wolf_gray_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_wolf_timber_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_wolf_star_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_wolf_cosmic_wild", "mm_riding");

        // Timber and star are wolf variants alongside white, black and gray; all six share Wolf
        // and Wolf_Combat.
        Combat.RegisterCustomCombatAnimation("mm_wolf_white_wild", "Wolf", "Wolf_Combat");
        Combat.RegisterCustomCombatAnimation("mm_wolf_black_wild", "Wolf", "Wolf_Combat");
        Combat.RegisterCustomCombatAnimation("mm_wolf_gray_wild", "Wolf", "Wolf_Combat");
        Combat.RegisterCustomCombatAnimation("mm_wolf_timber_wild", "Wolf", "Wolf_Combat");
        Combat.RegisterCustomCombatAnimation("mm_wolf_star_wild", "Wolf", "Wolf_Combat");
        Combat.RegisterCustomCombatAnimation("mm_wolf_cosmic_wild", "Wolf", "Wolf_Combat");

        // Raven variants
        Riding.RegisterCustomRidingAnimation("mm_raven_white_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_raven_black_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_raven_gray_wild", "mm_riding");
        // "blackwhite" and "blackyellow" each name one two-colour prefab, and each gets exactly
        // one riding and one combat call.
        Riding.RegisterCustomRidingAnimation("mm_raven_blackwhite_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_raven_blackyellow_wild", "mm_riding");
        // A cosmic variant appears in every group except unicorn and pegasus.
        Riding.RegisterCustomRidingAnimation("mm_raven_cosmic_wild", "mm_riding");

        // Six raven Combat calls, matching the six Riding calls above one to one, including both
        // two-colour prefabs.
        Combat.RegisterCustomCombatAnimation("mm_raven_white_wild", "Raven", "Raven_Combat");
        Combat.RegisterCustomCombatAnimation("mm_raven_black_wild", "Raven", "Raven_Combat");
        Combat.RegisterCustomCombatAnimation("mm_raven_gray_wild", "Raven", "Raven_Combat");
        Combat.RegisterCustomCombatAnimation("mm_raven_blackwhite_wild", "Raven", "Raven_Combat");
        Combat.RegisterCustomCombatAnimation("mm_raven_blackyellow_wild", "Raven", "Raven_Combat");
        Combat.RegisterCustomCombatAnimation("mm_raven_cosmic_wild", "Raven", "Raven_Combat");

        // Dragon variants
        Riding.RegisterCustomRidingAnimation("mm_dragon_red_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_dragon_black_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_dragon_green_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_dragon_brown_wild", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_dragon_cosmic_wild", "mm_riding");

        // Dragons have five variants (red, black, green, brown, cosmic) and are the last wild
        // group; after this block the wild pass has made 40 Riding and 40 Combat calls.
        Combat.RegisterCustomCombatAnimation("mm_dragon_red_wild", "Dragon", "Dragon_Combat");
        Combat.RegisterCustomCombatAnimation("mm_dragon_black_wild", "Dragon", "Dragon_Combat");
        Combat.RegisterCustomCombatAnimation("mm_dragon_green_wild", "Dragon", "Dragon_Combat");
        Combat.RegisterCustomCombatAnimation("mm_dragon_brown_wild", "Dragon", "Dragon_Combat");
        Combat.RegisterCustomCombatAnimation("mm_dragon_cosmic_wild", "Dragon", "Dragon_Combat");
    }

    /// <summary>
    /// Mirrors RegisterAllWildVariants for the _mount prefabs: the same eight groups, the same 40
    /// variant stems and the same group and controller arguments, so a wild prefab and its mount
    /// form get identical animation setup. A variant added to the wild pass needs its _mount twin
    /// added here, and the reverse also holds, or only one form of it is registered.
    /// </summary>
    public static void RegisterAllMountVariants()
    {
        // Horse variants
        Riding.RegisterCustomRidingAnimation("mm_horse_white_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_horse_black_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_horse_gray_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_horse_brown_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_horse_palomino_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_horse_cosmic_mount", "mm_riding");
        
        // Horse mounts use the same Horse and Horse_Combat pair as the wild horses.
        Combat.RegisterCustomCombatAnimation("mm_horse_white_mount", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_horse_black_mount", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_horse_gray_mount", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_horse_brown_mount", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_horse_palomino_mount", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_horse_cosmic_mount", "Horse", "Horse_Combat");
        
        // Unicorn variants
        Riding.RegisterCustomRidingAnimation("mm_unicorn_white_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_unicorn_black_mount", "mm_riding");
        
        // Unicorn mounts keep the Unicorn pair, matching the wild pass.
        Combat.RegisterCustomCombatAnimation("mm_unicorn_white_mount", "Unicorn", "Unicorn_Combat");
        Combat.RegisterCustomCombatAnimation("mm_unicorn_black_mount", "Unicorn", "Unicorn_Combat");
        
        // Pegasus variants
        Riding.RegisterCustomRidingAnimation("mm_pegasus_white_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_pegasus_black_mount", "mm_riding");
        
        // Pegasus mounts keep the Pegasus pair, matching the wild pass.
        Combat.RegisterCustomCombatAnimation("mm_pegasus_white_mount", "Pegasus", "Pegasus_Combat");
        Combat.RegisterCustomCombatAnimation("mm_pegasus_black_mount", "Pegasus", "Pegasus_Combat");
        
        // Deer variants
        Riding.RegisterCustomRidingAnimation("mm_deer_white_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_deer_black_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_deer_red_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_deer_brown_mount", "mm_riding");
        // Like their wild counterparts, the magic deer mounts are separate prefabs with the plain
        // deer arguments.
        Riding.RegisterCustomRidingAnimation("mm_deer_white_magic_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_deer_black_magic_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_deer_red_magic_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_deer_cosmic_mount", "mm_riding");
        
        Combat.RegisterCustomCombatAnimation("mm_deer_white_mount", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_black_mount", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_red_mount", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_brown_mount", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_white_magic_mount", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_black_magic_mount", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_red_magic_mount", "Deer", "Deer_Combat");
        Combat.RegisterCustomCombatAnimation("mm_deer_cosmic_mount", "Deer", "Deer_Combat");
        
        // Undead Steed variants
        Riding.RegisterCustomRidingAnimation("mm_undead_fire_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_undead_ice_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_undead_toxic_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_undead_rotten_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_undead_cosmic_mount", "mm_riding");
        
        // As in the wild pass, undead steed mounts borrow the horse combat pair.
        Combat.RegisterCustomCombatAnimation("mm_undead_fire_mount", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_undead_ice_mount", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_undead_toxic_mount", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_undead_rotten_mount", "Horse", "Horse_Combat");
        Combat.RegisterCustomCombatAnimation("mm_undead_cosmic_mount", "Horse", "Horse_Combat");
        
        // Wolf variants
        Riding.RegisterCustomRidingAnimation("mm_wolf_white_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_wolf_black_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_wolf_gray_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_wolf_timber_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_wolf_star_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_wolf_cosmic_mount", "mm_riding");
        
        // Six wolf mounts, in the same order as the Riding block above.
        Combat.RegisterCustomCombatAnimation("mm_wolf_white_mount", "Wolf", "Wolf_Combat");
        Combat.RegisterCustomCombatAnimation("mm_wolf_black_mount", "Wolf", "Wolf_Combat");
        Combat.RegisterCustomCombatAnimation("mm_wolf_gray_mount", "Wolf", "Wolf_Combat");
        Combat.RegisterCustomCombatAnimation("mm_wolf_timber_mount", "Wolf", "Wolf_Combat");
        Combat.RegisterCustomCombatAnimation("mm_wolf_star_mount", "Wolf", "Wolf_Combat");
        Combat.RegisterCustomCombatAnimation("mm_wolf_cosmic_mount", "Wolf", "Wolf_Combat");
        
        // Raven variants
        Riding.RegisterCustomRidingAnimation("mm_raven_white_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_raven_black_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_raven_gray_mount", "mm_riding");
        // The two-colour raven mounts follow the same rule of one riding and one combat call as
        // their wild forms.
        Riding.RegisterCustomRidingAnimation("mm_raven_blackwhite_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_raven_blackyellow_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_raven_cosmic_mount", "mm_riding");
        
        Combat.RegisterCustomCombatAnimation("mm_raven_white_mount", "Raven", "Raven_Combat");
        Combat.RegisterCustomCombatAnimation("mm_raven_black_mount", "Raven", "Raven_Combat");
        Combat.RegisterCustomCombatAnimation("mm_raven_gray_mount", "Raven", "Raven_Combat");
        Combat.RegisterCustomCombatAnimation("mm_raven_blackwhite_mount", "Raven", "Raven_Combat");
        Combat.RegisterCustomCombatAnimation("mm_raven_blackyellow_mount", "Raven", "Raven_Combat");
        Combat.RegisterCustomCombatAnimation("mm_raven_cosmic_mount", "Raven", "Raven_Combat");
        
        // Dragon variants
        Riding.RegisterCustomRidingAnimation("mm_dragon_red_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_dragon_black_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_dragon_green_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_dragon_brown_mount", "mm_riding");
        Riding.RegisterCustomRidingAnimation("mm_dragon_cosmic_mount", "mm_riding");
        
        // This is the last block of the mount pass. When it finishes, RegisterAll moves on to the
        // YAML save and reload, with 80 Riding and 80 Combat calls made across both passes.
        Combat.RegisterCustomCombatAnimation("mm_dragon_red_mount", "Dragon", "Dragon_Combat");
        Combat.RegisterCustomCombatAnimation("mm_dragon_black_mount", "Dragon", "Dragon_Combat");
        Combat.RegisterCustomCombatAnimation("mm_dragon_green_mount", "Dragon", "Dragon_Combat");
        Combat.RegisterCustomCombatAnimation("mm_dragon_brown_mount", "Dragon", "Dragon_Combat");
        Combat.RegisterCustomCombatAnimation("mm_dragon_cosmic_mount", "Dragon", "Dragon_Combat");
    }
}

using System.Collections.Generic;

namespace MagicalMounts.Patches.Creature.Animation;

/// <summary>
/// Combat animation sets of the mod's own creatures, registered per prefab by Registration.Saddle.
/// </summary>
public static class Combat
{
    /// <summary>
    /// Prefab name to its creature kind and combat animator controller. Nothing in the mod swaps a
    /// creature's animator controller, so both are only kept here.
    /// </summary>
    public static readonly Dictionary<string, (string Kind, string Controller)> Animations = new();

    /// <summary>
    /// Registering a prefab again replaces its earlier entry.
    /// </summary>
    public static void RegisterCustomCombatAnimation(string prefab, string kind, string controller) =>
        Animations[prefab] = (kind, controller);
}

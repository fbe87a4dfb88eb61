using System.Collections.Generic;
using System.Linq;
using MagicalMounts.Patches.Creature.Animation;
using MountManager = MagicalMounts.Core.MountManager;

namespace MagicalMounts.Registration.Mapping;

/// <summary>
/// Name sets of the mod's own rideable creatures, read by Core.MountController.Core. Nothing is
/// listed here by hand: both sets come from what the registrations say, so a variant added there
/// is picked up here.
/// </summary>
public static class Creature
{
    /// <summary>
    /// Every prefab Registration.Saddle gives a riding animation, wild and mount alike. A live view
    /// of that registry, so it holds whatever has been registered when it is read.
    /// </summary>
    public static ICollection<string> ManagedCreatures => Riding.Animations.Keys;

    /// <summary>
    /// The managed prefabs that fly: those with an entry in the flight table (Registration.Flight),
    /// the pegasus, wild and mount, and the raven and dragon mounts, and the mounts whose MountType
    /// is Flying, which Mounts.yml may change. Built on each read, so an edited type counts at once.
    /// </summary>
    public static HashSet<string> FlyingCreatures
    {
        get
        {
            var flyingMounts = MountManager.Mount.RegisteredMounts.Where(m => m.Prefab && m.Type == MountManager.MountType.Flying).Select(m => m.Prefab.name).ToHashSet();
            return ManagedCreatures.Where(p => Flight.HasConfig(p) || flyingMounts.Contains(p)).ToHashSet();
        }
    }
}

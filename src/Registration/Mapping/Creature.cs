using System.Collections.Generic;
using System.Linq;
using MagicalMounts.Patches.Creature.Animation;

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

    private static HashSet<string> s_flying = new();
    private static int s_flyingFrom;

    /// <summary>
    /// The managed prefabs that have an entry in the flight table (Registration.Flight): the
    /// pegasus, wild and mount, and the raven and dragon mounts. The flight table is filled before
    /// the saddles register. The set is rebuilt whenever the riding registry has grown since the
    /// last read, so a read made before Saddle.RegisterAll has finished never keeps a partial set.
    /// </summary>
    public static HashSet<string> FlyingCreatures
    {
        get
        {
            if (s_flyingFrom != Riding.Animations.Count)
            {
                s_flying = ManagedCreatures.Where(Flight.HasConfig).ToHashSet();
                s_flyingFrom = Riding.Animations.Count;
            }
            return s_flying;
        }
    }
}

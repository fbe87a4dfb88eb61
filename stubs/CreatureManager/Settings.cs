// Replacement for the CreatureManager library, written from the plug-in's calls: the value types
// of a creature's settings (ranges, drops and the spawn condition enums).
using System.Collections.Generic;

namespace CreatureManager
{
    public class Range
    {
        public float min, max;

        public Range(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    /// <summary>One item a creature drops: Amount items (whole numbers) with DropChance from 0 to 1.</summary>
    public class Drop
    {
        public Range Amount = new(1, 1);
        public float DropChance = 1;
    }

    /// <summary>Drops by item prefab name; reading a name that is not there yet adds it.</summary>
    public class DropList
    {
        public readonly Dictionary<string, Drop> drops = new();

        public Drop this[string prefabName] => drops.TryGetValue(prefabName, out var drop) ? drop : drops[prefabName] = new Drop();
    }

    /// <summary>Where in a biome it spawns.</summary>
    public enum SpawnArea { Edge = 1, Center = 2, Everywhere = 3 }

    /// <summary>In forest (Yes), outside forest (No) or both.</summary>
    public enum Forest { Yes, No, Both }

    public enum SpawnTime { Day, Night, Always }

    /// <summary>The boss a player must have defeated first.</summary>
    public enum GlobalKey { None, DefeatedEikthyr, DefeatedTheElder, DefeatedBonemass, DefeatedModer, DefeatedYagluth, DefeatedTheQueen, DefeatedFader }

    /// <summary>The weather it spawns in (None: any).</summary>
    public enum Weather { None, ClearSkies, Rain, ThunderStorm, Snow, AshlandsAshrain }
}

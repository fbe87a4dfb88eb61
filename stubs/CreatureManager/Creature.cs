// Replacement for the CreatureManager library, written from the plug-in's calls: a creature
// prefab from the plug-in's bundle, added to ZNetScene before it wakes. Faction and taming go to
// the prefab when set (so later direct edits of those prefab fields stay); food and drops when
// ObjectDB wakes (they name its items); the spawn entry of each creature that CanSpawn goes to
// every SpawnSystem when it wakes.
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace CreatureManager
{
    public class Creature
    {
        private static readonly List<Creature> s_creatures = new();
        /// <summary>The spawn entries of all creatures that CanSpawn, a list every SpawnSystem reads.</summary>
        private static SpawnSystemList s_spawnList;

        static Creature()
        {
            var harmony = new Harmony("org.bepinex.helpers.CreatureManager");
            harmony.Patch(AccessTools.DeclaredMethod(typeof(ZNetScene), "Awake"), prefix: Patch(nameof(Patch_ZNetSceneAwake)));
            // Last, so items that other helpers add to ObjectDB as it wakes are there.
            harmony.Patch(AccessTools.DeclaredMethod(typeof(ObjectDB), "Awake"), postfix: Patch(nameof(Patch_ObjectDBAwake), Priority.Last));
            harmony.Patch(AccessTools.DeclaredMethod(typeof(SpawnSystem), "Awake"), postfix: Patch(nameof(Patch_SpawnSystemAwake)));
        }

        private static HarmonyMethod Patch(string name, int priority = -1) => new(AccessTools.DeclaredMethod(typeof(Creature), name), priority);

        public GameObject Prefab { get; }

        public Creature(string assetBundleFileName, string prefabName, string folderName)
        {
            Prefab = ItemManager.PrefabManager.RegisterAssetBundle(assetBundleFileName, folderName).LoadAsset<GameObject>(prefabName);
            s_creatures.RemoveAll(c => c.Prefab == Prefab);
            s_creatures.Add(this);
        }

        /// <summary>This replacement binds no settings of its own, whatever the value.</summary>
        public bool ConfigurationEnabled { get; set; }

        private Character.Faction m_faction;
        public Character.Faction Faction
        {
            get => m_faction;
            set { m_faction = value; On<Character>(c => c.m_faction = value); }
        }

        /// <summary>Whether the prefab has a Tameable; one added here takes SpawnsTamed, FedDuration and TamingTime.</summary>
        public bool CanBeTamed
        {
            get => Prefab.GetComponent<Tameable>();
            set
            {
                var tameable = Prefab.GetComponent<Tameable>();
                if (value == (bool)tameable) return;
                if (!value) Object.DestroyImmediate(tameable, true);
                else
                {
                    tameable = Prefab.AddComponent<Tameable>();
                    (tameable.m_startsTamed, tameable.m_fedDuration, tameable.m_tamingTime) = (m_spawnsTamed, m_fedDuration, m_tamingTime);
                }
            }
        }

        private bool m_spawnsTamed;
        public bool SpawnsTamed
        {
            get => m_spawnsTamed;
            set { m_spawnsTamed = value; On<Tameable>(t => t.m_startsTamed = value); }
        }

        // The game's own defaults for a Tameable.
        private float m_fedDuration = 30, m_tamingTime = 1800;
        public float FedDuration
        {
            get => m_fedDuration;
            set { m_fedDuration = value; On<Tameable>(t => t.m_fedDuration = value); }
        }

        public float TamingTime
        {
            get => m_tamingTime;
            set { m_tamingTime = value; On<Tameable>(t => t.m_tamingTime = value); }
        }

        private string m_foodItems;
        /// <summary>Comma-separated item prefab names the creature eats (MonsterAI.m_consumeItems); unset leaves the prefab's.</summary>
        public string FoodItems
        {
            get => m_foodItems;
            set { m_foodItems = value; if (ObjectDB.instance) SetFood(ObjectDB.instance); }
        }

        public readonly DropList Drops = new();

        // Spawn settings. Each time a SpawnSystem wakes, CanSpawn, Biome and SpawnChance make the
        // spawn entry; the others are kept for the plug-in to set and change nothing here.
        public bool CanSpawn { get; set; }
        public Heightmap.Biome Biome { get; set; }
        public SpawnArea SpecificSpawnArea { get; set; } = SpawnArea.Everywhere;
        public Forest ForestSpawn { get; set; } = Forest.Both;
        /// <summary>Height above the ground it appears at.</summary>
        public float SpawnAltitude { get; set; }
        public Range RequiredAltitude { get; set; } = new(-1000, 1000);
        public Range RequiredOceanDepth { get; set; } = new(0, 0);
        public SpawnTime SpecificSpawnTime { get; set; } = SpawnTime.Always;
        public GlobalKey RequiredGlobalKey { get; set; }
        public Weather RequiredWeather { get; set; }
        /// <summary>Percent per check.</summary>
        public float SpawnChance { get; set; } = 100;
        public int Maximum { get; set; } = 1;
        /// <summary>Seconds between spawn checks.</summary>
        public int CheckSpawnInterval { get; set; }
        public Range GroupSize { get; set; } = new(1, 1);
        /// <summary>Spawns at up to two stars (level 3) rather than always at level 1.</summary>
        public bool CanHaveStars { get; set; }
        /// <summary>Hunts the player as soon as it spawns.</summary>
        public bool AttackImmediately { get; set; }

        private void On<T>(System.Action<T> set) where T : Component
        {
            var component = Prefab.GetComponent<T>();
            if (component) set(component);
        }

        private void SetFood(ObjectDB db) => On<MonsterAI>(ai => ai.m_consumeItems = string.IsNullOrEmpty(m_foodItems) ? ai.m_consumeItems : m_foodItems.Split(',')
            .Select(name => db.GetItemPrefab(name.Trim())).Where(item => item).Select(item => item.GetComponent<ItemDrop>()).Where(item => item).ToList());

        /// <summary>Replaces the prefab's drops with Drops, if any; names ObjectDB does not know are left out.</summary>
        private void SetDrops(ObjectDB db)
        {
            if (Drops.drops.Count == 0) return;
            var characterDrop = Prefab.GetComponent<CharacterDrop>();
            if (!characterDrop) characterDrop = Prefab.AddComponent<CharacterDrop>();
            characterDrop.m_drops = Drops.drops.Select(d => new CharacterDrop.Drop
            {
                m_prefab = db.GetItemPrefab(d.Key),
                m_amountMin = (int)d.Value.Amount.min,
                m_amountMax = (int)d.Value.Amount.max,
                m_chance = d.Value.DropChance,
                m_levelMultiplier = true
            }).Where(d => d.m_prefab).ToList();
        }

        private SpawnSystem.SpawnData SpawnData() => new() { m_name = Prefab.name, m_prefab = Prefab, m_biome = Biome, m_spawnChance = SpawnChance };

        private static void Patch_ZNetSceneAwake(ZNetScene __instance)
        {
            foreach (var creature in s_creatures)
                if (!__instance.m_prefabs.Contains(creature.Prefab)) __instance.m_prefabs.Add(creature.Prefab);
        }

        private static void Patch_ObjectDBAwake(ObjectDB __instance)
        {
            foreach (var creature in s_creatures)
            {
                creature.SetFood(__instance);
                creature.SetDrops(__instance);
            }
        }

        /// <summary>Rebuilds the shared spawn list from the creatures' current settings and hands it to the waking SpawnSystem.</summary>
        private static void Patch_SpawnSystemAwake(SpawnSystem __instance)
        {
            if (!s_spawnList) s_spawnList = new GameObject("CreatureManager spawns").AddComponent<SpawnSystemList>();
            s_spawnList.m_spawners = s_creatures.Where(c => c.CanSpawn).Select(c => c.SpawnData()).ToList();
            if (!__instance.m_spawnLists.Contains(s_spawnList)) __instance.m_spawnLists.Add(s_spawnList);
        }
    }
}

using System.Collections.Generic;
using HarmonyLib;
using MagicalMounts.Patches.MountManager;
using UnityEngine;

namespace MagicalMounts.Core.MountManager;

public enum MountType { Land, Flying, Water }

/// <summary>
/// The form of the on/off rules in Mounts.yml, where they read "Enabled" or "Disabled".
/// </summary>
public enum Toggle { Enabled, Disabled }

/// <summary>
/// One summonable mount: a prefab from the bundle, or a creature of the game that the rider turns
/// into (a transform mount, named in PrefabVanilla.ManagedVanillaCreatures). The statics below are
/// keyed by the prefab name, which for the game's creatures is the creature name.
/// </summary>
public class Mount
{
    /// <summary>
    /// Registration switches it off, leaving Mounts.yml the only source of the rules in
    /// MountConfigs. Mounts bind no .cfg settings either way.
    /// </summary>
    public static bool ConfigurationEnabled = true;

    /// <summary>Prefab name to the book item that adds the mount to the player's collection.</summary>
    public static readonly Dictionary<string, string> MountItems = new();
    /// <summary>Prefab name to the item that summons the mount when used.</summary>
    public static readonly Dictionary<string, string> MountItems_UseDirectly = new();
    public static readonly Dictionary<string, string> AttachmentPointNames = new();
    /// <summary>Prefab name to the category button of the mounts window that lists it.</summary>
    public static readonly Dictionary<string, string> MountCategories = new();
    public static readonly Dictionary<string, GameObject> AllRegisteredMountFXEffects = new();
    public static readonly Dictionary<string, GameObject> AllRegisteredMountSFXEffects = new();
    public static readonly List<Mount> RegisteredMounts = new();
    public static readonly List<GameObject> MountPrefabs = new();
    public static readonly Dictionary<Mount, MountConfig> MountConfigs = new();

    /// <summary>Set by reflection for the game's creatures, whose prefab comes from ZNetScene.</summary>
    public GameObject Prefab;
    public string SummonItem;
    public string AddToBookItem;
    public GameObject FXEffect;
    public GameObject SFXEffect;
    /// <summary>Name of the child the rider sits on when the saddle names no attach point.</summary>
    public string AttachmentPoint = "attachpoint";
    public string RidingAnimation = "attach_lox";

    private readonly string _name;
    private float _lastUse = float.MinValue;

    // Type and the two usage flags are the mount's rules in MountConfigs, which Mounts.yml may
    // later overwrite.
    public MountType Type { get => MountConfigs[this].Type.Value; set => MountConfigs[this].Type.Value = value; }
    public bool UseInCombat { get => MountConfigs[this].UseInCombat.Value == Toggle.Enabled; set => MountConfigs[this].UseInCombat.Value = value ? Toggle.Enabled : Toggle.Disabled; }
    public bool UseInVoid { get => MountConfigs[this].UseInVoid.Value == Toggle.Enabled; set => MountConfigs[this].UseInVoid.Value = value ? Toggle.Enabled : Toggle.Disabled; }

    public Mount(string bundleName, string prefab, string name, string description, float iconMultiplier, string category, string bookItem, string folder)
        : this(ItemManager.PrefabManager.RegisterAssetBundle(bundleName, folder), prefab, name, description, iconMultiplier, category, bookItem)
    {
    }

    /// <summary>
    /// A prefab taken from the bundle is also added to ZNetScene and to RegisteredMounts. With a
    /// null bundle, Prefab and the registration are left to the caller. The window shows the book
    /// item's icon, so iconMultiplier, the scale of a rendered snapshot, has nothing to scale.
    /// </summary>
    public Mount(AssetBundle bundle, string prefab, string name, string description, float iconMultiplier, string category, string bookItem)
    {
        _name = name;
        MountConfigs[this] = new MountConfig();
        if (bundle)
        {
            Prefab = ItemManager.PrefabManager.RegisterPrefab(bundle, prefab);
            RegisteredMounts.Add(this);
            MountPrefabs.Add(Prefab);
        }
        MountCategories[prefab] = category;
        MountsUI.AddMount(prefab, name, description, bookItem);
    }

    /// <summary>
    /// Summons the mount registered under that name at the local player and seats the player on
    /// it. Nothing happens while already riding a summoned mount. A rule in MountConfigs can
    /// refuse, saying why when showMessage is true.
    /// </summary>
    public static void UseMount(string prefabOrCreatureName, bool showMessage)
    {
        Player player = Player.m_localPlayer;
        Mount mount = RegisteredMounts.Find(m => m.Prefab && m.Prefab.name == prefabOrCreatureName);
        if (!player || mount == null || Component.IsRidingBool()) return;

        string refusal = mount.Refusal(player.transform.position);
        if (refusal != null)
        {
            if (showMessage) MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, refusal);
            return;
        }
        mount._lastUse = Time.time;

        string name = mount.Prefab.name;
        bool isTransform = PrefabVanilla.ManagedVanillaCreatures.Contains(name);
        GameObject go = Object.Instantiate(mount.Prefab, player.transform.position, player.transform.rotation);
        if (go.TryGetComponent(out Character character)) character.SetTamed(true);
        if (isTransform) PrefabVanilla.SetupVanillaMount(go, name);

        Component component = go.GetComponent<Component>() ?? go.AddComponent<Component>();
        component.Rider = player;
        component.MaxDistance = GameCamera.instance.m_maxDistance;
        component.Distance = GameCamera.instance.m_distance;
        component.SFX = mount.SFXEffect;
        component.FX = mount.FXEffect;

        // The saddle's own attach point wins; the mount's named child stands in when it has none.
        // When the game refuses the seat, the component's next Update removes the mount again.
        Sadle sadle = go.GetComponentInChildren<Sadle>();
        if (sadle)
        {
            if (!sadle.m_attachPoint) sadle.m_attachPoint = global::Utils.FindChild(go.transform, mount.AttachmentPoint);
            sadle.m_attachAnimation = mount.RidingAnimation;
            sadle.Interact(player, false, false);
        }

        if (mount.SFXEffect) Object.Instantiate(mount.SFXEffect, go.transform.position, go.transform.rotation);
        if (mount.FXEffect) Object.Instantiate(mount.FXEffect, go.transform.position, go.transform.rotation);
        // The rider becomes the creature: only the creature is seen.
        if (isTransform) Component.SetHidden(player, true);
    }

    /// <summary>
    /// Why the mount may not be summoned at that spot now, or null when it may.
    /// </summary>
    private string Refusal(Vector3 position)
    {
        MountConfig rules = MountConfigs[this];
        Heightmap.Biome biome = ZoneSystem.instance.GetBiome(position);
        float wait = _lastUse + rules.Cooldown.Value - Time.time;

        if (rules.AdminOnly.Value == Toggle.Enabled && !ZNet.instance.LocalPlayerIsAdminOrHost())
            return $"Only admins can summon {_name}!";
        if (wait > 0f)
            return $"{_name} can be summoned again in {Mathf.CeilToInt(wait)}s!";
        // A creature within 30 m that is alerted and not tamed means a fight is on.
        if (rules.UseInCombat.Value == Toggle.Disabled && Character.GetAllCharacters().Exists(c =>
                !c.IsTamed() && c.GetBaseAI() && c.GetBaseAI().IsAlerted() && Vector3.Distance(c.transform.position, position) < 30f))
            return $"You can't summon {_name} in combat!";
        // The game places dungeon interiors high above the world, over 3000 m.
        if (rules.DungeonBlocker.Value && position.y > 3000f)
            return $"You can't summon {_name} in a dungeon!";
        // Outside every biome lies the void.
        if (biome == Heightmap.Biome.None && rules.UseInVoid.Value == Toggle.Disabled)
            return $"You can't summon {_name} here!";
        if ((rules.BiomeBlocker.Value & biome) != 0)
            return $"You can't summon {_name} in the {biome}!";
        return null;
    }

    /// <summary>
    /// A mount's usage rules. The defaults are those Registration.Mount writes into Mounts.yml.
    /// </summary>
    public class MountConfig
    {
        public readonly Setting<Toggle> AdminOnly = new() { Value = Toggle.Disabled };
        public readonly Setting<Toggle> UseInCombat = new() { Value = Toggle.Enabled };
        public readonly Setting<Toggle> UseInVoid = new() { Value = Toggle.Disabled };
        /// <summary>Biomes where the mount may not be summoned; None blocks none.</summary>
        public readonly Setting<Heightmap.Biome> BiomeBlocker = new() { Value = Heightmap.Biome.None };
        /// <summary>Seconds between two summons of the mount.</summary>
        public readonly Setting<float> Cooldown = new() { Value = 30f };
        public readonly Setting<bool> DungeonBlocker = new() { Value = true };
        public readonly Setting<MountType> Type = new() { Value = MountType.Land };
    }

    public class Setting<T>
    {
        public T Value;
    }

    /// <summary>
    /// Using a book item adds its mount to the collection; using a summon item summons its mount.
    /// The game's own creatures have one potion for both.
    /// </summary>
    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.UseItem))]
    private static class Humanoid_UseItem_Patch
    {
        private static void Postfix(Humanoid __instance, ItemDrop.ItemData item)
        {
            if (__instance != Player.m_localPlayer || item?.m_dropPrefab == null) return;
            string itemName = item.m_dropPrefab.name;
            foreach (var book in MountItems)
                if (book.Value == itemName) MountsUI.Player_AddCollection(book.Key);
            foreach (var summon in MountItems_UseDirectly)
                if (summon.Value == itemName) UseMount(summon.Key, true);
        }
    }
}

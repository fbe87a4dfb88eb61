using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does what BepInEx and the game do before the player can type: the chain loader creates the
/// plug-in, then the world wakes (ZNet, ZNetScene, ObjectDB, Game and the screens) and the first
/// frames spawn the local player.
/// </summary>
public static class Host
{
    /// <summary>The game's own prefabs are assets of its own bundle: out of the scene, they neither wake nor update.</summary>
    public static readonly GameObject Prefabs = AssetBundle.LoadFromStream(Stream.Null).LoadAsset<GameObject>("_Prefabs");

    /// <summary>The game's own prefabs that ZNetScene (and ObjectDB, for items) hold; a test adds what it needs.</summary>
    public static readonly List<GameObject> GamePrefabs = new();

    /// <summary>The plug-in's bundle as the plug-in gets it; BepInEx has loaded the assembly that holds it.</summary>
    public static AssetBundle Bundle
    {
        get
        {
            _ = typeof(MagicalMountsPlugin).Assembly;
            return ItemManager.PrefabManager.RegisterAssetBundle("mm_bundle", "assets");
        }
    }

    public static void Start()
    {
        SupplyMountsWindow();
        foreach (var name in MagicalMounts.Registration.Footstep.GetAllPrefabs()) MakeCreature(Bundle.LoadAsset<GameObject>(name));
        Chainloader.Start(typeof(MagicalMountsPlugin).Assembly);
        BootWorld();
    }

    /// <summary>
    /// The plug-in's art is missing and its bundle hands out empty objects, but the mounts window
    /// is looked up by path when the plug-in starts. So the host puts that layout where the bundle
    /// hands it out, as a test puts a creature's components on its prefab: input, not plug-in code.
    /// </summary>
    private static void SupplyMountsWindow()
    {
        var ui = Bundle.LoadAsset<GameObject>("CookieMountsUI").transform;
        Child(ui, "Canvas/MainTab/ItemList/ListPanel/Scroll View/Viewport/Content");
        Child(ui, "Canvas/MainTab/PieceInfo/InfoPanel/Description").gameObject.AddComponent<Text>();
        var categories = Child(ui, "Canvas/SelectItemTab/Background/ListPanel/Scroll View/Viewport/Content");
        foreach (var name in MagicalMounts.YAML.Utils.Category.CategoryOrderWithVanilla)
        {
            Child(categories, name + "/CookieButton").gameObject.AddComponent<Button>();
            Child(categories, name + "/Subs/" + name).gameObject.AddComponent<Button>();
        }
        var slot = Bundle.LoadAsset<GameObject>("CookieMountElement").transform;
        slot.gameObject.AddComponent<UIInputHandler>();
        Child(slot, "icon").gameObject.AddComponent<Image>();
        Child(slot, "selection").gameObject.AddComponent<Image>();
    }

    /// <summary>
    /// Gives a creature prefab the parts the game's creatures carry: network view, body, animation, AI,
    /// taming and, unless told otherwise, a saddle child with its attach point. The bundle's creatures are missing art,
    /// so the host supplies these as input.
    /// </summary>
    public static GameObject MakeCreature(GameObject prefab, bool saddle = true)
    {
        prefab.AddComponent<ZNetView>();
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<ZSyncAnimation>();
        prefab.AddComponent<Humanoid>().m_name = prefab.name;
        prefab.AddComponent<MonsterAI>();
        var tameable = prefab.AddComponent<Tameable>();
        Child(prefab.transform, "Visual").gameObject.AddComponent<Animator>();
        if (!saddle) return prefab;
        tameable.m_saddle = Child(prefab.transform, "Saddle").gameObject.AddComponent<Sadle>();
        tameable.m_saddle.m_attachPoint = Child(tameable.m_saddle.transform, "AttachPoint");
        return prefab;
    }

    /// <summary>The child at the path, made where it is missing.</summary>
    public static Transform Child(Transform root, string path)
    {
        foreach (var part in path.Split('/'))
        {
            var next = root.Find(part);
            if (next == null)
            {
                next = new GameObject(part).transform;
                next.SetParent(root, false);
            }
            root = next;
        }
        return root;
    }

    /// <summary>A prefab among the game's assets.</summary>
    public static GameObject NewPrefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.transform.SetParent(Prefabs.transform, false);
        return prefab;
    }

    private static void BootWorld()
    {
        var player = NewPrefab("Player");
        var visual = Child(player.transform, "Visual").gameObject;
        visual.AddComponent<Animator>();
        visual.AddComponent<SkinnedMeshRenderer>();
        player.AddComponent<ZNetView>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<CapsuleCollider>();
        player.AddComponent<ZSyncAnimation>();
        player.AddComponent<VisEquipment>();
        player.AddComponent<Player>();
        player.AddComponent<PlayerController>();
        player.AddComponent<FootStep>().m_feet.Add(visual.transform);

        var main = new GameObject("_GameMain");
        main.SetActive(false);
        main.AddComponent<ZNet>();
        var scene = main.AddComponent<ZNetScene>();
        scene.m_prefabs.Add(player);
        scene.m_prefabs.AddRange(GamePrefabs);
        main.AddComponent<ObjectDB>().m_items.AddRange(GamePrefabs.Where(p => p.GetComponent<ItemDrop>()));
        main.AddComponent<ZoneSystem>();
        main.AddComponent<EnvMan>();
        main.AddComponent<SpawnSystem>();
        main.AddComponent<AudioMan>();
        main.AddComponent<Game>().m_playerPrefab = player;
        main.AddComponent<Hud>();
        main.AddComponent<MessageHud>();
        main.AddComponent<EnemyHud>();
        main.AddComponent<Minimap>();
        main.AddComponent<Console>();
        main.AddComponent<Chat>();
        main.AddComponent<InventoryGui>();
        main.AddComponent<Menu>();
        main.AddComponent<TextInput>();
        main.AddComponent<StoreGui>();
        new GameObject("Main Camera").AddComponent<GameCamera>();
        main.SetActive(true);
        EngineLoop.Step();
    }
}

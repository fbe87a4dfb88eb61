using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using UnityEngine;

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

    public static void Start()
    {
        Chainloader.Start(typeof(MagicalMountsPlugin).Assembly);
        BootWorld();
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
        var visual = new GameObject("Visual");
        visual.transform.SetParent(player.transform, false);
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

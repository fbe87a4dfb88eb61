using BepInEx.Bootstrap;
using UnityEngine;

/// <summary>
/// Does what BepInEx and the game do before the player can type: the chain loader creates the
/// plug-in, then the world wakes (ZNet, ZNetScene, ObjectDB, Game and the screens) and the first
/// frames spawn the local player.
/// </summary>
public static class Host
{
    /// <summary>Prefabs held aside, out of the scene, as the game's assets are.</summary>
    public static readonly GameObject Prefabs = NewPrefabRoot();

    public static void Start()
    {
        Chainloader.Start(typeof(MagicalMountsPlugin).Assembly);
        BootWorld();
    }

    private static GameObject NewPrefabRoot()
    {
        var root = new GameObject("_Prefabs");
        root.SetActive(false);
        return root;
    }

    /// <summary>A prefab held aside under the prefab root, so it neither wakes nor updates.</summary>
    public static GameObject NewPrefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.transform.SetParent(Prefabs.transform, false);
        return prefab;
    }

    private static void BootWorld()
    {
        var player = NewPrefab("Player");
        player.AddComponent<ZNetView>();
        player.AddComponent<Player>();
        player.AddComponent<PlayerController>();

        var main = new GameObject("_GameMain");
        main.SetActive(false);
        main.AddComponent<ZNet>();
        main.AddComponent<ZNetScene>().m_prefabs.Add(player);
        main.AddComponent<ObjectDB>();
        main.AddComponent<Game>().m_playerPrefab = player;
        main.AddComponent<Hud>();
        main.AddComponent<Minimap>();
        main.AddComponent<Console>();
        main.AddComponent<Chat>();
        main.AddComponent<InventoryGui>();
        main.AddComponent<Menu>();
        main.AddComponent<TextInput>();
        main.AddComponent<StoreGui>();
        main.SetActive(true);
        EngineLoop.Step();
    }
}

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BepInEx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MagicalMounts.Tests;

/// <summary>
/// Input the tests hand the host: the game's own prefabs that the plug-in looks up by name (items,
/// tools, stations, creatures), built as the game would hold them. Created before the plug-in starts.
/// </summary>
public static partial class TestWorld
{
    public static void AddGamePrefabs()
    {
        Item("Wood");
        Item("DeerMeat", ItemDrop.ItemData.ItemType.Consumable).m_food = 20f;
        Item("Raspberry", ItemDrop.ItemData.ItemType.Consumable).m_food = 10f;
        Item("Blueberries", ItemDrop.ItemData.ItemType.Consumable).m_food = 10f;
        Item("Hammer", ItemDrop.ItemData.ItemType.Tool).m_buildPieces = ScriptableObject.CreateInstance<PieceTable>();
        var bench = Host.NewPrefab("piece_workbench");
        bench.AddComponent<CraftingStation>().m_name = "$piece_workbench";
        Host.GamePrefabs.Add(bench);
        foreach (var name in new[] { "Boar", "Hen", "Wolf", "Eikthyr" }) Host.GamePrefabs.Add(Creature(name));
        Host.GamePrefabs[^1].GetComponent<Character>().m_boss = true;
        AddMountInput();
        AddItemInput();
        AddCreatureInput();
        AddRidingInput();
    }

    // Each test file that needs more of the game's prefabs as input adds them in its own part.
    static partial void AddMountInput();
    static partial void AddItemInput();
    static partial void AddCreatureInput();
    static partial void AddRidingInput();

    /// <summary>An item prefab with its shared data; stacks of 50.</summary>
    public static ItemDrop.ItemData.SharedData Item(string name, ItemDrop.ItemData.ItemType type = ItemDrop.ItemData.ItemType.Material)
    {
        var prefab = Host.NewPrefab(name);
        var shared = prefab.AddComponent<ItemDrop>().m_itemData.m_shared;
        shared.m_name = name;
        shared.m_itemType = type;
        shared.m_maxStackSize = 50;
        Host.GamePrefabs.Add(prefab);
        return shared;
    }

    /// <summary>One of the game's creatures: network view, body, animation, AI and taming.</summary>
    public static GameObject Creature(string name)
    {
        var prefab = Host.NewPrefab(name);
        prefab.AddComponent<ZNetView>();
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<ZSyncAnimation>();
        prefab.AddComponent<Humanoid>().m_name = name;
        prefab.AddComponent<MonsterAI>();
        prefab.AddComponent<Tameable>();
        var visual = new GameObject("Visual");
        visual.transform.SetParent(prefab.transform, false);
        visual.AddComponent<Animator>();
        return prefab;
    }

    /// <summary>An instance of a prefab the scene holds, woken at the position.</summary>
    public static GameObject Spawn(string prefab, Vector3 position) =>
        Object.Instantiate(ZNetScene.instance.GetPrefab(prefab), position, Quaternion.identity);

    /// <summary>
    /// Saves a settings file as a player would: waits in real time, running no frame, until the
    /// plug-in's watcher has seen the file, then runs the frame in which the plug-in reloads it.
    /// </summary>
    public static void SaveSettings(string file, string text)
    {
        var seen = (ConcurrentQueue<string>)typeof(MagicalMountsPlugin).GetField("ChangedFiles", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        File.WriteAllText(Path.Combine(Paths.ConfigPath, "WelriDor", "MagicalMounts", file), text);
        for (var until = DateTime.UtcNow.AddSeconds(10); !seen.Contains(file) && DateTime.UtcNow < until;) Thread.Sleep(10);
        EngineLoop.Step();
    }

    /// <summary>Holds the key down for one frame, then lets it go.</summary>
    public static void Press(KeyCode key)
    {
        Input.Press(key);
        EngineLoop.Step();
        Input.Release(key);
        EngineLoop.Step();
    }
}

// Replacement for the PieceManager library, written from the plug-in's calls (src/PieceManager/Data.cs
// is the plug-in's own part of it). A BuildPiece takes its prefab from the bundle and hands it to
// ZNetScene through ItemManager; when ObjectDB and ZNetScene are both awake, each piece gets its
// requirements, station and category and is put on its tools' piece tables. Custom build
// categories get numbers after the game's own and a tab each on the Hud.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PieceManager;

public enum CraftingTable
{
    None,
    [InternalName("piece_workbench")] Workbench,
    [InternalName("forge")] Forge,
    [InternalName("piece_cauldron")] Cauldron,
    [InternalName("piece_artisanstation")] ArtisanTable,
    [InternalName("piece_stonecutter")] StoneCutter,
    [InternalName("piece_magetable")] MageTable,
    [InternalName("blackforge")] BlackForge,
    Custom
}

/// <summary>The game's categories keep their numbers, so a cast to Piece.PieceCategory is valid.</summary>
public enum BuildPieceCategory
{
    Misc = (int)Piece.PieceCategory.Misc,
    Crafting = (int)Piece.PieceCategory.Crafting,
    BuildingWorkbench = (int)Piece.PieceCategory.BuildingWorkbench,
    BuildingStonecutter = (int)Piece.PieceCategory.BuildingStonecutter,
    Furniture = (int)Piece.PieceCategory.Furniture,
    All = (int)Piece.PieceCategory.All,
    Custom = -1
}

public class ExtensionConfig
{
    public CraftingTable Table;
    public string custom = "";
    public int maxStationDistance;
}

public class CraftingStationConfig
{
    public CraftingTable Table;
    public string custom = "";
}

public struct Requirement
{
    public string itemName;
    public int amount;
    public bool recover;
}

/// <summary>No config entries are made (configuration is switched off), so NoConfig changes nothing.</summary>
public class SpecialProperties
{
    public bool NoConfig;
    /// <summary>Keeps the piece off the tools on a client that is not the server.</summary>
    public bool AdminOnly;
}

public class LocalizeKey
{
    private readonly Action<string> m_set;
    internal LocalizeKey(Action<string> set) => m_set = set;
    public void English(string text) => m_set(text);
}

public class BuildPiece
{
    /// <summary>The plug-in switches config entries off; this replacement makes none either way.</summary>
    public static bool ConfigurationEnabled = true;
    public static BaseUnityPlugin _plugin;

    public GameObject Prefab { get; }
    public LocalizeKey Name { get; }
    public LocalizeKey Description { get; }
    public readonly RequiredResourcesList RequiredItems = new();
    public readonly BuildingPieceCategory Category = new();
    public readonly CraftingStationList Crafting = new();
    public readonly PieceTool Tool = new();
    public SpecialProperties SpecialProperties = new();

    public BuildPiece(string assetBundleFileName, string prefabName, string folderName = "assets")
    {
        Prefab = ItemManager.PrefabManager.RegisterPrefab(assetBundleFileName, prefabName, folderName);
        var piece = Prefab.GetComponent<Piece>();
        Name = new LocalizeKey(t => { if (piece) piece.m_name = t; });
        Description = new LocalizeKey(t => { if (piece) piece.m_description = t; });
        // A piece built again for the same prefab replaces the earlier one.
        PiecePrefabManager.s_pieces.RemoveAll(p => p.Prefab == Prefab);
        PiecePrefabManager.s_pieces.Add(this);
    }

    /// <summary>Gives the prefab's Piece its settings and puts the prefab on its tools (the Hammer when none).</summary>
    internal void Register()
    {
        var piece = Prefab.GetComponent<Piece>();
        if (!piece) return;
        piece.m_resources = RequiredItems.Requirements.Select(r => new Piece.Requirement
        {
            m_resItem = ObjectDB.instance.GetItemPrefab(r.itemName)?.GetComponent<ItemDrop>(),
            m_amount = r.amount,
            m_recover = r.recover
        }).Where(r => r.m_resItem != null).ToArray();
        var station = Crafting.Stations.FirstOrDefault();
        var stationName = station?.Table == CraftingTable.Custom ? station.custom
            : typeof(CraftingTable).GetField($"{station?.Table}")?.GetCustomAttribute<InternalName>()?.internalName;
        piece.m_craftingStation = stationName == null ? null : ZNetScene.instance.GetPrefab(stationName)?.GetComponent<CraftingStation>();
        piece.m_category = Category.Category == BuildPieceCategory.Custom
            ? PiecePrefabManager.GetCategory(Category.custom) : (Piece.PieceCategory)Category.Category;
        var allowed = !SpecialProperties.AdminOnly || !ZNet.instance || ZNet.instance.IsServer();
        foreach (var tool in Tool.Tools.Count > 0 ? Tool.Tools : new HashSet<string> { "Hammer" })
        {
            var table = ObjectDB.instance.GetItemPrefab(tool)?.GetComponent<ItemDrop>()?.m_itemData.m_shared.m_buildPieces;
            if (table == null) continue;
            table.m_pieces.Remove(Prefab);
            if (allowed) table.m_pieces.Add(Prefab);
        }
    }
}

public static class PiecePrefabManager
{
    internal static readonly List<BuildPiece> s_pieces = new();
    private static readonly List<string> s_customCategories = new();
    /// <summary>The game's own categories, one tab each; custom ones are numbered after them.</summary>
    private static readonly Piece.PieceCategory[] s_gameCategories =
        Enum.GetValues<Piece.PieceCategory>().Where(c => c < Piece.PieceCategory.All).ToArray();

    /// <summary>Set when the Hud's category tabs must be built again; CreateCategoryTabs clears it.</summary>
    public static bool CategoryRefreshNeeded;

    static PiecePrefabManager()
    {
        var harmony = new Harmony("org.bepinex.helpers.PieceManager");
        var postfix = new HarmonyMethod(AccessTools.DeclaredMethod(typeof(PiecePrefabManager), nameof(RegisterPieces)));
        harmony.Patch(AccessTools.DeclaredMethod(typeof(ObjectDB), "Awake"), postfix: postfix);
        harmony.Patch(AccessTools.DeclaredMethod(typeof(ZNetScene), "Awake"), postfix: postfix);
    }

    /// <summary>Runs after whichever of ObjectDB and ZNetScene wakes last.</summary>
    private static void RegisterPieces()
    {
        if (!ObjectDB.instance || !ZNetScene.instance) return;
        foreach (var piece in s_pieces) piece.Register();
    }

    /// <summary>The game's category of that name, else the custom category of that name (made on first use).</summary>
    public static Piece.PieceCategory GetCategory(string name)
    {
        if (Enum.TryParse(name, out Piece.PieceCategory category) && Enum.IsDefined(category)) return category;
        var index = s_customCategories.IndexOf(name);
        if (index < 0)
        {
            index = s_customCategories.Count;
            s_customCategories.Add(name);
            CategoryRefreshNeeded = true;
        }
        return (Piece.PieceCategory)(s_gameCategories.Length + index);
    }

    /// <summary>
    /// Gives the Hud one category tab per category, tab i for category i: the game's, then the
    /// custom ones. A missing tab is a copy of the first one under m_pieceCategoryRoot; each tab is
    /// named and labelled with its category.
    /// </summary>
    public static void CreateCategoryTabs()
    {
        var hud = Hud.instance;
        if (!CategoryRefreshNeeded || !hud) return;
        foreach (var piece in s_pieces.Where(p => p.Category.Category == BuildPieceCategory.Custom))
            GetCategory(piece.Category.custom);
        var names = s_gameCategories.Select(c => c.ToString()).Concat(s_customCategories).ToList();
        var tabs = hud.m_pieceCategoryTabs.ToList();
        for (var i = 0; i < names.Count; i++)
        {
            if (i == tabs.Count)
            {
                tabs.Add(i > 0 ? Object.Instantiate(tabs[0]) : new GameObject());
                tabs[i].transform.SetParent(hud.m_pieceCategoryRoot.transform, false);
            }
            tabs[i].name = names[i];
            var label = tabs[i].GetComponentInChildren<TMP_Text>();
            if (label) label.text = names[i];
        }
        hud.m_pieceCategoryTabs = tabs.ToArray();
        CategoryRefreshNeeded = false;
    }
}

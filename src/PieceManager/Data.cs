/*
 * Small builder types collect piece settings: crafting and extension stations, required resources,
 * build category and tools, plus an attribute that carries an internal name. Each Set or Add on
 * the list types appends an entry, so repeated calls add up rather than replace.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using JetBrains.Annotations;
using UnityEngine;

namespace PieceManager;

public class InternalName : Attribute
{
  public readonly string internalName;

  public InternalName(string internalName)
  {
    this.internalName = internalName;
  }
}

[PublicAPI]
public class ExtensionList
{
  public readonly List<ExtensionConfig> ExtensionStations = new();

  public void Set(CraftingTable table, int maxStationDistance = 5)
  {
    ExtensionStations.Add(new ExtensionConfig { Table = table, maxStationDistance = maxStationDistance });
  }

  /// <summary>
  /// Table is set to CraftingTable.Custom to show that the name in the custom field applies, and
  /// maxStationDistance defaults to 5.
  /// </summary>
  public void Set(string customTable, int maxStationDistance = 5)
  {
    ExtensionStations.Add(new ExtensionConfig { Table = CraftingTable.Custom, custom = customTable, maxStationDistance = maxStationDistance });
  }
}

[PublicAPI]
public class CraftingStationList
{
  public readonly List<CraftingStationConfig> Stations = new();

  public void Set(CraftingTable table)
  {
    Stations.Add(new CraftingStationConfig { Table = table });
  }

  public void Set(string customTable)
  {
    Stations.Add(new CraftingStationConfig { Table = CraftingTable.Custom, custom = customTable });
  }
}

[PublicAPI]
public class RequiredResourcesList
{
  public readonly List<Requirement> Requirements = new();

  public void Add(string item, int amount, bool recover)
  {
    Requirements.Add(new Requirement { itemName = item, amount = amount, recover = recover });
  }
}

[PublicAPI]
public class BuildingPieceCategory
{
  public string custom = "";
  public BuildPieceCategory Category;

  public void Set(BuildPieceCategory category)
  {
    Category = category;
  }

  /// <summary>
  /// Unlike the list types, Set overwrites here, and choosing a built-in category afterwards leaves
  /// the old custom string in place.
  /// </summary>
  public void Set(string customCategory)
  {
    Category = BuildPieceCategory.Custom;
    custom = customCategory;
  }
}

[PublicAPI]
public class PieceTool
{
  /// <summary>
  /// This is a HashSet, so adding the same tool name twice keeps only one entry.
  /// </summary>
  public readonly HashSet<string> Tools = new();

  public void Add(string tool)
  {
    Tools.Add(tool);
  }
}

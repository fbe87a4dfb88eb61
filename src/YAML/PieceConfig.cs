/*
 * Holds a set of piece settings as plain read-write properties with no logic of its own.
 * Value-type settings are nullable, so an unset one stays null rather than reading as false or
 * zero.
 */
using System.Collections.Generic;

namespace MagicalMounts.YAML;

public class PieceConfig
{
	public string Name { get; set; }
	public string Description { get; set; }
	public bool? AdminOnly { get; set; }
	public int? Comfort { get; set; }
	public float? Health { get; set; }
	public Dictionary<string, string> DamageModifiers { get; set; }
	public string MaterialType { get; set; }
	public bool? NoRoofWear { get; set; }
	public bool? NoSupportWear { get; set; }
	public bool? AshDamageImmune { get; set; }
	public bool? AshDamageResist { get; set; }
	public bool? Burnable { get; set; }
	public bool? Supports { get; set; }
	public int? MinToolTier { get; set; }
	public string Tools { get; set; }
	public string Category { get; set; }
	public string CustomCategory { get; set; }
	public string CraftingStation { get; set; }
	public string CustomCraftingStation { get; set; }
	/// <summary>
	/// Pairs each string key with one int; dictionary keys are unique, so a key cannot appear
	/// twice.
	/// </summary>
	public Dictionary<string,int> RequiredItems { get; set; }
	public string ExtendsStation { get; set; }
	public string CustomExtendStation { get; set; }
	public float? MaxStationDistance { get; set; }
}

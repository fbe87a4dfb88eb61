/*
 * Describes the shape of one entry in the creature and mount settings files. CharacterConfig
 * carries the stats both share, CreatureConfig adds the wild-only sections (AI, taming, food,
 * armor, rest, spawn, respawn and drops), and MountConfig extends the same base. RangeConfig and
 * DropConfig are nested values used by the spawn and drop settings. Property names become
 * underscored YAML keys, so RunSpeed is read and written as run_speed. The YamlMember aliases
 * override that where an acronym would otherwise be split letter by letter.
 */
using System.Collections.Generic;
using YamlDotNet.Serialization;

namespace MagicalMounts.YAML;

/// <summary>
/// The stats that wild creatures (Creatures.yml) and mounts (Mounts.yml) both keep. A null value
/// means "not set": apply leaves the prefab's own value and a merge fills it in.
/// </summary>
public class CharacterConfig
{
	public float? Health { get; set; }
	public float? Stamina { get; set; }
	public float? StaminaRegen { get; set; }
	public float? StaminaRegenHungry { get; set; }
	/// <summary>
	/// Keyed by damage type name (Blunt, Slash, ...), valued by HitData.DamageModifier name.
	/// </summary>
	public Dictionary<string, string> DamageModifiers { get; set; }

	public float? CrouchSpeed { get; set; }
	public float? WalkSpeed { get; set; }
	public float? Speed { get; set; }
	public float? RunSpeed { get; set; }
	public float? TurnSpeed { get; set; }
	public float? RunTurnSpeed { get; set; }
	public float? Acceleration { get; set; }
	public float? JumpForce { get; set; }
	public float? JumpForceForward { get; set; }
	public float? JumpForceTiredFactor { get; set; }
	public float? JumpStaminaUsage { get; set; }
	public float? AirControl { get; set; }
	/// <summary>
	/// Booleans are nullable too, so each has three states: a missing key is unset and leaves the
	/// prefab's flag, while an explicit false is a real value.
	/// </summary>
	public bool? CanSwim { get; set; }
	public float? SwimDepth { get; set; }
	public float? SwimSpeed { get; set; }
	public float? SwimTurnSpeed { get; set; }
	public float? SwimAcceleration { get; set; }
	public float? FlySlowSpeed { get; set; }
	public float? FlyFastSpeed { get; set; }
	public float? FlyTurnSpeed { get; set; }

	/// <summary>
	/// Kept on the shared base, so a creature entry and a mount entry accept the same flight keys,
	/// written as flight_min_altitude and so on.
	/// </summary>
	public float? FlightMinAltitude { get; set; }
	public float? FlightGroundClearance { get; set; }
	public float? FlightAltitudeDrift { get; set; }
	public float? FlightAltitudeLift { get; set; }
	public float? FlightAscendSpeed { get; set; }
	public float? FlightDescendSpeed { get; set; }
	public float? FlightSprintMultiplier { get; set; }
	public float? FlightSkyPiercerMultiplier { get; set; }
	public float? FlightPowerDiveMultiplier { get; set; }
	public float? FlightMaxSpeed { get; set; }
	public float? FlightMinSpeed { get; set; }
	public float? FlightTurnSpeed { get; set; }
	public float? FlightAcceleration { get; set; }
	public float? FlightDeceleration { get; set; }
	public float? FlightAirDrag { get; set; }
	public float? FlightBankAngleMax { get; set; }
	public float? FlightBankSpeed { get; set; }
	public float? FlightPitchAngleMax { get; set; }
	public float? FlightPitchSpeed { get; set; }
	public float? FlightYawSpeed { get; set; }
	public float? FlightSkyPiercerPitch { get; set; }
	public float? FlightPowerDivePitch { get; set; }
	public float? TiltReturnSmoothTime { get; set; }

	public float? ViewRange { get; set; }
	public float? ViewAngle { get; set; }
	public float? HearRange { get; set; }
	/// <summary>
	/// A number in the file; above zero turns mist vision on.
	/// </summary>
	public float? MistVision { get; set; }
	/// <summary>
	/// These take the same three states: a missing key leaves the prefab's flag as it is, while
	/// false is a real value.
	/// </summary>
	public bool? TolerateFire { get; set; }
	public bool? TolerateWater { get; set; }
	public bool? TolerateSmoke { get; set; }
	public bool? TolerateTar { get; set; }
	public bool? AvoidFire { get; set; }
	public bool? AfraidOfFire { get; set; }
	public bool? AvoidWater { get; set; }
}

/// <summary>
/// Settings for one wild creature as kept in Creatures.yml.
/// </summary>
public class CreatureConfig : CharacterConfig
{
	/// <summary>
	/// A reference type, so a missing name key stays null and counts as unset, the same as a null
	/// number.
	/// </summary>
	public string Name { get; set; }

	public float? AlertRange { get; set; }
	public float? MaxChaseDistance { get; set; }
	public bool? AttackPlayerObjects { get; set; }
	public bool? EnableHuntPlayer { get; set; }
	public bool? CirculateWhileCharging { get; set; }
	public bool? Aggravatable { get; set; }

	public bool? CanBeTamed { get; set; }
	public string Faction { get; set; }
	public string FoodItems { get; set; }
	public float? FedDuration { get; set; }
	public float? TamingTime { get; set; }

	/// <summary>
	/// A missing key deserializes to null and counts as unset, while an empty sequence in the file
	/// ([]) gives an empty list, not null.
	/// </summary>
	public List<string> FoodWhitelist { get; set; }
	public List<string> FoodBlacklist { get; set; }
	public Dictionary<string, float> FlatHealItems { get; set; }
	public float? FoodHealMultiplier { get; set; }
	public float? FoodHealCooldown { get; set; }

	public float? ArmorBufferAmount { get; set; }
	public float? ArmorRegenRate { get; set; }
	public float? ArmorRegenDelay { get; set; }

	public bool? RestEnabled { get; set; }
	/// <summary>
	/// "HH:MM" or a 0-1 day fraction, read by Utils.Time.ParseTimeString.
	/// </summary>
	public string RestStartTime { get; set; }
	public string RestEndTime { get; set; }
	public string RestPiecePrefab { get; set; }
	public float? RestRadius { get; set; }
	public float? RestHealthRegen { get; set; }
	public float? RestStaminaRegen { get; set; }
	public float? RestArmorRegen { get; set; }
	/// <summary>
	/// The aliases keep the keys the file writes; the naming convention alone would give
	/// rest_start_s_f_x.
	/// </summary>
	[YamlMember(Alias = "rest_start_sfx")] public string RestStartSFX { get; set; }
	[YamlMember(Alias = "rest_start_vfx")] public string RestStartVFX { get; set; }
	[YamlMember(Alias = "rest_end_sfx")] public string RestEndSFX { get; set; }
	[YamlMember(Alias = "rest_end_vfx")] public string RestEndVFX { get; set; }

	public bool? CanSpawn { get; set; }
	public bool? SpawnsTamed { get; set; }
	public string Biome { get; set; }
	public string SpecificSpawnArea { get; set; }
	public string ForestSpawn { get; set; }
	public float? SpawnAltitude { get; set; }
	/// <summary>
	/// The whole range is nullable, but its bounds are not: a missing key leaves RequiredAltitude
	/// null, whereas a present mapping with only max set gives Min 0.
	/// </summary>
	public RangeConfig RequiredAltitude { get; set; }
	public RangeConfig RequiredOceanDepth { get; set; }
	public string SpecificSpawnTime { get; set; }
	public string RequiredWeather { get; set; }
	public string RequiredGlobalKey { get; set; }
	public float? SpawnChance { get; set; }
	public int? Maximum { get; set; }
	public int? CheckSpawnInterval { get; set; }
	public RangeConfig GroupSize { get; set; }
	public bool? CanHaveStars { get; set; }
	public bool? AttackImmediately { get; set; }

	public bool? RespawnEnabled { get; set; }
	public float? RespawnCooldown { get; set; }
	public string RespawnPiecePrefab { get; set; }
	public bool? RespawnSaveInventory { get; set; }
	public bool? RespawnDropTombstone { get; set; }
	public string RespawnTombstonePrefab { get; set; }
	/// <summary>
	/// These are aliased for the same reason as the rest effects; without the alias the key would
	/// be respawn_s_f_x.
	/// </summary>
	[YamlMember(Alias = "respawn_sfx")] public string RespawnSFX { get; set; }
	[YamlMember(Alias = "respawn_vfx")] public string RespawnVFX { get; set; }

	/// <summary>
	/// Keyed by item prefab name.
	/// </summary>
	public Dictionary<string, DropConfig> Drops { get; set; }
}

/// <summary>
/// Min and Max are plain floats, so a bound missing inside a present mapping reads as 0. For
/// example, "amount: {max: 3}" yields Min 0, Max 3.
/// </summary>
public class RangeConfig
{
	public float Min { get; set; }
	public float Max { get; set; }
}

/// <summary>
/// One creature drop. A missing Amount or DropChance falls back to 1 when applied.
/// </summary>
public class DropConfig
{
	/// <summary>
	/// When Amount is absent, the whole range is null and falls back to 1. When Amount is present,
	/// any bound left out reads as 0 rather than 1.
	/// </summary>
	public RangeConfig Amount { get; set; }
	public float? DropChance { get; set; }
}

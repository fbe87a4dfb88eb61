namespace MagicalMounts.YAML;

/// <summary>
/// Settings for one mount as kept in Mounts.yml.
/// </summary>
public class MountConfig : CharacterConfig
{
	/// <summary>
	/// The usage rules are kept as text and parsed into their enums only when applied: Type into
	/// MountType, AdminOnly, UseInCombat and UseInVoid into Toggle, BiomeBlocker into
	/// Heightmap.Biome.
	/// </summary>
	public string Type { get; set; }
	public string AdminOnly { get; set; }
	public string UseInCombat { get; set; }
	public string UseInVoid { get; set; }
	public string BiomeBlocker { get; set; }
	public bool? DungeonBlocker { get; set; }
	public int? Cooldown { get; set; }
	/// <summary>
	/// The section a mount is grouped under in the file; the file does not keep it.
	/// </summary>
	public string Category { get; set; }
}

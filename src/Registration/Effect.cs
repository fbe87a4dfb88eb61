/*
 * Loads effect prefabs for the mod's creatures from one asset bundle and keeps a static reference
 * to each, so other code can spawn the sounds and visual effects. RegisterAll is the only entry
 * point. It passes the same bundle name to eight private register methods in a fixed order. Each
 * method calls ItemManager.PrefabManager.RegisterPrefab once per prefab name and stores the
 * returned GameObject in the matching property. Every property stays null until RegisterAll has
 * run, so RegisterAll has to be called before any property is read. The six MountEffect aliases
 * are computed on each read and simply forward to their FX counterparts.
 */
using UnityEngine;

namespace MagicalMounts.Registration
{
  /// <summary>
  /// Static holder with no instance state; all data lives in the auto-properties below. Each setter
  /// is private, so these values can only change inside this class, and only the Register methods
  /// assign them. As static reference-type properties, they all start as null and stay null until
  /// RegisterAll assigns them.
  /// </summary>
  public static class Effect
  {
    /// <summary>
    /// Horse sound prefabs. Each SFX property is filled from a name built as "sfx_mm_" plus the
    /// creature plus the event in snake case. For example, HorseIdleSFX comes from
    /// "sfx_mm_horse_idle" and HorseCorpseDestructionSmallSFX from
    /// "sfx_mm_horse_corpse_destruction_small". Renaming a prefab in the bundle means changing its
    /// string in RegisterHorseEffects, not this declaration.
    /// </summary>
    public static GameObject HorseIdleSFX { get; private set; }
    public static GameObject HorseShoutSFX { get; private set; }
    public static GameObject HorseAlertedSFX { get; private set; }
    public static GameObject HorsePetSFX { get; private set; }
    public static GameObject HorseTamedSFX { get; private set; }
    public static GameObject HorseCritSFX { get; private set; }
    public static GameObject HorseBackstabSFX { get; private set; }
    public static GameObject HorseDeathSFX { get; private set; }
    public static GameObject HorseCorpseDestructionSmallSFX { get; private set; }
    public static GameObject HorseCorpseDestructionMediumSFX { get; private set; }
    public static GameObject HorseAttackHitSFX { get; private set; }
    public static GameObject HorseAttackKickSFX { get; private set; }
    public static GameObject HorseAttackStompSFX { get; private set; }
    public static GameObject HorseGroundslamSFX { get; private set; }
    public static GameObject HorseRockDestroyedSFX { get; private set; }

    /// <summary>
    /// Horse visual prefabs. VFX properties load names that begin with "fx_mm_", not "vfx_mm_". For
    /// example, HorseHitsparksVFX is read from "fx_mm_horse_hitsparks" and HorseWaterSurfaceVFX
    /// from "fx_mm_horse_water_surface".
    /// </summary>
    public static GameObject HorsePetVFX { get; private set; }
    public static GameObject HorseTamedVFX { get; private set; }
    public static GameObject HorseSoothedVFX { get; private set; }
    public static GameObject HorseHitVFX { get; private set; }
    public static GameObject HorseCritVFX { get; private set; }
    public static GameObject HorseHitsparksVFX { get; private set; }
    public static GameObject HorseGroundslamVFX { get; private set; }
    public static GameObject HorseBackstabVFX { get; private set; }
    public static GameObject HorseDeathVFX { get; private set; }
    public static GameObject HorseDeathStatueVFX { get; private set; }
    public static GameObject HorseCorpseDestructionSmallVFX { get; private set; }
    public static GameObject HorseCorpseDestructionMediumVFX { get; private set; }
    public static GameObject HorseWaterSurfaceVFX { get; private set; }

    /// <summary>
    /// The six mood visuals use the suffixes happy, hurt, angry, scared, suspicious and content, as
    /// in "fx_mm_horse_mood_happy". Deer and wolf declare the same six; raven and dragon declare no
    /// mood properties.
    /// </summary>
    public static GameObject HorseMoodHappyVFX { get; private set; }
    public static GameObject HorseMoodHurtVFX { get; private set; }
    public static GameObject HorseMoodAngryVFX { get; private set; }
    public static GameObject HorseMoodScaredVFX { get; private set; }
    public static GameObject HorseMoodSuspiciousVFX { get; private set; }
    public static GameObject HorseMoodContentVFX { get; private set; }

    // ==================== DEER EFFECTS ====================
    public static GameObject DeerIdleSFX { get; private set; }
    /// <summary>
    /// Deer sounds match the horse sound list name for name, including Kick and Stomp. Only the
    /// creature segment of each prefab name changes, for example "sfx_mm_deer_attack_kick". A new
    /// event added to one of these creatures has to be declared and registered separately for each
    /// one.
    /// </summary>
    public static GameObject DeerShoutSFX { get; private set; }
    public static GameObject DeerAlertedSFX { get; private set; }
    public static GameObject DeerPetSFX { get; private set; }
    public static GameObject DeerTamedSFX { get; private set; }
    public static GameObject DeerCritSFX { get; private set; }
    public static GameObject DeerBackstabSFX { get; private set; }
    public static GameObject DeerDeathSFX { get; private set; }
    public static GameObject DeerCorpseDestructionSmallSFX { get; private set; }
    public static GameObject DeerCorpseDestructionMediumSFX { get; private set; }
    public static GameObject DeerAttackHitSFX { get; private set; }
    public static GameObject DeerAttackKickSFX { get; private set; }
    public static GameObject DeerAttackStompSFX { get; private set; }
    public static GameObject DeerGroundslamSFX { get; private set; }
    public static GameObject DeerRockDestroyedSFX { get; private set; }

    /// <summary>
    /// Deer visuals match the horse visual list, including DeathStatue and WaterSurface. They are
    /// loaded from "fx_mm_deer_..." names in RegisterDeerEffects.
    /// </summary>
    public static GameObject DeerPetVFX { get; private set; }
    public static GameObject DeerTamedVFX { get; private set; }
    public static GameObject DeerSoothedVFX { get; private set; }
    public static GameObject DeerHitVFX { get; private set; }
    public static GameObject DeerCritVFX { get; private set; }
    public static GameObject DeerHitsparksVFX { get; private set; }
    public static GameObject DeerGroundslamVFX { get; private set; }
    public static GameObject DeerBackstabVFX { get; private set; }
    public static GameObject DeerDeathVFX { get; private set; }
    public static GameObject DeerDeathStatueVFX { get; private set; }
    public static GameObject DeerCorpseDestructionSmallVFX { get; private set; }
    public static GameObject DeerCorpseDestructionMediumVFX { get; private set; }
    public static GameObject DeerWaterSurfaceVFX { get; private set; }

    /// <summary>
    /// Deer mood visuals, loaded from "fx_mm_deer_mood_happy" through "fx_mm_deer_mood_content" in
    /// the same order as the horse set.
    /// </summary>
    public static GameObject DeerMoodHappyVFX { get; private set; }
    public static GameObject DeerMoodHurtVFX { get; private set; }
    public static GameObject DeerMoodAngryVFX { get; private set; }
    public static GameObject DeerMoodScaredVFX { get; private set; }
    public static GameObject DeerMoodSuspiciousVFX { get; private set; }
    public static GameObject DeerMoodContentVFX { get; private set; }

    // ==================== WOLF EFFECTS ====================
    public static GameObject WolfIdleSFX { get; private set; }
    /// <summary>
    /// Wolf sounds use the same event names as horse and deer, Kick and Stomp included.
    /// WolfAttackKickSFX is loaded from "sfx_mm_wolf_attack_kick" and WolfAttackStompSFX from
    /// "sfx_mm_wolf_attack_stomp".
    /// </summary>
    public static GameObject WolfShoutSFX { get; private set; }
    public static GameObject WolfAlertedSFX { get; private set; }
    public static GameObject WolfPetSFX { get; private set; }
    public static GameObject WolfTamedSFX { get; private set; }
    public static GameObject WolfCritSFX { get; private set; }
    public static GameObject WolfBackstabSFX { get; private set; }
    public static GameObject WolfDeathSFX { get; private set; }
    public static GameObject WolfCorpseDestructionSmallSFX { get; private set; }
    public static GameObject WolfCorpseDestructionMediumSFX { get; private set; }
    public static GameObject WolfAttackHitSFX { get; private set; }
    public static GameObject WolfAttackKickSFX { get; private set; }
    public static GameObject WolfAttackStompSFX { get; private set; }
    public static GameObject WolfGroundslamSFX { get; private set; }
    public static GameObject WolfRockDestroyedSFX { get; private set; }

    /// <summary>
    /// Wolf visuals, matching the horse and deer visual sets and loaded from "fx_mm_wolf_..."
    /// names.
    /// </summary>
    public static GameObject WolfPetVFX { get; private set; }
    public static GameObject WolfTamedVFX { get; private set; }
    public static GameObject WolfSoothedVFX { get; private set; }
    public static GameObject WolfHitVFX { get; private set; }
    public static GameObject WolfCritVFX { get; private set; }
    public static GameObject WolfHitsparksVFX { get; private set; }
    public static GameObject WolfGroundslamVFX { get; private set; }
    public static GameObject WolfBackstabVFX { get; private set; }
    public static GameObject WolfDeathVFX { get; private set; }
    public static GameObject WolfDeathStatueVFX { get; private set; }
    public static GameObject WolfCorpseDestructionSmallVFX { get; private set; }
    public static GameObject WolfCorpseDestructionMediumVFX { get; private set; }
    public static GameObject WolfWaterSurfaceVFX { get; private set; }

    /// <summary>
    /// Wolf mood visuals, the same six moods as horse and deer, for example
    /// "fx_mm_wolf_mood_scared".
    /// </summary>
    public static GameObject WolfMoodHappyVFX { get; private set; }
    public static GameObject WolfMoodHurtVFX { get; private set; }
    public static GameObject WolfMoodAngryVFX { get; private set; }
    public static GameObject WolfMoodScaredVFX { get; private set; }
    public static GameObject WolfMoodSuspiciousVFX { get; private set; }
    public static GameObject WolfMoodContentVFX { get; private set; }

    // ==================== RAVEN EFFECTS ====================
    public static GameObject RavenIdleSFX { get; private set; }
    /// <summary>
    /// Raven sounds differ from horse, deer and wolf. There are no Pet or Tamed sounds, and there
    /// is a single creature-specific attack, AttackBiteSFX from "sfx_mm_raven_attack_bite", in
    /// place of Kick and Stomp. Code that picks a sound by creature must not expect a RavenPetSFX
    /// or RavenTamedSFX property.
    /// </summary>
    public static GameObject RavenShoutSFX { get; private set; }
    public static GameObject RavenAlertedSFX { get; private set; }
    public static GameObject RavenCritSFX { get; private set; }
    public static GameObject RavenBackstabSFX { get; private set; }
    public static GameObject RavenDeathSFX { get; private set; }
    public static GameObject RavenCorpseDestructionSmallSFX { get; private set; }
    public static GameObject RavenCorpseDestructionMediumSFX { get; private set; }
    public static GameObject RavenAttackHitSFX { get; private set; }
    public static GameObject RavenAttackBiteSFX { get; private set; }
    public static GameObject RavenGroundslamSFX { get; private set; }
    public static GameObject RavenRockDestroyedSFX { get; private set; }

    /// <summary>
    /// Raven visuals leave out Pet, Tamed, Soothed, WaterSurface and all mood effects that the
    /// ground creatures have. Only the nine combat, death and corpse visuals listed here exist.
    /// </summary>
    public static GameObject RavenHitVFX { get; private set; }
    public static GameObject RavenCritVFX { get; private set; }
    public static GameObject RavenHitsparksVFX { get; private set; }
    public static GameObject RavenBackstabVFX { get; private set; }
    public static GameObject RavenGroundslamVFX { get; private set; }
    public static GameObject RavenDeathVFX { get; private set; }
    public static GameObject RavenDeathStatueVFX { get; private set; }
    public static GameObject RavenCorpseDestructionSmallVFX { get; private set; }
    public static GameObject RavenCorpseDestructionMediumVFX { get; private set; }

    // ==================== DRAGON EFFECTS ====================
    public static GameObject DragonIdleSFX { get; private set; }
    /// <summary>
    /// Dragon sounds include both DragonHitSFX ("sfx_mm_dragon_hit") and DragonAttackHitSFX
    /// ("sfx_mm_dragon_attack_hit"). These are separate prefabs, so one cannot stand in for the
    /// other. Melee and Ranged replace the Kick and Stomp pair used by horse, deer and wolf.
    /// </summary>
    public static GameObject DragonShoutSFX { get; private set; }
    public static GameObject DragonAlertedSFX { get; private set; }
    public static GameObject DragonPetSFX { get; private set; }
    public static GameObject DragonTamedSFX { get; private set; }
    public static GameObject DragonHitSFX { get; private set; }
    public static GameObject DragonCritSFX { get; private set; }
    public static GameObject DragonBackstabSFX { get; private set; }
    public static GameObject DragonGroundslamSFX { get; private set; }
    public static GameObject DragonDeathSFX { get; private set; }
    public static GameObject DragonCorpseDestructionSmallSFX { get; private set; }
    public static GameObject DragonCorpseDestructionMediumSFX { get; private set; }
    public static GameObject DragonAttackHitSFX { get; private set; }
    public static GameObject DragonAttackMeleeSFX { get; private set; }
    public static GameObject DragonAttackRangedSFX { get; private set; }
    public static GameObject DragonRockDestroyedSFX { get; private set; }
    /// <summary>
    /// Projectile, blocker and flying sounds belong to the dragon alone; no other creature declares
    /// them. Each has a matching "sfx_mm_dragon_..." string in RegisterDragonEffects.
    /// </summary>
    public static GameObject DragonProjectileLaunchSFX { get; private set; }
    public static GameObject DragonProjectileExplodeSFX { get; private set; }
    public static GameObject DragonBlockerHitSFX { get; private set; }
    public static GameObject DragonBlockerDestroyedSFX { get; private set; }
    public static GameObject DragonFlyingSFX { get; private set; }

    /// <summary>
    /// Dragon visuals share the horse set (pet, tamed, soothed, hit, crit, hitsparks, backstab,
    /// groundslam, death, statue, corpse and water surface). They add roar, melee, ranged and
    /// blocker visuals and have no mood visuals.
    /// </summary>
    public static GameObject DragonPetVFX { get; private set; }
    public static GameObject DragonTamedVFX { get; private set; }
    public static GameObject DragonSoothedVFX { get; private set; }
    public static GameObject DragonHitVFX { get; private set; }
    public static GameObject DragonCritVFX { get; private set; }
    public static GameObject DragonHitsparksVFX { get; private set; }
    public static GameObject DragonBackstabVFX { get; private set; }
    public static GameObject DragonGroundslamVFX { get; private set; }
    public static GameObject DragonDeathVFX { get; private set; }
    public static GameObject DragonDeathStatueVFX { get; private set; }
    public static GameObject DragonCorpseDestructionSmallVFX { get; private set; }
    public static GameObject DragonCorpseDestructionMediumVFX { get; private set; }
    /// <summary>
    /// DragonRoarVFX has no sound property of the same name. The dragon's other vocal sounds are
    /// Idle, Shout and Alerted above.
    /// </summary>
    public static GameObject DragonRoarVFX { get; private set; }
    public static GameObject DragonAttackMeleeVFX { get; private set; }
    public static GameObject DragonAttackRangedVFX { get; private set; }
    public static GameObject DragonBlockerHitVFX { get; private set; }
    public static GameObject DragonBlockerDestroyedVFX { get; private set; }
    public static GameObject DragonWaterSurfaceVFX { get; private set; }

    // ==================== MISC EFFECTS ====================
    public static GameObject UnicornRainbowSledgeSwingSFX { get; private set; }
    /// <summary>
    /// Sledge and block effects loaded in RegisterMiscEffects rather than under any creature. Their
    /// names start with "sfx_mm_unicorn_rainbow_" and "fx_mm_unicorn_rainbow_".
    /// </summary>
    public static GameObject UnicornRainbowSledgeIronHitSFX { get; private set; }
    public static GameObject UnicornRainbowMetalBlockedSFX { get; private set; }
    /// <summary>
    /// PlayerWhistleSFX is loaded from "sfx_mm_player_whistle". Like the unicorn effects, it is
    /// registered in RegisterMiscEffects.
    /// </summary>
    public static GameObject PlayerWhistleSFX { get; private set; }

    /// <summary>
    /// Only the iron hit and the blocked result have a visual here. The swing has a sound and no
    /// matching VFX property.
    /// </summary>
    public static GameObject UnicornRainbowSledgeIronHitVFX { get; private set; }
    public static GameObject UnicornRainbowBlockedVFX { get; private set; }

    // ==================== CREATURE FOOTSTEP EFFECTS ====================
    public static GameObject CreatureFootstepSwimSFX { get; private set; }

    /// <summary>
    /// Generic footstep visuals shared by all creatures rather than kept per species. Swimming has
    /// a sound, CreatureFootstepSwimSFX, and no visual. Jog and Run have visuals and no sound
    /// property.
    /// </summary>
    public static GameObject CreatureFootstepJogVFX { get; private set; }
    public static GameObject CreatureFootstepRunVFX { get; private set; }
    public static GameObject CreatureFootstepClimbVFX { get; private set; }
    public static GameObject CreatureFootstepGroundClimbVFX { get; private set; }
    public static GameObject CreatureFootstepWaterVFX { get; private set; }
    public static GameObject CreatureFootstepTarVFX { get; private set; }
    /// <summary>
    /// The three Land properties load "fx_mm_creature_land", "fx_mm_creature_land_water" and
    /// "fx_mm_creature_land_tar". Unlike the other footstep names, these leave out "footstep", so
    /// the property name cannot be turned into the prefab name by rule alone.
    /// </summary>
    public static GameObject CreatureFootstepLandVFX { get; private set; }
    public static GameObject CreatureFootstepLandWaterVFX { get; private set; }
    public static GameObject CreatureFootstepLandTarVFX { get; private set; }

    // Surface-specific footsteps
    public static GameObject CreatureFootstepGrassLandVFX { get; private set; }
    /// <summary>
    /// Grass, wood and stone each have Land, Jog and Run variants named
    /// "fx_mm_creature_footstep_&lt;surface&gt;_&lt;gait&gt;". For example,
    /// CreatureFootstepGrassRunVFX comes from "fx_mm_creature_footstep_grass_run".
    /// </summary>
    public static GameObject CreatureFootstepGrassJogVFX { get; private set; }
    public static GameObject CreatureFootstepGrassRunVFX { get; private set; }

    public static GameObject CreatureFootstepWoodLandVFX { get; private set; }
    public static GameObject CreatureFootstepWoodJogVFX { get; private set; }
    public static GameObject CreatureFootstepWoodRunVFX { get; private set; }

    public static GameObject CreatureFootstepStoneLandVFX { get; private set; }
    public static GameObject CreatureFootstepStoneJogVFX { get; private set; }
    public static GameObject CreatureFootstepStoneRunVFX { get; private set; }

    /// <summary>
    /// Mud has only Jog and Run. A lookup that expects a Land or Walk variant for every surface
    /// gets nothing for mud.
    /// </summary>
    public static GameObject CreatureFootstepMudJogVFX { get; private set; }
    public static GameObject CreatureFootstepMudRunVFX { get; private set; }

    public static GameObject CreatureFootstepSnowLandVFX { get; private set; }
    /// <summary>
    /// Snow and ash are the only surfaces with a Walk variant, giving four gaits each: Land, Walk,
    /// Jog and Run.
    /// </summary>
    public static GameObject CreatureFootstepSnowWalkVFX { get; private set; }
    public static GameObject CreatureFootstepSnowJogVFX { get; private set; }
    public static GameObject CreatureFootstepSnowRunVFX { get; private set; }

    public static GameObject CreatureFootstepAshLandVFX { get; private set; }
    public static GameObject CreatureFootstepAshWalkVFX { get; private set; }
    public static GameObject CreatureFootstepAshJogVFX { get; private set; }
    public static GameObject CreatureFootstepAshRunVFX { get; private set; }

    // Lava splash VFX
    public static GameObject CreatureLavasplashMediumVFX { get; private set; }
    /// <summary>
    /// The two lava splash sizes load from "fx_mm_creature_lavasplash_medium" and
    /// "fx_mm_creature_lavasplash_large". There is no small size.
    /// </summary>
    public static GameObject CreatureLavasplashLargeVFX { get; private set; }

    // ==================== TRANSFORM EFFECTS ====================
    public static GameObject TransformVanillaSFX { get; private set; }
    /// <summary>
    /// Both transform effects are assigned inside RegisterMiscEffects, from "sfx_mm_vanilla_summon"
    /// and "fx_mm_vanilla_summon". Unlike the VFX properties elsewhere, the visual one ends in
    /// "FX".
    /// </summary>
    public static GameObject TransformVanillaFX { get; private set; }

    // ==================== EXISTING MOUNT EFFECTS ====================
    public static GameObject HorseMountSFXEffect { get; private set; }
    /// <summary>
    /// Summon effects, one SFX and one FX per mount kind. Each pair is assigned at the end of its
    /// creature's register method, from "sfx_mm_&lt;kind&gt;_summon" and
    /// "fx_mm_&lt;kind&gt;_summon". Undead has only this pair and no other effects.
    /// </summary>
    public static GameObject HorseMountFXEffect { get; private set; }
    public static GameObject UndeadMountSFXEffect { get; private set; }
    public static GameObject UndeadMountFXEffect { get; private set; }
    public static GameObject DeerMountSFXEffect { get; private set; }
    public static GameObject DeerMountFXEffect { get; private set; }
    public static GameObject WolfMountSFXEffect { get; private set; }
    public static GameObject WolfMountFXEffect { get; private set; }
    public static GameObject RavenMountSFXEffect { get; private set; }
    public static GameObject RavenMountFXEffect { get; private set; }
    public static GameObject DragonMountSFXEffect { get; private set; }
    public static GameObject DragonMountFXEffect { get; private set; }

    /// <summary>
    /// Read-only aliases that return the current FX summon prefab each time they are read, so they
    /// follow the underlying property. They return null before RegisterAll has run. No alias exists
    /// for the SFX halves.
    /// </summary>
    public static GameObject HorseMountEffect => HorseMountFXEffect;
    public static GameObject UndeadMountEffect => UndeadMountFXEffect;
    public static GameObject DeerMountEffect => DeerMountFXEffect;
    public static GameObject WolfMountEffect => WolfMountFXEffect;
    public static GameObject RavenMountEffect => RavenMountFXEffect;
    public static GameObject DragonMountEffect => DragonMountFXEffect;

    /// <summary>
    /// Loads and stores every effect prefab from the named bundle. Each property with a setter is
    /// assigned once per call, through eight private methods run in the order below. The same
    /// bundleName goes to every RegisterPrefab call, so all prefabs must be in that one bundle. If
    /// a call throws, the assignments after it do not run, and those properties keep their earlier
    /// values: null on a first run. Calling this again overwrites each property with whatever the
    /// new calls return.
    /// </summary>
    public static void RegisterAll(string bundleName)
    {
      // Horse goes first; its method also fills the horse summon pair that HorseMountEffect reads.
      RegisterHorseEffects(bundleName);
      // Undead registers only its two summon prefabs, then the remaining creatures follow.
      RegisterUndeadEffects(bundleName);
      RegisterDeerEffects(bundleName);
      RegisterWolfEffects(bundleName);
      RegisterRavenEffects(bundleName);
      RegisterDragonEffects(bundleName);
      // Misc covers the unicorn sledge effects, the player whistle and the transform effects.
      RegisterMiscEffects(bundleName);
      // Footsteps come last and are the only shared, non-species effects.
      RegisterFootstepEffects(bundleName);
    }

    /// <summary>
    /// Runs RegisterPrefab for the horse, once per horse property, grouped as sounds, visuals,
    /// moods and summon. Each returned GameObject is stored unchanged, without a null check, so a
    /// reader gets exactly what RegisterPrefab returned.
    /// </summary>
    private static void RegisterHorseEffects(string bundleName)
    {
      // The third argument is the literal "assets" on every call here; only the prefab name
      // changes between lines.
      HorseIdleSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_idle", "assets");
      HorseShoutSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_shout", "assets");
      HorseAlertedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_alerted", "assets");
      HorsePetSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_pet", "assets");
      HorseTamedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_tamed", "assets");
      HorseCritSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_crit", "assets");
      HorseBackstabSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_backstab", "assets");
      HorseDeathSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_death", "assets");
      HorseCorpseDestructionSmallSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_corpse_destruction_small", "assets");
      HorseCorpseDestructionMediumSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_corpse_destruction_medium", "assets");
      HorseAttackHitSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_attack_hit", "assets");
      HorseAttackKickSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_attack_kick", "assets");
      HorseAttackStompSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_attack_stomp", "assets");
      HorseGroundslamSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_groundslam", "assets");
      HorseRockDestroyedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_rock_destroyed", "assets");

      // From here the names use the "fx_mm_horse_" prefix for the visual properties.
      HorsePetVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_pet", "assets");
      HorseTamedVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_tamed", "assets");
      HorseSoothedVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_soothed", "assets");
      HorseHitVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_hit", "assets");
      HorseCritVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_crit", "assets");
      HorseHitsparksVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_hitsparks", "assets");
      HorseGroundslamVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_groundslam", "assets");
      HorseBackstabVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_backstab", "assets");
      HorseDeathVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_death", "assets");
      HorseDeathStatueVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_death_statue", "assets");
      HorseCorpseDestructionSmallVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_corpse_destruction_small", "assets");
      HorseCorpseDestructionMediumVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_corpse_destruction_medium", "assets");
      HorseWaterSurfaceVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_water_surface", "assets");

      // The six mood prefabs, in the same order as their declarations.
      HorseMoodHappyVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_mood_happy", "assets");
      HorseMoodHurtVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_mood_hurt", "assets");
      HorseMoodAngryVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_mood_angry", "assets");
      HorseMoodScaredVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_mood_scared", "assets");
      HorseMoodSuspiciousVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_mood_suspicious", "assets");
      HorseMoodContentVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_mood_content", "assets");

      // The summon pair read later through HorseMountEffect, which returns only
      // HorseMountFXEffect.
      HorseMountSFXEffect = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_horse_summon", "assets");
      HorseMountFXEffect = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_horse_summon", "assets");
    }

    /// <summary>
    /// Fills only the undead summon pair. UndeadMountEffect reads UndeadMountFXEffect, which stays
    /// null until this runs.
    /// </summary>
    private static void RegisterUndeadEffects(string bundleName)
    {
      UndeadMountSFXEffect = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_undead_summon", "assets");
      UndeadMountFXEffect = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_undead_summon", "assets");
    }

    /// <summary>
    /// Follows the same layout as RegisterHorseEffects with "deer" in each prefab name. A change to
    /// one creature's list usually needs the same change in the horse and wolf methods to keep the
    /// sets aligned.
    /// </summary>
    private static void RegisterDeerEffects(string bundleName)
    {
      DeerIdleSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_idle", "assets");
      DeerShoutSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_shout", "assets");
      DeerAlertedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_alerted", "assets");
      DeerPetSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_pet", "assets");
      DeerTamedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_tamed", "assets");
      DeerCritSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_crit", "assets");
      DeerBackstabSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_backstab", "assets");
      DeerDeathSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_death", "assets");
      DeerCorpseDestructionSmallSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_corpse_destruction_small", "assets");
      DeerCorpseDestructionMediumSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_corpse_destruction_medium", "assets");
      DeerAttackHitSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_attack_hit", "assets");
      DeerAttackKickSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_attack_kick", "assets");
      DeerAttackStompSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_attack_stomp", "assets");
      DeerGroundslamSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_groundslam", "assets");
      DeerRockDestroyedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_rock_destroyed", "assets");

      DeerPetVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_pet", "assets");
      DeerTamedVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_tamed", "assets");
      DeerSoothedVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_soothed", "assets");
      DeerHitVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_hit", "assets");
      DeerCritVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_crit", "assets");
      DeerHitsparksVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_hitsparks", "assets");
      DeerGroundslamVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_groundslam", "assets");
      DeerBackstabVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_backstab", "assets");
      DeerDeathVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_death", "assets");
      DeerDeathStatueVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_death_statue", "assets");
      DeerCorpseDestructionSmallVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_corpse_destruction_small", "assets");
      DeerCorpseDestructionMediumVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_corpse_destruction_medium", "assets");
      DeerWaterSurfaceVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_water_surface", "assets");

      DeerMoodHappyVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_mood_happy", "assets");
      DeerMoodHurtVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_mood_hurt", "assets");
      DeerMoodAngryVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_mood_angry", "assets");
      DeerMoodScaredVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_mood_scared", "assets");
      DeerMoodSuspiciousVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_mood_suspicious", "assets");
      DeerMoodContentVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_mood_content", "assets");

      // Deer summon pair, exposed through DeerMountEffect for the FX half.
      DeerMountSFXEffect = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_deer_summon", "assets");
      DeerMountFXEffect = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_deer_summon", "assets");
    }

    /// <summary>
    /// Same layout and event list as the horse and deer methods, with "wolf" in every prefab name.
    /// </summary>
    private static void RegisterWolfEffects(string bundleName)
    {
      WolfIdleSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_idle", "assets");
      WolfShoutSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_shout", "assets");
      WolfAlertedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_alerted", "assets");
      WolfPetSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_pet", "assets");
      WolfTamedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_tamed", "assets");
      WolfCritSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_crit", "assets");
      WolfBackstabSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_backstab", "assets");
      WolfDeathSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_death", "assets");
      WolfCorpseDestructionSmallSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_corpse_destruction_small", "assets");
      WolfCorpseDestructionMediumSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_corpse_destruction_medium", "assets");
      WolfAttackHitSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_attack_hit", "assets");
      WolfAttackKickSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_attack_kick", "assets");
      WolfAttackStompSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_attack_stomp", "assets");
      WolfGroundslamSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_groundslam", "assets");
      WolfRockDestroyedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_rock_destroyed", "assets");

      WolfPetVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_pet", "assets");
      WolfTamedVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_tamed", "assets");
      WolfSoothedVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_soothed", "assets");
      WolfHitVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_hit", "assets");
      WolfCritVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_crit", "assets");
      WolfHitsparksVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_hitsparks", "assets");
      WolfGroundslamVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_groundslam", "assets");
      WolfBackstabVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_backstab", "assets");
      WolfDeathVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_death", "assets");
      WolfDeathStatueVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_death_statue", "assets");
      WolfCorpseDestructionSmallVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_corpse_destruction_small", "assets");
      WolfCorpseDestructionMediumVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_corpse_destruction_medium", "assets");
      WolfWaterSurfaceVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_water_surface", "assets");

      WolfMoodHappyVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_mood_happy", "assets");
      WolfMoodHurtVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_mood_hurt", "assets");
      WolfMoodAngryVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_mood_angry", "assets");
      WolfMoodScaredVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_mood_scared", "assets");
      WolfMoodSuspiciousVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_mood_suspicious", "assets");
      WolfMoodContentVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_mood_content", "assets");

      // Wolf summon pair; WolfMountEffect returns the FX half.
      WolfMountSFXEffect = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_wolf_summon", "assets");
      WolfMountFXEffect = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_wolf_summon", "assets");
    }

    /// <summary>
    /// Registers the smaller raven set: sounds, then combat, death and corpse visuals, then the
    /// summon pair. It has no pet, tamed, soothed, mood or water surface entries.
    /// </summary>
    private static void RegisterRavenEffects(string bundleName)
    {
      RavenIdleSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_idle", "assets");
      RavenShoutSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_shout", "assets");
      RavenAlertedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_alerted", "assets");
      RavenCritSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_crit", "assets");
      RavenBackstabSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_backstab", "assets");
      RavenDeathSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_death", "assets");
      RavenCorpseDestructionSmallSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_corpse_destruction_small", "assets");
      RavenCorpseDestructionMediumSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_corpse_destruction_medium", "assets");
      RavenAttackHitSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_attack_hit", "assets");
      // The raven's only creature-specific attack sound, in place of the Kick and Stomp pair.
      RavenAttackBiteSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_attack_bite", "assets");
      RavenGroundslamSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_groundslam", "assets");
      RavenRockDestroyedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_rock_destroyed", "assets");

      RavenHitVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_raven_hit", "assets");
      RavenCritVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_raven_crit", "assets");
      RavenHitsparksVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_raven_hitsparks", "assets");
      RavenBackstabVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_raven_backstab", "assets");
      RavenGroundslamVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_raven_groundslam", "assets");
      RavenDeathVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_raven_death", "assets");
      RavenDeathStatueVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_raven_death_statue", "assets");
      RavenCorpseDestructionSmallVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_raven_corpse_destruction_small", "assets");
      RavenCorpseDestructionMediumVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_raven_corpse_destruction_medium", "assets");

      // Raven summon pair, read through RavenMountEffect for the FX half.
      RavenMountSFXEffect = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_raven_summon", "assets");
      RavenMountFXEffect = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_raven_summon", "assets");
    }

    /// <summary>
    /// Registers the largest creature set: sounds, then visuals, then the summon pair. It adds
    /// projectile, blocker, flying, roar and ranged entries that no other creature has.
    /// </summary>
    private static void RegisterDragonEffects(string bundleName)
    {
      DragonIdleSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_idle", "assets");
      DragonShoutSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_shout", "assets");
      DragonAlertedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_alerted", "assets");
      DragonPetSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_pet", "assets");
      DragonTamedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_tamed", "assets");
      // "sfx_mm_dragon_hit" is a separate prefab from "sfx_mm_dragon_attack_hit" on the AttackHit
      // line below.
      DragonHitSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_hit", "assets");
      DragonCritSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_crit", "assets");
      DragonBackstabSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_backstab", "assets");
      DragonGroundslamSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_groundslam", "assets");
      DragonDeathSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_death", "assets");
      DragonCorpseDestructionSmallSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_corpse_destruction_small", "assets");
      DragonCorpseDestructionMediumSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_corpse_destruction_medium", "assets");
      DragonAttackHitSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_attack_hit", "assets");
      DragonAttackMeleeSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_attack_melee", "assets");
      DragonAttackRangedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_attack_ranged", "assets");
      DragonRockDestroyedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_rock_destroyed", "assets");
      // Launch and explode are two separate prefabs; code that plays a full projectile sequence
      // needs both.
      DragonProjectileLaunchSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_projectile_launch", "assets");
      DragonProjectileExplodeSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_projectile_explode", "assets");
      DragonBlockerHitSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_blocker_hit", "assets");
      DragonBlockerDestroyedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_blocker_destroyed", "assets");
      // DragonFlyingSFX is the only movement sound registered for a single creature; all other
      // movement effects are the shared footstep prefabs.
      DragonFlyingSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_flying", "assets");

      DragonPetVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_pet", "assets");
      DragonTamedVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_tamed", "assets");
      DragonSoothedVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_soothed", "assets");
      DragonHitVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_hit", "assets");
      DragonCritVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_crit", "assets");
      DragonHitsparksVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_hitsparks", "assets");
      DragonBackstabVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_backstab", "assets");
      DragonGroundslamVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_groundslam", "assets");
      DragonDeathVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_death", "assets");
      DragonDeathStatueVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_death_statue", "assets");
      DragonCorpseDestructionSmallVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_corpse_destruction_small", "assets");
      DragonCorpseDestructionMediumVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_corpse_destruction_medium", "assets");
      // Roar, melee, ranged and the two blocker visuals exist only for the dragon.
      DragonRoarVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_roar", "assets");
      DragonAttackMeleeVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_attack_melee", "assets");
      DragonAttackRangedVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_attack_ranged", "assets");
      DragonBlockerHitVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_blocker_hit", "assets");
      DragonBlockerDestroyedVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_blocker_destroyed", "assets");
      DragonWaterSurfaceVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_water_surface", "assets");

      // Dragon summon pair, exposed through DragonMountEffect for the FX half.
      DragonMountSFXEffect = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_dragon_summon", "assets");
      DragonMountFXEffect = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_dragon_summon", "assets");
    }

    /// <summary>
    /// Registers the effects not tied to one creature, including the transform pair whose
    /// properties are declared in their own section. Sounds come first, then visuals.
    /// </summary>
    private static void RegisterMiscEffects(string bundleName)
    {
      UnicornRainbowSledgeSwingSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_unicorn_rainbow_sledge_swing", "assets");
      UnicornRainbowSledgeIronHitSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_unicorn_rainbow_sledge_iron_hit", "assets");
      UnicornRainbowMetalBlockedSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_unicorn_rainbow_metal_blocked", "assets");
      // The whistle is registered here with the misc effects, not with any creature.
      PlayerWhistleSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_player_whistle", "assets");
      // TransformVanillaSFX is assigned here, alongside the misc sounds.
      TransformVanillaSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_vanilla_summon", "assets");

      UnicornRainbowSledgeIronHitVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_unicorn_rainbow_sledge_iron_hit", "assets");
      UnicornRainbowBlockedVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_unicorn_rainbow_blocked", "assets");
      // The visual half of the transform pair, stored in TransformVanillaFX.
      TransformVanillaFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_vanilla_summon", "assets");
    }

    /// <summary>
    /// Registers the shared creature footstep and splash effects: the one swim sound first, then
    /// general gait visuals, then surface-specific gaits, then lava splashes. All of them use the
    /// "creature" segment in place of a species name.
    /// </summary>
    private static void RegisterFootstepEffects(string bundleName)
    {
      // This is the only footstep sound registered here; every other entry in this method is a
      // visual.
      CreatureFootstepSwimSFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "sfx_mm_creature_footstep_swim", "assets");

      CreatureFootstepJogVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_jog", "assets");
      CreatureFootstepRunVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_run", "assets");
      CreatureFootstepClimbVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_climb", "assets");
      CreatureFootstepGroundClimbVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_ground_climb", "assets");
      CreatureFootstepWaterVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_water", "assets");
      CreatureFootstepTarVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_tar", "assets");
      // The three Land entries use "fx_mm_creature_land..." names without "footstep", unlike the
      // lines above.
      CreatureFootstepLandVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_land", "assets");
      CreatureFootstepLandWaterVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_land_water", "assets");
      CreatureFootstepLandTarVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_land_tar", "assets");

      // Surface-specific footsteps
      CreatureFootstepGrassLandVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_grass_land", "assets");
      // Surface gaits follow "fx_mm_creature_footstep_<surface>_<gait>". For example, grass plus
      // jog gives "fx_mm_creature_footstep_grass_jog".
      CreatureFootstepGrassJogVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_grass_jog", "assets");
      CreatureFootstepGrassRunVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_grass_run", "assets");

      CreatureFootstepWoodLandVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_wood_land", "assets");
      CreatureFootstepWoodJogVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_wood_jog", "assets");
      CreatureFootstepWoodRunVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_wood_run", "assets");

      CreatureFootstepStoneLandVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_stone_land", "assets");
      CreatureFootstepStoneJogVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_stone_jog", "assets");
      CreatureFootstepStoneRunVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_stone_run", "assets");

      // Mud registers Jog and Run only, matching the two mud properties.
      CreatureFootstepMudJogVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_mud_jog", "assets");
      CreatureFootstepMudRunVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_mud_run", "assets");

      // Snow and ash each register four gaits, including the Walk variants that no other surface
      // has.
      CreatureFootstepSnowLandVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_snow_land", "assets");
      CreatureFootstepSnowWalkVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_snow_walk", "assets");
      CreatureFootstepSnowJogVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_snow_jog", "assets");
      CreatureFootstepSnowRunVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_snow_run", "assets");

      CreatureFootstepAshLandVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_ash_land", "assets");
      CreatureFootstepAshWalkVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_ash_walk", "assets");
      CreatureFootstepAshJogVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_ash_jog", "assets");
      CreatureFootstepAshRunVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_footstep_ash_run", "assets");

      // Medium and large lava splashes are registered last; no other size is declared.
      CreatureLavasplashMediumVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_lavasplash_medium", "assets");
      CreatureLavasplashLargeVFX = ItemManager.PrefabManager.RegisterPrefab(bundleName, "fx_mm_creature_lavasplash_large", "assets");
    }
  }
}

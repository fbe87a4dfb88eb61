using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using HarmonyLib;
using MagicalMounts.Patches.Creature.Systems;
using MagicalMounts.Utils;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.AI;

/// <summary>
/// Handles the follow key for the local player. The state here is static and shared, so a single
/// follow flag covers every creature and one press acts on the whole group rather than on each
/// creature separately.
/// </summary>
public static class Follow
{
    /// <summary>
    /// Seconds between accepted toggles. Only a press that reaches creatures restarts it. A press
    /// that ends in a message, such as nothing owned or nothing in range, leaves the cooldown
    /// alone.
    /// </summary>
    private const float ToggleCooldown = 1f;
    private static bool _isFollowing;
    private static float _lastToggleTime;
    /// <summary>
    /// True only while the key handler sends its own Tameable.Command calls, so the Command postfix
    /// can tell those calls apart from all others.
    /// </summary>
    private static bool _isExecutingCommand;
    /// <summary>
    /// Applies follow or stop to one creature through its AI and writes the result into its ZDO, so
    /// the state travels with the creature.
    /// </summary>
    private static void HandleForceFollow(MonsterAI monsterAI, ZDOID playerID, bool follow)
    {
        Character? character = monsterAI.GetComponent<Character>();
        if (character == null) return;

        // Play animation and sound for any creature when follow command is issued
        if (follow)
        {
            PlayCreatureFollowEffects(character);
        }

        // Handle flying creature landing logic for all species if FlyToGround is enabled
        if (character.m_flying && MagicalMounts.Registration.Config.FlyToGround?.Value == true)
        {
            // Check if a landing routine is already running for this character
            if (_landingRoutines.TryGetValue(character, out var existingRoutine))
            {
                // Stop the existing routine
                if (character.gameObject.activeInHierarchy && Player.m_localPlayer != null)
                {
                    Player.m_localPlayer.StopCoroutine(existingRoutine);
                }
                // The entry is dropped even when the coroutine could not be stopped, so a stale
                // handle never blocks a new routine for this character.
                _landingRoutines.Remove(character);
            }

            // If follow is enabled, start the landing routine
            if (follow && Player.m_localPlayer != null)
            {
                // The routine runs on the local player, so it ends if that player object is
                // destroyed. Any older routine for this character has already been stopped above,
                // which keeps it to one per character.
                Coroutine routine = Player.m_localPlayer.StartCoroutine(LandingRoutine(character, playerID));
                _landingRoutines[character] = routine;
            }
        }

        if (follow)
        {
            monsterAI.ResetPatrolPoint();
            monsterAI.SetFollowTarget(ZNetScene.instance.FindInstance(playerID));
        }
        else
        {
            monsterAI.SetFollowTarget(null);
            monsterAI.SetPatrolPoint();
        }

        if (character.m_nview != null && character.m_nview.IsValid())
        {
            ZDO? zdo = character.m_nview.GetZDO();
            if (zdo != null)
            {
                zdo.Set("mm_following", follow);
                // Store the player ID for consistent follow checks
                if (follow)
                {
                    // The ZDOID is stored in its string form. It is cleared to an empty string
                    // when stopping, not left stale.
                    zdo.Set("mm_follow_playerid", playerID.ToString());
                }
                else
                {
                    // Clear the stored player ID when not following
                    zdo.Set("mm_follow_playerid", "");
                    
                    // Also clear the native ZDOVars.s_follow key
                    // This ensures the native BaseAI.UpdateAI() won't resume following
                    zdo.Set(ZDOVars.s_follow, "");
                }
            }
        }
    }
    
    /// <summary>
    /// Types of creatures with different audio/animation characteristics
    /// </summary>
    private enum CreatureType
    {
        Horse,
        UndeadHorse,
        Deer,
        Wolf,
        Raven,
        Dragon
    }
    
    /// <summary>
    /// Audio/animation mappings for creature types
    /// </summary>
    private static readonly Dictionary<CreatureType, string> CREATURE_FOLLOW_ANIMATION_TRIGGERS = new()
    {
        { CreatureType.Horse, "follow" },
        { CreatureType.UndeadHorse, "follow" }, // Same as normal horses
        { CreatureType.Deer, "follow" },
        { CreatureType.Wolf, "follow" },
        { CreatureType.Raven, "follow" },
        { CreatureType.Dragon, "follow" }
    };
    
    private static readonly Dictionary<CreatureType, string> CREATURE_FOLLOW_SFX_PREFABS = new()
    {
        { CreatureType.Horse, "sfx_mm_horse_shout" },
        { CreatureType.UndeadHorse, "sfx_mm_horse_shout" }, // Same as normal horses
        { CreatureType.Deer, "sfx_mm_deer_shout" },
        { CreatureType.Wolf, "sfx_mm_wolf_shout" },
        { CreatureType.Raven, "sfx_mm_raven_shout" },
        { CreatureType.Dragon, "sfx_mm_dragon_shout" }
    };
    
    /// <summary>
    /// Plays animation and sound effects when creature follow command is issued
    /// </summary>
    private static void PlayCreatureFollowEffects(Character character)
    {
        if (character == null) return;
        
        // Determine creature type
        CreatureType? creatureType = DetermineCreatureType(character);
        if (creatureType == null) return;
        
        // Both tables hold every enum value, so these lookups cannot throw for any type that
        // DetermineCreatureType returns.
        CreatureType type = creatureType.Value;
        string animationTrigger = CREATURE_FOLLOW_ANIMATION_TRIGGERS[type];
        string sfxPrefab = CREATURE_FOLLOW_SFX_PREFABS[type];
        
        // Check if animation is enabled for this creature type
        bool playAnimation = MagicalMounts.Registration.Config.CreatureFollowAnimation.Value;
        // The global switch gates everything, and a per-species switch can only turn it off
        // further. Types without a case below keep the global value.
        if (playAnimation)
        {
            switch (type)
            {
                case CreatureType.Horse:
                    playAnimation = MagicalMounts.Registration.Config.HorseFollowAnimation.Value;
                    break;
                case CreatureType.UndeadHorse:
                    playAnimation = MagicalMounts.Registration.Config.UndeadHorseFollowAnimation.Value;
                    break;
                case CreatureType.Deer:
                    playAnimation = MagicalMounts.Registration.Config.DeerFollowAnimation.Value;
                    break;
                case CreatureType.Wolf:
                    playAnimation = MagicalMounts.Registration.Config.WolfFollowAnimation.Value;
                    break;
            }
        }
        
        // Check if sound is enabled for this creature type
        bool playSound = MagicalMounts.Registration.Config.CreatureFollowSound.Value;
        if (playSound)
        {
            switch (type)
            {
                case CreatureType.Horse:
                    playSound = MagicalMounts.Registration.Config.HorseFollowSound.Value;
                    break;
                case CreatureType.UndeadHorse:
                    playSound = MagicalMounts.Registration.Config.UndeadHorseFollowSound.Value;
                    break;
                case CreatureType.Deer:
                    playSound = MagicalMounts.Registration.Config.DeerFollowSound.Value;
                    break;
                case CreatureType.Wolf:
                    playSound = MagicalMounts.Registration.Config.WolfFollowSound.Value;
                    break;
            }
        }
        
        // Play animation if enabled
        if (playAnimation)
        {
            Animator? animator = character.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                // Check if the animation trigger exists in the animator
                if (HasAnimatorParameter(animator, animationTrigger))
                {
                    // Checked first because SetTrigger on a parameter the controller lacks makes
                    // Unity log a warning on every call.
                    animator.SetTrigger(animationTrigger);
                }
            }
        }
        
        // Play sound effect if enabled
        if (playSound && ZNetScene.instance != null)
        {
            GameObject? sfxPrefabObj = ZNetScene.instance.GetPrefab(sfxPrefab);
            if (sfxPrefabObj != null)
            {
                Object.Instantiate(sfxPrefabObj,
                    character.transform.position + Vector3.up,
                    Quaternion.identity);
            }
        }
    }
    
    /// <summary>
    /// Determines creature type from character
    /// </summary>
    private static CreatureType? DetermineCreatureType(Character character)
    {
        if (character == null) return null;
        
        // Lowercased so matching ignores case. The order of checks matters: the horse branch
        // excludes "undead", so "mm_undead_fire_wild" falls through to UndeadHorse.
        // "mm_unicorn_white_wild" and "mm_pegasus_black_wild" count as Horse.
        string prefabName = global::Utils.GetPrefabName(character.gameObject).ToLowerInvariant();
        
        // Simple pattern matching based on MagicalMounts prefab names
        if ((prefabName.Contains("horse") ||
             prefabName.Contains("unicorn") ||
             prefabName.Contains("pegasus")) &&
            !prefabName.Contains("undead"))
            return CreatureType.Horse;
            
        if (prefabName.Contains("undead"))
            return CreatureType.UndeadHorse;
            
        if (prefabName.Contains("deer"))
            return CreatureType.Deer;
            
        if (prefabName.Contains("wolf"))
            return CreatureType.Wolf;
            
        // Names matching none of the checks, such as the "mm_dragon_" prefabs, return null and get
        // no follow effects.
        return null; // Unknown creature type
    }

    /// <summary>
    /// Plays animation and sound effects when player follow command is issued
    /// </summary>
    private static void PlayPlayerFollowEffects(Player player)
    {
        if (player == null) return;
        
        // Play animation if enabled
        if (MagicalMounts.Registration.Config.PlayerFollowAnimation.Value)
        {
            // Use emote animation for player following
            player.m_zanim.SetTrigger(PLAYER_FOLLOW_ANIMATION_TRIGGER);
        }
        
        // Play sound effect if enabled
        PlayPlayerSoundEffect(player);
    }
    
    /// <summary>
    /// Plays sound effect when player follow command is issued
    /// </summary>
    private static void PlayPlayerSoundEffect(Player player)
    {
        if (player == null) return;
        
        // Play sound effect if enabled
        if (MagicalMounts.Registration.Config.PlayerFollowSound.Value && 
            ZNetScene.instance != null)
        {
            GameObject? sfxPrefab = ZNetScene.instance.GetPrefab(PLAYER_FOLLOW_SFX_PREFAB);
            if (sfxPrefab != null)
            {
                Object.Instantiate(sfxPrefab,
                    player.transform.position + Vector3.up,
                    Quaternion.identity);
            }
        }
    }
    
    /// <summary>
    /// Checks if an animator has a specific parameter
    /// </summary>
    private static bool HasAnimatorParameter(Animator animator, string paramName)
    {
        // Exact, case-sensitive name match against the controller's parameters.
        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.name == paramName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Caps a flying creature's altitude just above the ground below the player until it has come down near the player
    /// </summary>
    private static IEnumerator LandingRoutine(Character character, ZDOID playerID)
    {
        // Ends quietly if the creature, its AI or the player cannot be found. The player is looked
        // up by ZDOID, so it must be loaded on this client.
        if (character == null) yield break;

        MonsterAI? monsterAI = character.GetComponent<MonsterAI>();
        if (monsterAI == null) yield break;

        Player? player = ZNetScene.instance.FindInstance(playerID)?.GetComponent<Player>();
        if (player == null) yield break;

        Vector3 landingPos = player.transform.position;
        // The higher of terrain and player height is used, so a player on a structure sets the
        // level. Example: terrain at 30 and player at 34 give a landing y of 36 and an altitude
        // cap of 37.
        float groundHeight = Mathf.Max(ZoneSystem.instance.GetGroundHeight(landingPos), landingPos.y);
        landingPos.y = groundHeight + 2f;
        character.m_maxAirAltitude = landingPos.y + 1f;

        // Gives up after 10 seconds of game time, even if the creature never got close.
        float timeout = 10f;
        float startTime = Time.time;
        while (Time.time - startTime < timeout)
        {
            if (character == null) break;

            // Track the player's current position
            landingPos = player.transform.position;
            // Recomputed every frame so the cap follows the player while they move.
            groundHeight = Mathf.Max(ZoneSystem.instance.GetGroundHeight(landingPos), landingPos.y);
            landingPos.y = groundHeight + 2f;
            character.m_maxAirAltitude = landingPos.y + 1f;

            Vector3 creaturePos = character.transform.position;
            // The creature's y is replaced with the landing height, so this measures horizontal
            // distance only. Height is checked separately below.
            float distToLanding = Vector3.Distance(new Vector3(creaturePos.x, landingPos.y, creaturePos.z), landingPos);
            // Done when within 5 m horizontally and 3 m vertically. Example: a creature 4 m away
            // at y 34.5, against a landing y of 32, qualifies.
            if (distToLanding < 5f && Mathf.Abs(creaturePos.y - landingPos.y) < 3f)
            {
                break;
            }

            yield return null;
        }

        if (character != null)
        {
            // Reached only after the loop ends. Removing the entry lets a later follow start a
            // fresh routine.
            _landingRoutines.Remove(character);
        }
    }
    
    // Track last ridden creature for "Follow last creature" feature
    private static ZDOID _lastRiddenCreatureZDOID = ZDOID.None;

    // Track landing routines per character to prevent multiple routines and handle cancellation
    private static readonly Dictionary<Character, Coroutine> _landingRoutines = new Dictionary<Character, Coroutine>();
    
    // Animation trigger name for the player's follow command
    private const string PLAYER_FOLLOW_ANIMATION_TRIGGER = "emote_comehere";
    
    // SFX prefab name for the player's follow command
    private const string PLAYER_FOLLOW_SFX_PREFAB = "sfx_mm_player_whistle";

    /// <summary>
    /// Serves two jobs. CommandablePatch makes these prefabs commandable, and ValidCreatureNames,
    /// built from this list, limits which creatures the follow key and last-ridden tracking accept.
    /// </summary>
    private static readonly string[] CREATURE_PREFAB_NAMES =
    {
        // Horses
        "mm_horse_white_wild", "mm_horse_black_wild", "mm_horse_gray_wild", "mm_horse_brown_wild",
        "mm_horse_palomino_wild", "mm_horse_cosmic_wild",
        // Unicorns
        "mm_unicorn_white_wild", "mm_unicorn_black_wild",
        // Pegasus
        "mm_pegasus_white_wild", "mm_pegasus_black_wild",
        // Undead Horses
        "mm_undead_fire_wild", "mm_undead_ice_wild", "mm_undead_toxic_wild",
        "mm_undead_rotten_wild", "mm_undead_cosmic_wild",
        // Deers
        "mm_deer_white_wild", "mm_deer_black_wild", "mm_deer_red_wild", "mm_deer_brown_wild",
        "mm_deer_white_magic_wild", "mm_deer_black_magic_wild", "mm_deer_red_magic_wild", "mm_deer_cosmic_wild",
        // Wolves
        "mm_wolf_white_wild", "mm_wolf_black_wild", "mm_wolf_gray_wild",
        "mm_wolf_timber_wild", "mm_wolf_star_wild", "mm_wolf_cosmic_wild",
        // Dragons
        "mm_dragon_red_wild", "mm_dragon_black_wild", "mm_dragon_green_wild",
        "mm_dragon_brown_wild", "mm_dragon_cosmic_wild"
    };

    // Keep this updated with any added creature types
    // This HashSet contains all valid MagicalMounts creature names
    // If you add new creature types, add their names to CREATURE_PREFAB_NAMES
    public static readonly HashSet<string> ValidCreatureNames = new HashSet<string>(CREATURE_PREFAB_NAMES, System.StringComparer.OrdinalIgnoreCase);
    
    /// <summary>
    /// Runs after ZNetScene.Awake, once prefabs are registered. Changing the prefab means every
    /// instance spawned from it afterwards is commandable too.
    /// </summary>
    [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
    private static class CommandablePatch
    {
        private static void Postfix(ZNetScene __instance)
        {
            // Make creatures commandable on scene awake, rather than checking on each interact
            foreach (string prefabName in CREATURE_PREFAB_NAMES)
            {
                GameObject? prefab = ZNetScene.instance.GetPrefab(prefabName);
                if (prefab != null && prefab.TryGetComponent<Tameable>(out var tameable))
                {
                    tameable.m_commandable = true;
                }
            }
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.Update))]
    private static class PlayerUpdatePatch
    {
        private static void Postfix(Player __instance)
        {
            // Note that this patch only works for the local player, not other players
            if (__instance != Player.m_localPlayer) return;
            // Debounce check: if toggle occurred recently, skip to prevent spam exploit
            if (Time.time - _lastToggleTime < ToggleCooldown) return;

            // Player cannot issue commands while mounted
            // They must dismount first to prevent conflicts with riding mechanics
            if (__instance.IsRiding())
            {
                return;
            }

            // Ignore the follow key while chat, console, menus or the map are open
            if (Chat.instance != null && Chat.instance.HasFocus()) return;
            if (Console.IsVisible()) return;
            if (TextInput.IsVisible()) return;
            if (Menu.IsVisible()) return;
            if (InventoryGui.IsVisible()) return;
            if (StoreGui.IsVisible()) return;
            if (Minimap.IsOpen()) return;
            
            // Only MainKey is read, so any modifiers set on the shortcut are ignored. Shift is
            // read separately below as the single-target modifier.
            bool buttonPressed = MagicalMounts.Registration.Config.FollowKey != null && ZInput.GetKeyDown(MagicalMounts.Registration.Config.FollowKey.Value.MainKey);
            
            // Prevent follow commands when UI elements are open to avoid spam in menus
            if (!buttonPressed || UIInputBlocker.IsUIOpen()) return;
            
            // An unset Follow entry counts as enabled.
            if (!(MagicalMounts.Registration.Config.Follow?.Value ?? true))
            {
                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, "Creature follow system is disabled");
                return;
            }

            // Holding Shift targets only the last ridden creature
            bool isModified = ZInput.GetKey(KeyCode.LeftShift) || ZInput.GetKey(KeyCode.RightShift);
            
            // Filter: Tamed, owned by the current player, and a MagicalMounts creature
            string currentPlayerSteamId = Ownership.GetPlayerSteamId(__instance);
            // Candidates need a Tameable, a MonsterAI and a ZDO with "tamed" set to true.
            var tameables = Character.GetAllCharacters()
                .Where(x =>
                {
                    if (x != null && x.TryGetComponent<Tameable>(out var tameable) && x.TryGetComponent<MonsterAI>(out var monsterAI))
                    {
                        ZDO? zdo = x.m_nview?.GetZDO();
                        return zdo?.GetBool("tamed", false) == true;
                    }
                    return false;
                })
                .Where(x =>
                {
                    // The first filter only passes characters whose ZDO exists, so no null check
                    // is needed here.
                    ZDO zdo = x.m_nview.GetZDO();
                    // An empty owner id never matches, even when the player's own id is empty, so
                    // creatures with no recorded owner are excluded.
                    string tamedBySteamId = zdo.GetString("tamed_owner_steamid", "");
                    
                    // Check if creature prefab name is in our valid MagicalMounts creatures list
                    // This ensures only MagicalMounts creatures can be commanded
                    string prefabName = global::Utils.GetPrefabName(x.gameObject);
                    // Matching ignores case. A second try strips the "(Clone)" suffix.
                    bool isValidCreature = Follow.ValidCreatureNames.Contains(prefabName) || 
                                         Follow.ValidCreatureNames.Contains(prefabName.Replace("(Clone)", ""));

                    // Creature must be tamed by current player
                    return !string.IsNullOrEmpty(tamedBySteamId) && tamedBySteamId == currentPlayerSteamId && isValidCreature;
                })
                .ToList();
            
            // Check for "last ridden creature" modifier (Shift + Key)
            if (isModified && _lastRiddenCreatureZDOID != ZDOID.None)
            {
                // Try to find the last ridden creature
                Character? lastCreature = tameables.FirstOrDefault(x => x.m_nview?.GetZDO()?.m_uid == _lastRiddenCreatureZDOID);
                // With Shift, the last ridden creature must be loaded, tamed and owned by this
                // player, or the press ends with a message. If no creature has been ridden yet,
                // Shift still commands the whole group.
                if (lastCreature != null)
                {
                    // Override tameables to only contain the last ridden creature
                    tameables = new List<Character> { lastCreature };
                }
                else
                {
                    MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, "Last ridden creature not found or out of range");
                    return;
                }
            }

            // Check if there are any valid creatures
            if (tameables.Count() == 0)
            {
                // This setting only changes the wording. The owner filter above applies either
                // way.
                if (MagicalMounts.Registration.Config.Ownership.Value)
                {
                    MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, $"You don't own any tamed creatures");
                }
                else
                {
                    MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, $"No tamed creatures found");
                }
            }
            else
            {
                // Validate against both maximum distance and ground distance for flying creatures
                // The Range config applies to ground distance
                // The AirRange config applies to total distance (for flying creatures)
                float maxDistance = MagicalMounts.Registration.Config.Range?.Value ?? 75f; // Ground distance
                // These defaults are used when the config entries are null.
                float maxAirDistance = MagicalMounts.Registration.Config.AirRange?.Value ?? 150f; // Air distance
                
                // The air limit applies to flying creatures and to any creature more than 5 m
                // above the player, and both limits get 5 m extra. Distance is full 3D in both
                // cases. Example with defaults: a ground creature 100 m away fails against 80, but
                // the same creature 10 m above the player passes against 155.
                List<Character> inRange = tameables.Where(creature =>
                {
                    Vector3 playerPos = __instance.transform.position;
                    Vector3 creaturePos = creature.transform.position;
                    
                    // Calculate total distance (for flying creatures)
                    float totalDistance = Vector3.Distance(creaturePos, playerPos);
                    
                    // Determine which distance limit to apply
                    float applicableDistance;
                    
                    // For flying creatures OR creatures that are high in the air,
                    // use the airRange limit
                    if (creature.m_flying || creaturePos.y > playerPos.y + 5f)
                    {
                        applicableDistance = maxAirDistance;
                    }
                    else
                    {
                        // For ground creatures, use the ground distance limit
                        // Range config acts as true ground distance for ground creatures
                        applicableDistance = maxDistance;
                    }
                    
                    // Apply a small tolerance on top of the configured range
                    float tolerance = 5f; // Small tolerance in meters
                    
                    // Compare against the applicable distance limit with tolerance
                    return totalDistance <= applicableDistance + tolerance;
                }).ToList();

                if (inRange.Count() == 0)
                {
                    // The message accounts for both ground and air distance limits
                    MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, 
                        $"No tamed creatures in range (max: {maxDistance}m, air: {maxAirDistance}m). Total owned: {tameables.Count()}");
                }
                else
                {
                    // Toggle follow state ONLY if Shift is not held
                    if (!isModified)
                    {
                        // Without Shift the shared flag simply flips, whatever the individual
                        // creatures are doing.
                        _isFollowing = !_isFollowing;
                    }
                    else
                    {
                        // For single-target (Shift), use the expected state (opposite of current)
                        Character? firstCreature = inRange.FirstOrDefault();
                        if (firstCreature != null)
                        {
                            MonsterAI? ai = firstCreature.GetComponent<MonsterAI>();
                            if (ai != null)
                            {
                                // With Shift the target state is the opposite of the first
                                // creature's current state. One press then toggles that creature,
                                // even if the shared flag says otherwise.
                                _isFollowing = ai.GetFollowTarget() == null;
                            }
                        }
                    }
                    // The cooldown starts here, once the target state is decided.
                    _lastToggleTime = Time.time;

                    string message = _isFollowing ?
                        $"Your creatures will now follow you ({inRange.Count()}/{tameables.Count()})" :
                        $"Your creatures will no longer follow you ({inRange.Count()}/{tameables.Count()})";
                    MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, message);

                    // Play player animation & sound when following is STARTED
                    if (_isFollowing)
                    {
                        // Only starting to follow plays the player's emote and whistle. Stopping
                        // is silent.
                        PlayPlayerFollowEffects(__instance);
                    }

                    // Set flag BEFORE making changes to prevent race conditions with SyncFollowStatePatch
                    _isExecutingCommand = true;

                    // Tameable.Command is used as a toggle here. It is sent only where the
                    // creature's live follow target disagrees with _isFollowing, so creatures
                    // already in the wanted state are left alone.
                    foreach (Character? creature in inRange)
                    {
                        Tameable? tameable = creature.GetComponent<Tameable>();
                        MonsterAI? monsterAI = creature.GetComponent<MonsterAI>();
                        if (tameable != null && tameable.m_commandable && monsterAI != null)
                        {
                            // Check the creature's actual follow state, not our cached state
                            bool creatureIsFollowing = monsterAI.GetFollowTarget() != null;
                            
                            // Only send follow commands if creature's actual state differs from desired state
                            if (creatureIsFollowing != _isFollowing)
                            {
                                // Use the game's command system without its own message
                                tameable.Command(Player.m_localPlayer, false);
                                HandleForceFollow(monsterAI, __instance.GetZDOID(), _isFollowing);
                            }
                        }
                    }

                    // Cleared right after the loop. Every Command postfix that ran in between
                    // returned early.
                    _isExecutingCommand = false;
                }
            }
        }
    }

    // Sync _isFollowing ONLY when other players issue commands (not during our own manual execution)
    [HarmonyPatch(typeof(Tameable), nameof(Tameable.Command))]
    private static class SyncFollowStatePatch
    {
        /// <summary>
        /// Runs after every Tameable.Command on this client outside the follow-key loop. It copies
        /// that creature's resulting state into the shared flag, so the next key press toggles from
        /// what was last commanded.
        /// </summary>
        private static void Postfix(Tameable __instance)
        {
            if (__instance == null) return;
            if (_isExecutingCommand) return;

            string prefabName = global::Utils.GetPrefabName(__instance.gameObject);
            // Any prefab starting with "mm_" counts here, which is a looser test than
            // ValidCreatureNames.
            if (!prefabName.StartsWith("mm_")) return;

            MonsterAI? monsterAI = __instance.GetComponent<MonsterAI>();
            if (monsterAI != null)
            {
                bool currentState = monsterAI.GetFollowTarget() != null;
                _isFollowing = currentState;
                // Play animation + sound when another player makes creatures follow
                if (currentState)
                {
                    // Effects play only when the command left the creature following.
                    PlayCreatureFollowEffects(__instance.GetComponent<Character>());
                }
            }
        }
    }

    // Patch to track the last ridden creature
    [HarmonyPatch(typeof(Player), nameof(Player.AttachStart))]
    private static class TrackLastRiddenCreaturePatch
    {
        /// <summary>
        /// Records the creature the local player mounts, for use as the Shift target. A ZDOID is
        /// kept instead of the object, so it can still be matched after the creature unloads and
        /// reloads.
        /// </summary>
        private static void Postfix(Player __instance)
        {
            // Get the creature that we're attaching to
            if (__instance != Player.m_localPlayer) return;
            if (__instance.m_attachPoint == null) return;
            
            // The Character is searched from the attach point upward through its parents.
            Character? creature = __instance.m_attachPoint.GetComponentInParent<Character>();
            if (creature == null) return;
            
            // Check if it's a MagicalMounts creature
            string prefabName = global::Utils.GetPrefabName(creature.gameObject);
            if (!(Follow.ValidCreatureNames.Contains(prefabName) || 
                  Follow.ValidCreatureNames.Contains(prefabName.Replace("(Clone)", "")))) return;
            
            // Store the creature's ZDOID
            ZNetView nview = creature.GetComponent<ZNetView>();
            if (nview != null && nview.IsValid())
                {
                    ZDO? zdo = nview.GetZDO();
                    if (zdo != null)
                        _lastRiddenCreatureZDOID = zdo.m_uid;
                }
        }
    }
}

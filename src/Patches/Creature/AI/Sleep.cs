/*
 * Lets tamed creatures whose prefab names are registered be put to sleep and woken, and makes them
 * rest at a chosen building piece during a daily time window. The sleep, resting and manual-wakeup
 * flags live in each creature's ZDO, so every client and a reloaded creature read the same state;
 * the sleep and manual-wakeup keys hash the same strings in Sleep and Rest, so both classes share
 * them. Rest, driven by Update on the owner, walks the creature to the nearest matching piece,
 * calls Sleep to put it to sleep there and regenerates health, stamina and armor until the window
 * ends. The Harmony patches add the toggle key and hover hint, block plain interaction while
 * asleep, skip the normal AI while resting or asleep, and wake the creature on a new follow target
 * or on damage. A manual wakeup during a rest window ends the rest and keeps it awake until the
 * window has passed.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using HarmonyLib;
using MagicalMounts.Patches.Creature.Systems;
using MagicalMounts.Registration;
using MagicalMounts.Utils;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.AI
{
    /// <summary>
    /// Static helpers with no per-creature fields: the only local state is the name registry, and
    /// every sleep state is read from and written to the creature's ZDO. PutToSleep, WakeUp and
    /// ToggleSleep return false without changing anything for a null or untamed character or one
    /// whose net view is missing or invalid.
    /// </summary>
    public static class Sleep
    {
        private static readonly int s_SleepKey = "mm_sleeping".GetStableHashCode();
        /// <summary>
        /// Same string as Rest.ZDO_MANUAL_WAKEUP, so WakeUp and ToggleSleep write the very flag
        /// that Rest.Update and UpdateResting read.
        /// </summary>
        private static readonly int s_ManualWakeupKey = "RestBehavior_ManualWakeup".GetStableHashCode();
        private const string k_WakeupTrigger = "wakeup";
        private const string k_SleepTrigger = "sleep";
        /// <summary>
        /// Filled by Init and RegisterCreature and read only by CanSleep; a HashSet ignores
        /// duplicate names and matches them exactly, including case.
        /// </summary>
        private static readonly HashSet<string> s_SleepableCreatures = new HashSet<string>();

        /// <summary>
        /// Registers thirty-four wild prefab names; creatures whose names are not in the set are
        /// ignored by CanSleep and so by every patch below.
        /// </summary>
        public static void Init()
        {
            RegisterCreature("mm_horse_white_wild");
            RegisterCreature("mm_horse_black_wild");
            RegisterCreature("mm_horse_brown_wild");
            RegisterCreature("mm_horse_gray_wild");
            RegisterCreature("mm_horse_palomino_wild");
            RegisterCreature("mm_horse_cosmic_wild");
            RegisterCreature("mm_unicorn_white_wild");
            RegisterCreature("mm_unicorn_black_wild");
            RegisterCreature("mm_pegasus_white_wild");
            RegisterCreature("mm_pegasus_black_wild");
            RegisterCreature("mm_undead_fire_wild");
            RegisterCreature("mm_undead_ice_wild");
            RegisterCreature("mm_undead_toxic_wild");
            RegisterCreature("mm_undead_rotten_wild");
            RegisterCreature("mm_undead_cosmic_wild");
            RegisterCreature("mm_deer_white_wild");
            RegisterCreature("mm_deer_black_wild");
            RegisterCreature("mm_deer_red_wild");
            RegisterCreature("mm_deer_brown_wild");
            RegisterCreature("mm_deer_white_magic_wild");
            RegisterCreature("mm_deer_black_magic_wild");
            RegisterCreature("mm_deer_red_magic_wild");
            RegisterCreature("mm_deer_cosmic_wild");
            RegisterCreature("mm_wolf_white_wild");
            RegisterCreature("mm_wolf_black_wild");
            RegisterCreature("mm_wolf_gray_wild");
            RegisterCreature("mm_wolf_timber_wild");
            RegisterCreature("mm_wolf_star_wild");
            RegisterCreature("mm_wolf_cosmic_wild");
            RegisterCreature("mm_dragon_red_wild");
            RegisterCreature("mm_dragon_black_wild");
            RegisterCreature("mm_dragon_green_wild");
            RegisterCreature("mm_dragon_brown_wild");
            RegisterCreature("mm_dragon_cosmic_wild");
        }

        /// <summary>
        /// The name must equal what Utils.GetPrefabName returns for the creature's GameObject, or
        /// CanSleep will never match it.
        /// </summary>
        public static void RegisterCreature(string prefabName)
        {
            s_SleepableCreatures.Add(prefabName);
        }

        /// <summary>
        /// Returns false for a null object, for an empty or null prefab name and for any name not
        /// registered.
        /// </summary>
        public static bool CanSleep(GameObject gameObject)
        {
            if (gameObject == null) return false;

            string prefabName = global::Utils.GetPrefabName(gameObject);
            return !string.IsNullOrEmpty(prefabName) && s_SleepableCreatures.Contains(prefabName);
        }

        /// <summary>
        /// Reads the replicated flag rather than any local field, so every client with a valid view
        /// gets the same answer; false when the view is missing or invalid.
        /// </summary>
        public static bool IsAsleep(Character character)
        {
            if (character == null || character.m_nview == null || !character.m_nview.IsValid()) return false;
            return character.m_nview.GetZDO().GetBool(s_SleepKey);
        }

        /// <summary>
        /// Sets the flag, then freezes the creature locally: AI targets cleared, movement stopped
        /// and the body made kinematic. Unlike WakeUp it keeps the ownership it claims.
        /// </summary>
        public static bool PutToSleep(Character character)
        {
            if (character == null || character.m_nview == null || !character.m_nview.IsValid() ||
                !character.IsTamed()) return false;

            // Ownership is taken first so that the ZDO write below and the AI changes are made by
            // the owner.
            if (!character.m_nview.IsOwner()) character.m_nview.ClaimOwnership();

            ZDO zdo = character.m_nview.GetZDO();
            zdo.Set(s_SleepKey, true);

            // The animation trigger is sent only when this client owns the animation sync;
            // otherwise the flag alone records the state.
            if (character.m_zanim != null && character.m_zanim.IsOwner())
            {
                character.m_zanim.SetTrigger(k_SleepTrigger);
            }

            // With m_sleeping true and no targets, MonsterAISleepPatch.UpdateAI keeps skipping the
            // normal AI on later frames while the flag stays set.
            MonsterAI monsterAI = character.GetComponent<MonsterAI>();
            if (monsterAI != null)
            {
                monsterAI.m_sleeping = true;
                monsterAI.m_targetCreature = null;
                monsterAI.m_targetStatic = null;
                monsterAI.ResetPatrolPoint();
            }

            character.SetMoveDir(Vector3.zero);
            character.SetRun(false);

            // A kinematic body is not moved by physics, so the sleeper stays put; WakeUp,
            // StopResting, UpdateAI and OnDamage each turn this off again.
            if (character.m_body != null && !character.m_body.isKinematic)
            {
                character.m_body.isKinematic = true;
            }

            return true;
        }

        /// <summary>
        /// Clears the flag and undoes the freeze from PutToSleep. With isManualWakeup the shared
        /// manual-wakeup flag is also set, which makes Rest.Update end a rest in progress and not
        /// begin a new one until the window is over.
        /// </summary>
        public static bool WakeUp(Character character, bool isManualWakeup = false)
        {
            if (character == null || character.m_nview == null || !character.m_nview.IsValid() ||
                !character.IsTamed()) return false;

            ZDO zdo = character.m_nview.GetZDO();
            // The current owner is read before any claim so that ownership can be handed back at
            // the end.
            long originalOwner = zdo.GetOwner();
            bool wasOwner = character.m_nview.IsOwner();

            if (!wasOwner) character.m_nview.ClaimOwnership();

            zdo.Set(s_SleepKey, false);
            if (isManualWakeup) zdo.Set(s_ManualWakeupKey, true);

            character.m_zanim.SetTrigger(k_WakeupTrigger);

            MonsterAI monsterAI = character.GetComponent<MonsterAI>();
            if (monsterAI != null)
            {
                monsterAI.m_sleeping = false;
                monsterAI.ResetPatrolPoint();

                if (character.m_body != null && character.m_body.isKinematic)
                {
                    character.m_body.isKinematic = false;
                    character.m_body.linearVelocity = Vector3.zero;
                }

                // Reapplying the follow target runs the SetFollowTarget postfix; the flag is
                // already false at this point, so that postfix does not call WakeUp again.
                if (monsterAI.m_follow != null)
                {
                    monsterAI.SetFollowTarget(monsterAI.m_follow);
                }
            }

            // Returns ownership to the client that had it, so waking the creature does not leave
            // it owned here.
            if (!wasOwner)
            {
                zdo.SetOwner(originalOwner);
            }

            return true;
        }

        /// <summary>
        /// Example: an asleep creature whose Rest reports resting is woken as a manual wakeup, so
        /// it stays awake for the rest of that window; asleep and not resting, it is simply woken;
        /// awake, the manual flag is cleared and it is put to sleep.
        /// </summary>
        public static bool ToggleSleep(Character character)
        {
            if (character == null || character.m_nview == null || !character.m_nview.IsValid() ||
                !character.IsTamed()) return false;

            bool currentlyAsleep = IsAsleep(character);

            if (currentlyAsleep)
            {
                Rest restComponent = character.GetComponent<Rest>();
                return restComponent != null && restComponent.IsResting()
                    ? WakeUp(character, true)
                    : WakeUp(character);
            }
            else
            {
                // Clearing the manual flag first means Rest.Update will not immediately end a rest
                // because of an earlier manual wakeup.
                character.m_nview.GetZDO().Set(s_ManualWakeupKey, false);
                return PutToSleep(character);
            }
        }

        /// <summary>
        /// Called from the MonsterAI.Awake postfix when a creature is created or loaded; the flag
        /// is already stored in the ZDO, so only the sleep animation has to be replayed.
        /// </summary>
        public static void LoadSleepState(Character character)
        {
            if (character == null || !CanSleep(character.gameObject) || !character.IsTamed()) return;

            bool shouldBeAsleep = IsAsleep(character);

            if (shouldBeAsleep)
                character.m_zanim.SetTrigger(k_SleepTrigger);

        }
    }

    /// <summary>
    /// Manages creature resting behavior for animals with configurable rest times and locations,
    /// including automatic activation/deactivation based on time of day
    /// and movement toward rest pieces.
    /// </summary>
    public class Rest : MonoBehaviour
    {
        /// <summary>
        /// Replicated resting flag read by IsResting; the UpdateAI patch and ToggleSleep depend on
        /// it, not on the local isResting field.
        /// </summary>
        private static readonly int ZDO_RESTING = "RestBehavior_Resting".GetStableHashCode();
        private static readonly int ZDO_REST_TARGET = "RestBehavior_Target".GetStableHashCode();
        /// <summary>
        /// Same string as Sleep's manual-wakeup key, so both classes read and write one flag.
        /// </summary>
        private static readonly int ZDO_MANUAL_WAKEUP = "RestBehavior_ManualWakeup".GetStableHashCode();
        private BaseAI baseAI = null;
        private Character character = null;
        private float lastLogTime = -999f;
        private float lastMoveLogTime = -999f;
        private float lastStartFailLogTime = -999f;
        private ZNetView nview = null;

        /// <summary>
        /// May be null, in which case no armor is regenerated while resting.
        /// </summary>
        private Armor armorBuffer = null;
        private float armorRegen = 0f;
        /// <summary>
        /// Set once the creature is within 3 units of the piece or when a rest begins asleep; while
        /// it is false, Update wakes a sleeping creature so it can walk.
        /// </summary>
        private bool hasReachedRestPiece = false;
        private float healthRegen = 0f;

        private bool isResting = false;
        private MonsterAI monsterAI = null;
        /// <summary>
        /// restStartTime and restEndTime are day fractions compared against EnvMan.GetDayFraction.
        /// </summary>
        private float restEndTime;
        private Piece restPiece = null;
        private string restPiecePrefab = null;
        /// <summary>
        /// Used both as the search radius for a rest piece and as the distance past which
        /// UpdateResting ends the rest; Initialize replaces the default.
        /// </summary>
        private float restRadius = 50f;
        private float restStartTime;
        /// <summary>
        /// The follow target held when resting began, restored by StopResting; null when the
        /// creature was not following.
        /// </summary>
        private GameObject savedFollowTarget = null;
        private float staminaRegen = 0f;
        private Tameable tameable = null;

        /// <summary>
        /// Caches sibling components once; any of them may be missing, and Update only checks the
        /// net view before using the rest.
        /// </summary>
        private void Awake()
        {
            character = GetComponent<Character>();
            tameable = GetComponent<Tameable>();
            baseAI = GetComponent<BaseAI>();
            monsterAI = GetComponent<MonsterAI>();
            nview = GetComponent<ZNetView>();
            armorBuffer = GetComponent<Armor>();
        }

        /// <summary>
        /// Only the net view's owner runs the rest logic, so one client decides for each creature
        /// and the others see the result through the ZDO flags.
        /// </summary>
        private void Update()
        {
            if (!nview || !nview.IsValid() || !nview.IsOwner()) return;

            // A fraction of the current game day, the same scale as the configured start and end
            // times.
            float currentTime = EnvMan.instance.GetDayFraction();
            bool shouldRest = IsRestTime(currentTime);

            bool isManuallyAwake = nview.GetZDO().GetBool(ZDO_MANUAL_WAKEUP);

            // A manual wakeup inside the window ends any rest and starts nothing new, so the
            // creature stays awake until the window closes.
            if (isManuallyAwake && shouldRest)
            {
                if (isResting) StopResting();
            }
            else
            {
                // Once the window has passed the manual flag is cleared, so the next window rests
                // as normal.
                if (!shouldRest && isManuallyAwake) nview.GetZDO().Set(ZDO_MANUAL_WAKEUP, false);

                // The ZDO flag is read as well: a rest begun before the creature was unloaded or
                // changed owner is still ended once its window has passed.
                if (!isResting && shouldRest && !isManuallyAwake)
                    StartResting();
                else if ((isResting || IsResting()) && !shouldRest)
                    StopResting();

                // A sleeping body is kinematic and held by the AI patch, so a creature still on
                // its way to the piece is woken; a rest begun asleep has hasReachedRestPiece true
                // and is not disturbed.
                if (isResting)
                {
                    if (!hasReachedRestPiece && Sleep.CanSleep(gameObject))
                    {
                        if (Sleep.IsAsleep(character))
                            Sleep.WakeUp(character);
                    }

                    UpdateResting();
                }
            }
        }

        /// <summary>
        /// Until this is called both times are 0, and IsRestTime then returns true at every time of
        /// day; restPiecePrefab must equal a piece's GameObject name without "(Clone)" for a piece
        /// to be found.
        /// </summary>
        public void Initialize(float startTime, float endTime, string piecePrefab, float healthRegenRate,
            float staminaRegenRate, float armorRegenRate, float radius = 50f)
        {
            restStartTime = startTime;
            restEndTime = endTime;
            restPiecePrefab = piecePrefab;
            healthRegen = healthRegenRate;
            staminaRegen = staminaRegenRate;
            armorRegen = armorRegenRate;
            restRadius = radius;
        }

        /// <summary>
        /// Both ends are inclusive. With 0.3 to 0.6, 0.45 is rest time and 0.7 is not; with 0.8 to
        /// 0.2 the window wraps past midnight, so 0.9 and 0.1 are rest time and 0.5 is not. Equal
        /// start and end take the wrapping branch and match every time.
        /// </summary>
        private bool IsRestTime(float currentTime)
        {
            return restStartTime < restEndTime
                ? currentTime >= restStartTime && currentTime <= restEndTime
                : currentTime >= restStartTime || currentTime <= restEndTime;
        }

        /// <summary>
        /// If no piece is found nothing is set, so Update calls this again, with a fresh search, on
        /// the next frame while it is still rest time.
        /// </summary>
        private void StartResting()
        {
            // A creature already asleep counts as having arrived and rests where it sleeps. No
            // piece is searched for; its follow target is kept and saved so StopResting restores it.
            if (Sleep.IsAsleep(character))
            {
                isResting = true;
                hasReachedRestPiece = true;
                nview.GetZDO().Set(ZDO_RESTING, true);
                if (monsterAI != null) savedFollowTarget = monsterAI.GetFollowTarget();
            }
            else
            {
                // Only pieces whose prefab name matches restPiecePrefab within restRadius count.
                restPiece = FindNearestRestPiece();
                if (restPiece == null)
                {
                    if (Time.time - lastStartFailLogTime >= 5f)
                        lastStartFailLogTime = Time.time;
                    return;
                }

                isResting = true;
                hasReachedRestPiece = false;
                nview.GetZDO().Set(ZDO_RESTING, true);
                nview.GetZDO().Set(ZDO_REST_TARGET, restPiece.transform.position);

                // The follow target is saved and cleared and the body made non-kinematic, so
                // UpdateResting can steer the creature to the piece with SetMoveDir while the
                // UpdateAI patch skips the normal AI.
                if (monsterAI != null)
                {
                    savedFollowTarget = monsterAI.GetFollowTarget();
                    // A null target does not trigger the wake in the SetFollowTarget postfix.
                    monsterAI.SetFollowTarget(null);
                    monsterAI.m_sleeping = false;
                    monsterAI.m_targetCreature = null;
                    monsterAI.m_targetStatic = null;

                    if (character.m_body != null && character.m_body.isKinematic)
                    {
                        character.m_body.linearVelocity = Vector3.zero;
                        character.m_body.isKinematic = false;
                    }
                }
            }
        }

        /// <summary>
        /// Called when the window closes, the piece is lost or out of range, or on PlayerOverride.
        /// It wakes a sleeping creature without marking a manual wakeup, so the shared manual flag
        /// is left as it was.
        /// </summary>
        private void StopResting()
        {
            isResting = false;
            hasReachedRestPiece = false;
            nview.GetZDO().Set(ZDO_RESTING, false);

            character.SetMoveDir(Vector3.zero);
            character.SetRun(false);

            if (Sleep.CanSleep(gameObject) && Sleep.IsAsleep(character))
                Sleep.WakeUp(character);

            if (monsterAI != null)
            {
                monsterAI.m_sleeping = false;
                monsterAI.ResetPatrolPoint();

                if (character.m_body != null && character.m_body.isKinematic)
                {
                    character.m_body.isKinematic = false;
                    character.m_body.linearVelocity = Vector3.zero;
                }
                // Hands the creature back to the target it followed before resting; a null saved
                // target leaves it not following anything.
                monsterAI.SetFollowTarget(savedFollowTarget);
                savedFollowTarget = null;
            }

            restPiece = null;
        }

        /// <summary>
        /// Runs each owner frame while resting: end the rest if the piece is gone or out of range,
        /// otherwise walk toward it, or, once within 3 units, sleep and regenerate.
        /// </summary>
        private void UpdateResting()
        {
            // A rest begun asleep has no piece (restPiece was never set): it goes on while the
            // creature sleeps.
            if (restPiece is null && Sleep.IsAsleep(character)) return;

            // A destroyed or disabled piece ends the rest; on a later frame Update can start a new
            // one with a new search if it is still rest time.
            if (restPiece == null || !restPiece.gameObject.activeInHierarchy)
            {
                StopResting();
                return;
            }

            float distanceToPiece = Vector3.Distance(transform.position, restPiece.transform.position);
            // Example: with the default radius of 50, a creature moved 60 units from its piece
            // ends the rest instead of running back.
            if (distanceToPiece > restRadius)
            {
                StopResting();
                return;
            }

            // Within this distance the creature counts as arrived at the piece.
            const float requiredRestDistance = 3f;

            // Moving back out past 3 units clears the arrived flag, wakes the creature and has it
            // run straight at the piece, facing it.
            if (distanceToPiece > requiredRestDistance)
            {
                hasReachedRestPiece = false;

                if (Time.time - lastMoveLogTime >= 3f)
                    lastMoveLogTime = Time.time;

                if (Sleep.IsAsleep(character))
                    Sleep.WakeUp(character);

                Vector3 directionToPiece = (restPiece.transform.position - transform.position).normalized;
                character.SetMoveDir(directionToPiece);
                character.SetRun(true);
                character.SetLookDir(directionToPiece);
            }
            else
            {
                // Movement is stopped once, on the first frame of arrival.
                if (!hasReachedRestPiece)
                {
                    hasReachedRestPiece = true;
                    character.SetMoveDir(Vector3.zero);
                    character.SetRun(false);
                }

                // A set manual-wakeup flag keeps the creature awake at the piece; without it a
                // registered creature is put to sleep there.
                bool manualWakeup = nview.GetZDO().GetBool(ZDO_MANUAL_WAKEUP);
                if (!manualWakeup)
                {
                    bool isAsleep = Sleep.IsAsleep(character);
                    bool canSleep = Sleep.CanSleep(gameObject);

                    // A creature not registered with Sleep rests awake at the piece and still
                    // regenerates.
                    if (!isAsleep)
                    {
                        if (canSleep)
                        {
                            Sleep.PutToSleep(character);
                            if (Time.time - lastLogTime >= 5f) lastLogTime = Time.time;
                        }
                        else
                        {
                            if (Time.time - lastLogTime >= 5f) lastLogTime = Time.time;
                        }
                    }
                }

                // Regeneration rates are per second, scaled by frame time: a health rate of 2 over
                // a 0.02 s frame heals 0.04.
                if (character != null && character.GetHealth() < character.GetMaxHealth())
                    character.Heal(healthRegen * Time.deltaTime, false);

                // Stamina is kept in the creature's ZDO, as the saddle's Stamina writes it.
                if (tameable != null && tameable.m_saddle != null)
                    nview.GetZDO().Set(ZDOVars.s_stamina, Mathf.Min(tameable.m_saddle.GetStamina() + staminaRegen * Time.deltaTime, tameable.m_saddle.m_maxStamina));

                // Armor is restored by the same per-second rate scaled by frame time.
                if (armorBuffer != null)
                    armorBuffer.RestoreArmor(armorRegen * Time.deltaTime);
            }
        }

        /// <summary>
        /// Ends a current rest without setting the manual-wakeup flag, so during the window Update
        /// may begin a new rest on the next frame.
        /// </summary>
        public void PlayerOverride()
        {
            if (isResting)
            {
                StopResting();
            }
        }

        /// <summary>
        /// Returns null when no matching piece lies within restRadius; when two are equally close,
        /// the strict comparison keeps the one found first.
        /// </summary>
        private Piece FindNearestRestPiece()
        {
            Piece nearestPiece = null;
            float nearestDistance = float.MaxValue;
            List<Piece> allPieces = new List<Piece>();
            Piece.GetAllPiecesInRadius(transform.position, restRadius, allPieces);

            foreach (Piece piece in allPieces)
            {
                if (piece == null) continue;

                // Unity appends "(Clone)" to instantiated objects, so it is removed before
                // comparing with the prefab name.
                string cleanPieceName = piece.gameObject.name.Replace("(Clone)", "");
                if (cleanPieceName != restPiecePrefab)
                {
                    continue;
                }

                float distance = Vector3.Distance(piece.transform.position, transform.position);

                if (distance >= nearestDistance || distance > restRadius) continue;

                nearestDistance = distance;
                nearestPiece = piece;
            }

            return nearestPiece;
        }

        /// <summary>
        /// Reads the replicated flag rather than isResting, so it holds on every client and for a
        /// rest begun before the creature was reloaded.
        /// </summary>
        public bool IsResting()
        {
            if (!nview || !nview.IsValid()) return false;
            return nview.GetZDO().GetBool(ZDO_RESTING);
        }
    }

    /// <summary>
    /// Adds the sleep toggle key to the player's per-frame update.
    /// </summary>
    [HarmonyPatch(typeof(Player))]
    public static class PlayerSleepPatch
    {
        [HarmonyPatch(nameof(Player.Update))]
        [HarmonyPostfix]
        public static void Update(Player __instance)
        {
            if (__instance == null  || !__instance.m_nview.IsValid() || __instance.IsDead()) return;

            // The pattern match also rejects a null config entry; only the main key is compared,
            // and nothing happens while a UI is open.
            if (Config.ToggleSleep is ConfigEntry<KeyboardShortcut> toggleSleepKey &&
                ZInput.GetKeyDown(toggleSleepKey.Value.MainKey) && !UIInputBlocker.IsUIOpen())
            {
                Character targetCharacter = null;
                // The hovered object is tried first, then the hovered creature; either must be
                // tamed and registered.
                if (__instance.m_hovering &&
                    __instance.m_hovering.TryGetComponent<Character>(out Character hoveringChar) &&
                    hoveringChar.IsTamed() &&
                    Sleep.CanSleep(hoveringChar.gameObject))
                {
                    targetCharacter = hoveringChar;
                }
                else if (__instance.m_hoveringCreature != null && __instance.m_hoveringCreature.IsTamed() &&
                         Sleep.CanSleep(__instance.m_hoveringCreature.gameObject))
                {
                    targetCharacter = __instance.m_hoveringCreature;
                }

                if (targetCharacter != null)
                {
                    // The state is read before toggling so the message says what it changed into,
                    // e.g. an asleep creature reports that it is now awake.
                    bool wasAsleep = Sleep.IsAsleep(targetCharacter);
                    bool result = Sleep.ToggleSleep(targetCharacter);

                    if (result)
                    {
                        string message = wasAsleep
                            ? targetCharacter.m_name + " is now awake"
                            : targetCharacter.m_name + " is now sleeping";
                        MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, message);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Adapts tameable interaction and hover text to the sleep state of registered creatures.
    /// </summary>
    [HarmonyPatch(typeof(Tameable))]
    public static class TameableSleepPatch
    {
        [HarmonyPatch(nameof(Tameable.Interact))]
        [HarmonyPrefix]
        public static bool Interact(Tameable __instance, Humanoid user, bool hold, bool alt, ref bool __result)
        {
            if (__instance == null || __instance.m_character == null ||
                !Sleep.CanSleep(__instance.gameObject))
                return true;

            // Hold and alternate interactions always pass through to the original method.
            if (hold || alt)
                return true;

            if (Sleep.IsAsleep(__instance.m_character))
            {
                user.Message(MessageHud.MessageType.Center,
                    $"{__instance.m_character.m_name} is sleeping");
                // Returning false skips the original Interact, and __result false reports that
                // nothing was interacted with.
                __result = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends a key hint that shows Wake Up when asleep and Sleep when awake, using the
        /// configured key or P when the entry is null.
        /// </summary>
        [HarmonyPatch(nameof(Tameable.GetHoverText))]
        [HarmonyPostfix]
        public static void GetHoverText(Tameable __instance, ref string __result)
        {
            if (__instance == null || __instance.m_nview == null || !__instance.m_nview.IsValid() ||
                __instance.m_character == null || !__instance.m_character.IsTamed() ||
                !Sleep.CanSleep(__instance.gameObject))
                return;


            // Text that already contains "sleep", "Sleep" or "Wake" gets no second hint.
            if (__result.Contains("sleep") || __result.Contains("Sleep") || __result.Contains("Wake"))
                return;

            bool isAsleep = Sleep.IsAsleep(__instance.m_character);
            string action = isAsleep ? "Wake Up" : "Sleep";
            string toggleKey = Config.ToggleSleep != null ? Config.ToggleSleep.Value.MainKey.ToString() : "P";
            __result +=
                Localization.instance.Localize($"\n[<color=yellow><b>{toggleKey}</b></color>] {action}");
        }
    }

    /// <summary>
    /// Ties the normal monster AI to the sleep and rest flags of tamed registered creatures.
    /// </summary>
    [HarmonyPatch(typeof(MonsterAI))]
    public static class MonsterAISleepPatch
    {
        [HarmonyPatch(nameof(MonsterAI.Awake))]
        [HarmonyPostfix]
        public static void Awake(MonsterAI __instance)
        {
            if (__instance == null || __instance.m_character == null || !Sleep.CanSleep(__instance.gameObject)) return;

            if (__instance.m_character.IsTamed())
            {
                // Replays the sleep animation for a creature that was saved asleep.
                Sleep.LoadSleepState(__instance.m_character);
            }
        }

        /// <summary>
        /// Giving a sleeping creature a follow target wakes it; clearing the target with null does
        /// not.
        /// </summary>
        [HarmonyPatch(nameof(MonsterAI.SetFollowTarget))]
        [HarmonyPostfix]
        public static void SetFollowTarget(MonsterAI __instance, GameObject go)
        {
            if (__instance == null || __instance.m_character == null || !Sleep.CanSleep(__instance.gameObject)) return;

            if (go != null && Sleep.IsAsleep(__instance.m_character))
            {
                Sleep.WakeUp(__instance.m_character);
            }
        }

        /// <summary>
        /// Resting is checked before sleep, so a resting creature gets m_sleeping false and is
        /// moved only by Rest.UpdateResting; an asleep one stays held with no targets; returning
        /// false skips the original UpdateAI.
        /// </summary>
        [HarmonyPatch(nameof(MonsterAI.UpdateAI))]
        [HarmonyPrefix]
        public static bool UpdateAI(MonsterAI __instance, float dt, ref bool __result)
        {
            if (__instance == null || __instance.m_character == null || !Sleep.CanSleep(__instance.gameObject) ||
                !__instance.m_character.IsTamed()) return true;

            Rest restComponent = __instance.GetComponent<Rest>();
            if (restComponent != null && restComponent.IsResting())
            {
                __instance.m_sleeping = false;
                __instance.m_targetCreature = null;
                __instance.m_targetStatic = null;
                __result = false;
                return false;
            }

            bool isSleeping = Sleep.IsAsleep(__instance.m_character);
            if (isSleeping)
            {
                __instance.m_sleeping = true;
                __instance.m_targetCreature = null;
                __instance.m_targetStatic = null;
                __result = false;
                return false;
            }
            else
            {
                // Catches a wakeup that cleared the flag without clearing the local state, e.g.
                // one made on another client, and unfreezes the body before the normal AI resumes.
                if (__instance.m_sleeping)
                {
                    __instance.m_sleeping = false;
                    __instance.ResetPatrolPoint();

                    if (__instance.m_character.m_body != null && __instance.m_character.m_body.isKinematic)
                    {
                        __instance.m_character.m_body.isKinematic = false;
                        __instance.m_character.m_body.linearVelocity = Vector3.zero;
                    }
                }

                return true;
            }
        }
    }

    /// <summary>
    /// Wakes a sleeping tamed registered creature after the original damage handler has run, then
    /// clears the AI's sleeping state and unfreezes its body.
    /// </summary>
    [HarmonyPatch(typeof(Character))]
    public static class CharacterSleepPatch
    {
        [HarmonyPatch(nameof(Character.RPC_Damage))]
        [HarmonyPostfix]
        public static void OnDamage(Character __instance, HitData hit)
        {
            if (__instance == null || !Sleep.CanSleep(__instance.gameObject) || !__instance.IsTamed()) return;

            if (Sleep.IsAsleep(__instance))
            {
                Sleep.WakeUp(__instance);

                MonsterAI monsterAI = __instance.GetComponent<MonsterAI>();
                if (monsterAI != null)
                {
                    monsterAI.m_sleeping = false;
                    monsterAI.ResetPatrolPoint();

                    if (__instance.m_body != null && __instance.m_body.isKinematic)
                    {
                        __instance.m_body.isKinematic = false;
                        __instance.m_body.linearVelocity = Vector3.zero;
                    }
                }
            }
        }
    }
}

using HarmonyLib;
using UnityEngine;
using System.Collections.Generic;
using BepInEx.Configuration;
using MagicalMounts.Core.MountController;
using MagicalMounts.Registration;
using MagicalMounts.YAML;

namespace MagicalMounts.Patches.MountController.Controls
{
    using Core = MagicalMounts.Core.MountController.Core;
    using Input = MagicalMounts.Core.MountController.Input;

    /// <summary>
    /// Handles flying mechanics for all managed flying creatures.
    /// Toggles takeoff/landing and drives a per-creature flight controller.
    /// </summary>
    public static class Flight
    {
        /// <summary>
        /// Cache flight configurations per instance ID to prevent configuration mixing.
        /// </summary>
        private static readonly Dictionary<int, MagicalMounts.Core.MountController.Flight> s_flightControllers =
            new Dictionary<int, MagicalMounts.Core.MountController.Flight>();

        /// <summary>
        /// Clean up flight controller when creature is destroyed.
        /// </summary>
        public static void CleanupFlightController(int instanceId)
        {
            // Removing an id that is not cached does nothing.
            s_flightControllers.Remove(instanceId);
        }

        [HarmonyPatch(typeof(Character), nameof(Character.OnDestroy))]
        private static class CleanupOnDestroy
        {
            private static void Postfix(Character __instance) => CleanupFlightController(__instance.GetInstanceID());
        }

        /// <summary>
        /// Update all existing flight controllers' configurations.
        /// </summary>
        public static void UpdateAllFlightConfigs()
        {
            // All Characters are scanned once per cached controller. A controller whose creature
            // is no longer found keeps its old configuration.
            foreach (var kvp in s_flightControllers)
            {
                var controller = kvp.Value;
                
                // Find the creature with this instance ID
                var allCharacters = UnityEngine.Object.FindObjectsByType<Character>(FindObjectsSortMode.None);
                foreach (var character in allCharacters)
                {
                    if (character.GetInstanceID() == kvp.Key)
                    {
                        var prefabName = character.m_nview?.GetPrefabName() ?? "";
                        var creatureConfig = YAML.Creature.GetConfig(prefabName);
                        
                        // The creature config takes precedence. Otherwise the mount config is
                        // passed as it is, even when it is null.
                        if (creatureConfig != null)
                        {
                            controller.UpdateConfig(creatureConfig);
                        }
                        else
                        {
                            var mountConfig = YAML.Mount.GetConfig(prefabName);
                            controller.UpdateConfig(mountConfig);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handle flight takeoff/landing state toggling.
        /// </summary>
        [HarmonyPatch(typeof(Player), "SetControls")]
        public static class FlyingTogglePatch
        {
            private static void Prefix(Player __instance)
            {
                if (__instance == null) return;
                // Getting off ends air auto-run, so the next flight waits for the key.
                if (!__instance.IsRiding()) { MagicalMounts.Core.MountController.Flight.DisableAutoRun(); return; }

                Sadle sadle = __instance.m_doodadController as Sadle;
                if (sadle == null) return;

                if (!Core.ShouldManageCreature(sadle)) return;

                // Handle flying mode toggling
                if (Core.IsFlyingCreature(sadle) && sadle.m_monsterAI != null && sadle.m_monsterAI.m_character != null)
                {
                    // Both presses are read before the flying check, so take-off and landing use
                    // this frame's input.
                    bool flyingTakeOffPressed = Config.TakeoffKey != null && Input.GetKeyDown(Config.TakeoffKey.Value.MainKey);
                    bool flyingLandPressed = Config.LandKey != null && Input.GetKeyDown(Config.LandKey.Value.MainKey);

                    // When in flying mode, handle auto-run and flight controls
                    if (sadle.m_monsterAI.m_character.m_flying)
                    {
                        // Handle auto-run toggling when in flying mode
                        if (Config.AutoRunKey != null && Input.GetKeyDown(Config.AutoRunKey.Value.MainKey))
                        {
                            // This toggles the flight controller's own auto-run, not AutoRun's
                            // static state, which ignores airborne mounts.
                            MagicalMounts.Core.MountController.Flight.ToggleAutoRun();
                        }

                        if (Input.GetKeyDown(KeyCode.S))
                        {
                            MagicalMounts.Core.MountController.Flight.DisableAutoRun();
                        }
                    }

                    // Because of the else-if, a frame can either take off or land, never both.
                    // With both keys held, a grounded mount takes off and a flying one lands.
                    if (flyingTakeOffPressed && !sadle.m_monsterAI.m_character.m_flying)
                    {
                        sadle.m_monsterAI.m_character.m_flying = true;
                    }
                    else if (flyingLandPressed && sadle.m_monsterAI.m_character.m_flying)
                    {
                        sadle.m_monsterAI.m_character.m_flying = false;

                        // Stop the flight controller when grounding: its state resets and air auto-run ends
                        int instanceId = sadle.m_character.GetInstanceID();
                        // A controller exists only after at least one flying ApplyControlls call.
                        // Stop keeps the entry, so the next flight reuses it.
                        if (s_flightControllers.ContainsKey(instanceId))
                        {
                            s_flightControllers[instanceId].Stop();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Apply flying controls by converting vanilla input to physics-based velocities.
        /// </summary>
        [HarmonyPatch(typeof(Sadle), "ApplyControlls")]
        [HarmonyPriority(400)]
        public static class FlyingControlPatch
        {
            /// <summary>
            /// This runs at priority 400, after Ground's patch. It sends a custom Controls RPC on
            /// every call for managed flying creatures, whether airborne or grounded.
            /// </summary>
            private static void Postfix(Sadle __instance,
                ref Vector3 moveDir, ref Vector3 lookDir, ref bool run, ref bool block)
            {
                if (Player.m_localPlayer == null) return;
                if (!Core.ShouldManageCreature(__instance)) return;
                if (!Core.IsFlyingCreature(__instance)) return;

                float skillFactor = Player.m_localPlayer.GetSkills().GetSkillFactor(Skills.SkillType.Ride);

                if (__instance.m_character != null && __instance.m_character.m_flying)
                {
                    // Get correct fly configuration based on this specific creature's instance ID
                    string prefabName = __instance.m_character.m_nview?.GetPrefabName() ?? "";
                    // Controllers are keyed by Unity instance ID, so two mounts of the same prefab
                    // get separate controllers. An entry stays until CleanupFlightController
                    // removes it.
                    int instanceId = __instance.m_character.GetInstanceID();

                    // Get or create flight controller for this specific instance
                    MagicalMounts.Core.MountController.Flight flightController;
                    // The configs are read only when the controller is created. Later changes
                    // reach it only through UpdateAllFlightConfigs.
                    if (!s_flightControllers.TryGetValue(instanceId, out flightController))
                    {
                        // Create new flight controller for this instance
                        var creatureConfig = YAML.Creature.GetConfig(prefabName);
                        var mountConfig = YAML.Mount.GetMountConfig(prefabName);
                        flightController = new MagicalMounts.Core.MountController.Flight(__instance.m_character, __instance, creatureConfig, mountConfig);
                        s_flightControllers[instanceId] = flightController;
                    }

                    // Use the physics-based flight system
                    flightController.UpdateFlight(Time.deltaTime, lookDir, run, block,
                        out Vector3 finalMoveDir, out Sadle.Speed finalSpeed,
                        out bool ascendPressed, out bool descendPressed);

                    // Drive animation params for fly-up / fly-down
                    Core.SetVerticalAnimationParams(__instance.m_character, ascendPressed, descendPressed);

                    // Ensure moveDir is never zero — RPC_Controls will also guard,
                    // but this is the last-resort safety net before RPC transport.
                    if (finalMoveDir.sqrMagnitude < 0.001f)
                    {
                        // This fallback keeps the vertical part of the creature's facing, whereas
                        // the grounded fallback below flattens it.
                        finalMoveDir = __instance.m_character.transform.forward;
                        if (finalMoveDir.sqrMagnitude < 0.001f)
                        {
                            finalMoveDir = Vector3.forward;
                        }
                    }

                    // Send the final velocity computed by physics-based flight system
                    __instance.m_nview.InvokeRPC(Core.GetRpcName("Controls"), new object[] { finalMoveDir, (int)finalSpeed, skillFactor });
                }
                else
                {
                    // Grounded: send the flattened look direction with a speed derived from input
                    Vector3 groundLookDir = lookDir;
                    // The direction is flattened before normalizing. A look straight up or down
                    // leaves zero and triggers the fallback.
                    groundLookDir.y = 0f;
                    groundLookDir.Normalize();
                    if (groundLookDir.sqrMagnitude < 0.001f)
                    {
                        groundLookDir = __instance.m_character.transform.forward;
                        groundLookDir.y = 0f;
                        groundLookDir.Normalize();
                        if (groundLookDir.sqrMagnitude < 0.001f)
                        {
                            groundLookDir = Vector3.forward;
                        }
                    }

                    // Run wins over forward input, and z above 0.5 gives Walk. Backward input
                    // sends NoChange, the same as no input. Block gives Turn only when nothing
                    // else applies.
                    Sadle.Speed groundSpeed = Sadle.Speed.NoChange;
                    if (run) groundSpeed = Sadle.Speed.Run;
                    else if (moveDir.z > 0.5f) groundSpeed = Sadle.Speed.Walk;
                    else if (moveDir.z < -0.5f) groundSpeed = Sadle.Speed.NoChange;
                    else if (block) groundSpeed = Sadle.Speed.Turn;

                    // Clear ascend/descend anim params when grounded
                    if (__instance.m_character != null)
                        Core.SetVerticalAnimationParams(__instance.m_character, false, false);

                    // Send directional RPC call
                    __instance.m_nview.InvokeRPC(Core.GetRpcName("Controls"), new object[] { groundLookDir, (int)groundSpeed, skillFactor });
                }
            }
        }
    }
}

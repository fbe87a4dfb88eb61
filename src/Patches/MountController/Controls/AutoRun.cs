using HarmonyLib;
using UnityEngine;
using BepInEx.Configuration;
using MagicalMounts.Core.MountController;
using MagicalMounts.Registration;

namespace MagicalMounts.Patches.MountController.Controls
{
    using Core = MagicalMounts.Core.MountController.Core;
    using Input = MagicalMounts.Core.MountController.Input;

    /// <summary>
    /// Handles auto-run functionality for mounted creatures.
    /// Allows players to enable continuous forward movement with optional camera lock.
    /// </summary>
    public static class AutoRun
    {
        /// <summary>
        /// Vertical movement threshold.
        /// </summary>
        private const float VERTICAL_MOVEMENT_THRESHOLD = 0.5f;

        /// <summary>
        /// Whether auto-run is currently enabled.
        /// </summary>
        private static bool s_autoRunEnabled = false;

        /// <summary>
        /// Whether camera movement is unlocked while auto-running.
        /// </summary>
        private static bool s_cameraUnlocked = false;

        /// <summary>
        /// Last known camera direction while the camera was locked.
        /// Used as the movement direction when the camera is unlocked.
        /// </summary>
        private static Vector3 s_lockedDirection = Vector3.forward;

        /// <summary>
        /// Toggle auto-run state when auto-run key is pressed.
        /// S disables auto-run unconditionally.
        /// Second auto-run press toggles camera lock.
        /// </summary>
        [HarmonyPatch(typeof(Player), "SetControls")]
        public static class AutoRunTogglePatch
        {
            private static void Prefix(Player __instance)
            {
                if (__instance == null) return;
                // Getting off ends auto-run, so the next mount waits for the key.
                if (!__instance.IsRiding()) { s_autoRunEnabled = false; return; }

                Sadle sadle = __instance.m_doodadController as Sadle;
                if (sadle == null) return;

                if (!Core.ShouldManageCreature(sadle)) return;
                // Airborne flying mounts are skipped. For them, the same keys drive Flight's own
                // auto-run in FlyingTogglePatch, so one press never toggles both states. Taking off
                // ends this auto-run, as landing ends Flight's, so only Flight's controls fly.
                if (Core.IsFlyingCreature(sadle) && sadle.m_character != null && sadle.m_character.m_flying) { s_autoRunEnabled = false; return; }

                // Toggle auto-run on key press
                if (Config.AutoRunKey != null && Input.GetKeyDown(Config.AutoRunKey.Value.MainKey))
                {
                    // The first press turns auto-run on with the camera locked. Later presses only
                    // flip the camera lock, so presses cycle off → locked → unlocked → locked.
                    // This key never turns auto-run off.
                    if (!s_autoRunEnabled)
                    {
                        s_autoRunEnabled = true;
                        s_cameraUnlocked = false;
                    }
                    else
                    {
                        s_cameraUnlocked = !s_cameraUnlocked;
                    }
                }

                // S always disables auto-run, regardless of camera mode
                if (Input.GetKeyDown(KeyCode.S) && s_autoRunEnabled)
                {
                    // S is checked after the toggle, so if S and the auto-run key are pressed in
                    // the same frame, auto-run ends up off.
                    s_autoRunEnabled = false;
                    s_cameraUnlocked = false;
                }
            }
        }

        /// <summary>
        /// Apply auto-run logic by setting forward movement and optionally locking direction.
        /// Sends either the locked direction (camera unlocked) or the current look
        /// direction (camera locked).
        /// </summary>
        [HarmonyPatch(typeof(Sadle), "ApplyControlls")]
        public static class AutoRunPatch
        {
            /// <summary>
            /// The auto-run state is static, so it belongs to the local rider and not to a
            /// creature. It applies to whichever managed Sadle runs ApplyControlls.
            /// </summary>
            private static void Postfix(Sadle __instance,
                ref Vector3 moveDir, ref Vector3 lookDir, ref bool run, ref bool block)
            {
                if (Player.m_localPlayer == null) return;
                if (!Player.m_localPlayer.IsRiding()) return;
                if (!Core.ShouldManageCreature(__instance)) return;

                if (s_autoRunEnabled)
                {
                    float skillFactor = Player.m_localPlayer.GetSkills().GetSkillFactor(Skills.SkillType.Ride);
                    Sadle.Speed speed = Sadle.Speed.Run;
                    Vector3 dir;

                    if (s_cameraUnlocked)
                    {
                        // With the camera unlocked, the mount keeps the last heading captured
                        // while locked, so looking around does not steer it. Before any locked
                        // frame, this heading is Vector3.forward.
                        dir = s_lockedDirection;
                    }
                    else
                    {
                        dir = lookDir;
                        s_lockedDirection = lookDir;
                    }

                    if (Core.IsFlyingCreature(__instance) && __instance.m_character != null && __instance.m_character.m_flying)
                    {
                        // Use config ascend/descend speed for keyboard-based vertical movement
                        float keyboardVerticalSpeed = Config.AscendDescendSpeed?.Value ?? 6.0f;
                        KeyCode ascendKey = Config.AscendKey?.Value.MainKey ?? KeyCode.Space;
                        KeyCode descendKey = Config.DescendKey?.Value.MainKey ?? KeyCode.LeftControl;

                        // The heading is flattened first, then the vertical component is set to
                        // ±speed before normalizing. For example, (0.6, 0, 0.8) with ascend at
                        // speed 6 gives about (0.10, 0.99, 0.13). The speed therefore sets the
                        // vertical share of the direction, not its length.
                        dir.y = 0f;
                        bool ascendKeyPressed = ZInput.GetKey(ascendKey, true);
                        bool descendKeyPressed = ZInput.GetKey(descendKey, true);
                        // When both keys are held, ascend wins.
                        if (ascendKeyPressed)
                            dir.y = 1f * keyboardVerticalSpeed;
                        else if (descendKeyPressed)
                            dir.y = -1f * keyboardVerticalSpeed;

                        // Drive ascend/descend animation params
                        Core.SetVerticalAnimationParams(__instance.m_character, ascendKeyPressed, descendKeyPressed);
                    }
                    else
                    {
                        dir.y = 0f;
                        Core.SetVerticalAnimationParams(__instance.m_character, false, false);
                    }

                    // Looking straight up or down flattens to zero, and nothing is sent that
                    // frame.
                    if (dir != Vector3.zero)
                    {
                        dir.Normalize();
                        // Auto-run always requests Run speed and always sends through the custom
                        // RPC name.
                        __instance.m_nview.InvokeRPC(Core.GetRpcName("Controls"), new object[] { dir, (int)speed, skillFactor });
                    }
                }
            }
        }

        /// <summary>
        /// Camera hook while auto-running with the camera unlocked.
        /// </summary>
        [HarmonyPatch(typeof(GameCamera), "UpdateCamera")]
        public static class CameraPatch
        {
            private static void Postfix(GameCamera __instance)
            {
                if (!s_autoRunEnabled || !s_cameraUnlocked) return;

                if (Player.m_localPlayer == null || !Player.m_localPlayer.IsRiding()) return;
                if (!ZInput.GetMouseButton(1)) { }
            }
        }
    }
}

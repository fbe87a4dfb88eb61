using MagicalMounts.Core.MountController;
using HarmonyLib;
using UnityEngine;

namespace MagicalMounts.Patches.MountController;

/// <summary>
/// Patches for flying creature physics and hover behavior.
/// </summary>
public static class Physic
{
    /// <summary>
    /// Apply continuous flying physics for mounted flying creatures.
    /// The downward force only applies when no movement keys are pressed.
    /// </summary>
    [HarmonyPatch(typeof(Character), "CustomFixedUpdate")]
    public static class FlyingPhysicsPatch
    {
        /// <summary>
        /// Runs every physics step for each flying character. The rider search below is linear in
        /// player count.
        /// </summary>
        private static void Postfix(Character __instance)
        {
            if (!__instance.m_flying) return;

            // Find if this creature is mounted by a player
            Sadle? saddle = null;
            // Any player's saddle counts, not only the local player's.
            foreach (Player player in Player.GetAllPlayers())
            {
                if (player.IsRiding() && player.m_doodadController is Sadle s && s.m_character == __instance)
                {
                    saddle = s;
                    break;
                }
            }

            // Only managed creatures that are flying creatures get this physics.
            if (saddle == null || !Core.MountController.Core.ShouldManageCreature(saddle)) return;
            if (!Core.MountController.Core.IsFlyingCreature(saddle)) return;

            // Exclude water hitboxes - let MountSplashDampening handle water surface movement
            if (__instance.InWater()) return;

            // Apply downward force only if no movement keys are pressed
            if (__instance.m_flying && __instance.m_body != null)
            {
                // Default keys apply when the config entries are absent.
                KeyCode ascendKey = Registration.Config.AscendKey?.Value.MainKey ?? KeyCode.Space;
                KeyCode descendKey = Registration.Config.DescendKey?.Value.MainKey ?? KeyCode.LeftControl;
                bool ascendPressed = ZInput.GetKey(ascendKey);
                bool descendPressed = ZInput.GetKey(descendKey);
                bool forwardPressed = ZInput.GetButton("Forward");

                // Forward, ascend or descend held means no sink; idle flight drifts down.
                if (!ascendPressed && !descendPressed && !forwardPressed)
                {
                    // ForceMode.Acceleration ignores mass, so every creature sinks at 0.5 m/s²
                    // while idle.
                    Vector3 downForce = Vector3.down * 0.5f;
                    __instance.m_body.AddForce(downForce, ForceMode.Acceleration);
                }

                // Dampen velocity when the vertical speed is too high
                if (Mathf.Abs(__instance.m_body.linearVelocity.y) <= 25.0f) return;
                // Above 25 m/s vertical speed, a pull of 2% of the total speed acts against the
                // whole velocity. For example, speed 30 gives 0.6 m/s² opposing motion.
                Vector3 dampingForce =
                    -__instance.m_body.linearVelocity.normalized * (__instance.m_body.linearVelocity.magnitude * 0.02f);
                __instance.m_body.AddForce(dampingForce, ForceMode.Acceleration);
            }
        }
    }


    /// <summary>
    /// Skip the ground contact update for mounted flying creatures.
    /// </summary>
    [HarmonyPatch(typeof(Character), "UpdateGroundContact")]
    public static class GravityPatch
    {
        /// <summary>
        /// Returning false skips ground contact entirely while a managed flying creature is ridden.
        /// </summary>
        private static bool Prefix(Character __instance)
        {
            if (!__instance.m_flying) return true;

            // Find if this creature is mounted by a player
            Sadle? saddle = null;
            foreach (Player player in Player.GetAllPlayers())
            {
                if (player.IsRiding() && player.m_doodadController is Sadle s && s.m_character == __instance)
                {
                    saddle = s;
                    break;
                }
            }

            if (saddle == null || !Core.MountController.Core.ShouldManageCreature(saddle)) return true;
            if (!Core.MountController.Core.IsFlyingCreature(saddle)) return true;

            // Skip ground contact for flying creatures
            return false;
        }
    }
}

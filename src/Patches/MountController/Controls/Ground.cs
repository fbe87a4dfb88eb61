using HarmonyLib;
using UnityEngine;

namespace MagicalMounts.Patches.MountController.Controls
{
    using Core = MagicalMounts.Core.MountController.Core;

    /// <summary>
    /// Passes through ground controls for managed non-flying creatures.
    /// Relies on vanilla Sadle handling.
    /// </summary>
    public static class Ground
    {
        /// <summary>
        /// Passes through vanilla ground controls for managed creatures.
        /// </summary>
        [HarmonyPatch(typeof(Sadle), "ApplyControlls")]
        [HarmonyPriority(600)]
        public static class GroundControlsPatch
        {
            /// <summary>
            /// Priority 600 is above Harmony's default of 400, so this postfix runs before
            /// Flight's. It leaves moveDir, lookDir, run and block unchanged.
            /// </summary>
            private static void Postfix(Sadle __instance,
                ref Vector3 moveDir, ref Vector3 lookDir, ref bool run, ref bool block)
            {
                if (Player.m_localPlayer == null) return;
                if (!Core.ShouldManageCreature(__instance)) return;
                if (Core.IsFlyingCreature(__instance) && __instance.m_character != null && __instance.m_character.m_flying) return;

                // Ground movement is left to vanilla handling
            }
        }
    }
}

using HarmonyLib;
using UnityEngine;
using MagicalMounts.Core.MountController;
using MagicalMounts.YAML;

namespace MagicalMounts.Patches.MountController.Utils
{
    using Core = MagicalMounts.Core.MountController.Core;

    /// <summary>
    /// Patch to ensure RPC registration exists on Sadle during initialization.
    /// Uses Awake postfix to register the custom RPC before it can be called remotely.
    /// </summary>
    [HarmonyPatch(typeof(Sadle), "Awake")]
    public static class SadleRPC
    {
        /// <summary>
        /// Register RPC on Sadle creatures during Awake to ensure it exists before remote calls.
        /// Sets up both standard RPC_Controls handler and custom MagicalMounts Controls handler.
        /// </summary>
        private static void Postfix(Sadle __instance)
        {
            // The network view is required because every handler below is registered through
            // m_nview.
            if (__instance == null || __instance.m_nview == null) return;

            // Only register if this creature should be managed by our system
            if (!Core.ShouldManageCreature(__instance)) return;

            // Ensure RPC registration exists on this Sadle instance
            // Standard RPC registration
            string standardRpcName = "Controls";
            // The stable hash is the key the handler table is checked under, so a handler already
            // registered as "Controls" is kept and not replaced.
            int standardHash = standardRpcName.GetStableHashCode();
            if (!__instance.m_nview.m_functions.ContainsKey(standardHash))
            {
                // Use Sadle's own RPC_Controls
                __instance.m_nview.Register<Vector3, int, float>(standardRpcName,
                    (long sender, Vector3 dir, int speedInt, float skillFactor) =>
                    {
                        dir = SafeDirection(__instance, dir);
                        __instance.RPC_Controls(sender, dir, speedInt, skillFactor);
                    });
            }

            // Custom MagicalMounts RPC registration
            string mountsRpcName = Core.GetRpcName("Controls");
            // Unlike the standard name, the custom name is registered without checking for an
            // existing entry.
            __instance.m_nview.Register<Vector3, int, float>(mountsRpcName,
                (long sender, Vector3 dir, int speedInt, float skillFactor) =>
                {
                    dir = SafeDirection(__instance, dir);
                    __instance.RPC_Controls(sender, dir, speedInt, skillFactor);
                });
        }

        /// <summary>
        /// Ensures the moveDir is never zero, which causes NaN in root motion.
        /// </summary>
        private static Vector3 SafeDirection(Sadle sadle, Vector3 dir)
        {
            // The check is on the squared length, so any direction shorter than about 0.0316
            // counts as zero. For example, (0.01, 0, 0.02) has sqrMagnitude 0.0005 and is
            // replaced.
            if (dir.sqrMagnitude < 0.001f)
            {
                if (sadle.m_character != null)
                {
                    // The creature's facing is flattened onto the ground plane. A facing that
                    // points straight up or down becomes zero here, and the second check catches
                    // it.
                    dir = sadle.m_character.transform.forward;
                    dir.y = 0f;
                    dir.Normalize();
                }
                // This is also reached when m_character is null, because dir still holds the
                // near-zero input.
                if (dir.sqrMagnitude < 0.001f)
                {
                    dir = Vector3.forward;
                }
            }
            return dir;
        }
    }
}

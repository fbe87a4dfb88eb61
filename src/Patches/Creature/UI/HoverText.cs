using HarmonyLib;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.UI;

/// <summary>
/// Modifies hover text for tamed mounts:
/// - Tamed: "Tame, " becomes "Tamed · "
/// - Bound to shrine: " · Bound" is inserted after "Tamed"
/// </summary>
[HarmonyPatch(typeof(Tameable), nameof(Tameable.GetHoverText))]
public static class HoverText
{
    /// <summary>
    /// Runs after other postfixes so the replacements see the final hover text.
    /// </summary>
    [HarmonyPostfix]
    [HarmonyPriority(Priority.Last)]
    static void Postfix(Tameable __instance, ref string __result)
    {
        if (__instance == null || !__instance.IsTamed())
            return;

        // Only modify mount creatures (those with mm_ prefix)
        string prefabName = global::Utils.GetPrefabName(__instance.gameObject);
        // Case-sensitive here, unlike the camera's prefix check.
        if (!prefabName.StartsWith("mm_"))
            return;

        // Replace "Tame" with "Tamed · " for tamed creatures
        __result = __result.Replace("Tame, ", "Tamed · ");

        // Append bound status ONLY for creatures bound to a shrine
        // Use ZDOID (persistent ID) instead of instance ID for tracking
        var znv = __instance.GetComponent<ZNetView>();
        if (znv == null || !znv.IsValid())
            return;

        // The ZDO uid is the key CreatureToShrine uses, and it stays the same across reloads.
        var creatureZdoId = znv.GetZDO().m_uid;  // ZDOID struct

        // Check if bound to shrine
        var isBound = Systems.Respawn.CreatureToShrine.ContainsKey(creatureZdoId);

        if (isBound)
        {
            // Bound to shrine - "Tamed · Bound"
            // Find the "Tamed" position and insert " · Bound" after it
            int tamedIndex = __result.IndexOf("Tamed");
            if (tamedIndex >= 0)
            {
                // With "Tamed · Follow", index 0 plus 5 puts " · Bound" right after "Tamed".
                int insertPos = tamedIndex + 5; // "Tamed".Length = 5
                __result = __result.Insert(insertPos, " · Bound");
            }
        }
    }
}

using HarmonyLib;
using MagicalMounts.Registration;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.AI;

// Controls configurable follow distance for tamed creatures and pets
[HarmonyPatch(typeof(BaseAI), nameof(BaseAI.Follow))]
public static class FollowDistance
{
    /// <summary>
    /// Replaces BaseAI.Follow for tamed creatures only, while untamed ones run the original. Within
    /// the configured distance the creature stops, and beyond twice that distance it runs. Example:
    /// a distance of 4 stops it within 4 m and makes it run past 8 m.
    /// </summary>
    [HarmonyPrefix]
    public static bool Prefix(BaseAI __instance, GameObject go, float dt)
    {
        // Only apply to tamed creatures
        if (!__instance.m_character.IsTamed()) return true;
        

        // Use configurable distance from config (no hardcoded limits)
        float configuredDistance = Config.FollowDistance.Value;
        float currentDistance = Vector3.Distance(go.transform.position, __instance.transform.position);
        bool currentPositionTooFar = currentDistance > configuredDistance * 2;

        if (currentDistance <= configuredDistance)
        {
            __instance.StopMoving();
            return false;
        }

        // Always call MoveTo normally, just with our proper distance
        __instance.MoveTo(dt, go.transform.position, configuredDistance, currentPositionTooFar);
        
        return false; // Skip original method
    }
}

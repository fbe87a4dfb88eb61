using HarmonyLib;

namespace MagicalMounts.Patches.MountController.Utils;

/// <summary>
/// Input blocking for mounted flying creatures.
/// Blocks backward movement input when flying.
/// </summary>
public static class InputBlock
{
    /// <summary>
    /// Check if player is currently in mounted flight.
    /// </summary>
    private static bool IsInMountedFlight()
    {
        // Unlike the physics patches, this checks neither IsRiding nor ShouldManageCreature. Any
        // saddle whose creature is flying counts.
        if (Player.m_localPlayer == null) return false;
        if (Player.m_localPlayer.GetDoodadController() is not Sadle saddle) return false;

        var creature = saddle.m_character;
        if (creature == null) return false;

        return creature.IsFlying();
    }

    /// <summary>
    /// Block Backward button input when flying as mounted creature.
    /// Prevents backward movement while allowing other movement to work normally.
    /// </summary>
    [HarmonyPatch(typeof(ZInput), "GetButton")]
    private static class ZInput_GetButton_Patch
    {
        /// <summary>
        /// Every caller asking for "Backward" gets false during mounted flight, game movement code
        /// included.
        /// </summary>
        private static bool Prefix(string name, ref bool __result)
        {
            if (name != "Backward") return true;
            if (!IsInMountedFlight()) return true;

            // Player is mounted and flying - block Backward button
            __result = false;
            return false; // Skip original method
        }
    }

    /// <summary>
    /// Pressed and released edges are blocked too, so no backward press is ever seen in flight.
    /// </summary>
    [HarmonyPatch(typeof(ZInput), "GetButtonDown")]
    private static class ZInput_GetButtonDown_Patch
    {
        private static bool Prefix(string name, ref bool __result)
        {
            if (name != "Backward") return true;
            if (!IsInMountedFlight()) return true;

            __result = false;
            return false;
        }
    }

    /// <summary>
    /// Matches the GetButtonDown block so press and release stay consistent.
    /// </summary>
    [HarmonyPatch(typeof(ZInput), "GetButtonUp")]
    private static class ZInput_GetButtonUp_Patch
    {
        private static bool Prefix(string name, ref bool __result)
        {
            if (name != "Backward") return true;
            if (!IsInMountedFlight()) return true;

            __result = false;
            return false;
        }
    }
}

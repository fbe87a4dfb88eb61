using HarmonyLib;
using UnityEngine;

namespace MagicalMounts.Patches.MountController.Utils;

/// <summary>
/// Proximity-based automatic landing for mounted flying creatures.
/// Uses raycast detection to trigger landing when creature is close to ground.
/// </summary>
public static class MountProximityLanding
{
    /// <summary>
    /// 0.1 s allows at most about ten ground checks per second.
    /// </summary>
    private const float LANDING_CHECK_INTERVAL = 0.1f;
    /// <summary>
    /// One timestamp is shared by every saddle, so with several owned saddles the checks are split
    /// between them.
    /// </summary>
    private static float s_lastCheckTime;

    /// <summary>
    /// Add proximity-based landing to mounted flying creatures.
    /// </summary>
    [HarmonyPatch(typeof(Sadle), nameof(Sadle.FixedUpdate))]
    private static class ProximityLandingPatch
    {
        private static void Postfix(Sadle __instance)
        {
            // Exceptions are logged and swallowed so a failure does not escape FixedUpdate.
            try
            {
                // Only check for the owner of the mounted flying creature
                if (Registration.Config.ProximityLanding?.Value == false ||
                    __instance.m_nview?.IsOwner() != true) return;

                // Throttle checks to avoid excessive raycasting
                if (Time.time - s_lastCheckTime < LANDING_CHECK_INTERVAL) return;
                // A missing ProximityLanding entry counts as enabled. Only the network owner
                // changes the creature's state.
                s_lastCheckTime = Time.time;

                // Only for flying creatures that are currently flying
                if (!Core.MountController.Core.IsFlyingCreature(__instance) ||
                    __instance.m_character == null || !__instance.m_character.m_flying) return;

                // Get configuration values
                float landingDistanceThreshold = Registration.Config.LandingDistance?.Value ?? 2.5f;

                // Check if close to ground using downward raycast
                if (IsCloseToGround(__instance, landingDistanceThreshold, out Vector3 hitPoint, out Vector3 hitNormal))
                {
                    // Flight is cleared before vertical speed is zeroed, so the creature settles
                    // instead of dropping or bouncing.
                    Character character = __instance.m_character;

                    // Force landing by setting ground contact and disabling flight
                    character.m_flying = false;
                    character.m_zanim?.SetBool(Character.s_onGround, true);

                    if (character.m_body != null)
                    {
                        Vector3 velocity = character.m_body.linearVelocity;
                        velocity.y = 0f; // Stop vertical movement
                        character.m_body.linearVelocity = velocity;
                    }

                    // Reset flight controls
                    __instance.ResetControlls();
                }
            }
            catch (System.Exception ex)
            {
                MagicalMountsPlugin.MagicalMountsLogger.LogError($"Error in ProximityLanding: {ex}");
            }
        }

        /// <summary>
        /// Check if the creature is close enough to the ground for landing.
        /// </summary>
        private static bool IsCloseToGround(Sadle saddle, float landingDistance, out Vector3 hitPoint,
            out Vector3 hitNormal)
        {
            hitPoint = Vector3.zero;
            hitNormal = Vector3.up;

            if (saddle.m_character == null) return false;

            Transform creatureTransform = saddle.m_character.transform;
            // The ray starts 0.5 above the creature and is 0.5 longer than the threshold, so it
            // reaches exactly landingDistance below. The default of 2.5 gives a 3.0 ray.
            Vector3 rayOrigin = creatureTransform.position + Vector3.up * 0.5f; // Start slightly above creature center

            // Cast downward ray to detect ground proximity
            float rayDistance = landingDistance + 0.5f; // Small buffer for detection
            int groundMask = LayerMask.GetMask("Default", "static_solid", "Default_small", "terrain", "piece",
                "piece_nonsolid");

            // Only the nearest hit is checked. If it belongs to the creature itself, ground
            // further down is not looked for this time.
            if (!Physics.Raycast(rayOrigin, Vector3.down, out RaycastHit hit, rayDistance, groundMask)) return false;
            // Make sure it's not hitting the creature itself
            if (hit.collider.transform.root == creatureTransform.root) return false;

            hitPoint = hit.point;
            hitNormal = hit.normal;
            return true;
        }
    }
}

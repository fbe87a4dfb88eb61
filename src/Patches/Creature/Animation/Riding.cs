using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.Animation;

/// <summary>
/// Riding animations of the mod's own creatures, registered per prefab by Registration.Saddle, and
/// the rider's seat on them from Saddle.yml.
/// </summary>
public static class Riding
{
    private const string SeatName = "mm_seat";

    /// <summary>
    /// Prefab name to the rider's custom animation. Its keys are the mod's rideable creatures, wild
    /// and mount, which Registration.Mapping.Creature hands out as ManagedCreatures.
    /// </summary>
    public static readonly Dictionary<string, string> Animations = new();

    /// <summary>
    /// Registering a prefab again replaces its earlier animation.
    /// </summary>
    public static void RegisterCustomRidingAnimation(string prefab, string animation) =>
        Animations[prefab] = animation;

    /// <summary>
    /// The game seats the rider through AttachStart once it has handed over the saddle's controls.
    /// Saddle.yml is read here on every attach, so an edited file applies from the next ride.
    /// </summary>
    [HarmonyPatch(typeof(Player), nameof(Player.AttachStart))]
    private static class AttachStartPatch
    {
        /// <summary>
        /// Only prefabs with a riding animation are touched. With custom animations on, the rider
        /// plays the Saddle.yml trigger of the prefab's kind (the group whose creatures list holds
        /// it), or the registered animation when Saddle.yml has none; off, the saddle's own. The rider
        /// follows a child of the attach point, placed by the Saddle.yml offsets and rotation, so
        /// the saddle's own point stays as the prefab has it. A kind missing from Saddle.yml leaves
        /// the seat as the saddle has it.
        /// </summary>
        private static void Prefix(ref Transform attachPoint, ref string attachAnimation)
        {
            Character? creature = attachPoint ? attachPoint.GetComponentInParent<Character>() : null;
            if (creature == null) return;

            string prefab = global::Utils.GetPrefabName(creature.gameObject);
            if (!Animations.TryGetValue(prefab, out string animation)) return;

            string? kind = YAML.Saddle.GetCreatureType(prefab);
            var seat = kind != null ? YAML.Saddle.GetConfig(kind, prefab) : null;
            string? trigger = seat?.AnimationTrigger;
            if (Registration.Config.RidingAnimations.Value) attachAnimation = string.IsNullOrEmpty(trigger) ? animation : trigger;
            if (seat == null) return;

            Transform point = attachPoint.Find(SeatName);
            if (point == null)
            {
                point = new GameObject(SeatName).transform;
                point.SetParent(attachPoint, false);
            }
            point.localPosition = new Vector3(seat.OffsetX, seat.OffsetY, seat.OffsetZ);
            point.localRotation = Quaternion.Euler(seat.RotationX, seat.RotationY, seat.RotationZ);
            attachPoint = point;
        }
    }
}

/*
 * Stops a player from mounting a saddled creature while standing more than 1.5 units above it, and
 * plays an angry reaction when the blocked player is the local one. The Sadle.Interact prefix
 * makes the height check and, on a block, calls TriggerAngryReaction. That method looks up the
 * creature's prefab name in s_angryReactions to pick an animator trigger, a sound prefab and an
 * optional visual effect. The block applies to every creature with a Sadle; the table only decides
 * whether and how the creature reacts.
 */
using HarmonyLib;
using System.Collections.Generic;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.Systems {
    [HarmonyPatch]
    public static class MountingRestrictions {
        // Creatures that become angry when mounting from on top
        private static readonly Dictionary<string, AngryReaction> s_angryReactions = new() {
            // Horses
            { "mm_horse_white_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_horse_black_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_horse_gray_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_horse_brown_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_horse_palomino_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_horse_cosmic_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },

            // Unicorns
            { "mm_unicorn_white_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_unicorn_black_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_unicorn_cosmic_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },

            // Pegasus
            { "mm_pegasus_white_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_pegasus_black_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_pegasus_cosmic_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },

            // Undead
            { "mm_undead_fire_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_undead_ice_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_undead_toxic_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_undead_rotten_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },
            { "mm_undead_cosmic_wild", new AngryReaction { AnimationTrigger = "attack_stomp", SoundEffect = "sfx_mm_horse_alerted" } },

            // Deer
            { "mm_deer_white_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_mm_deer_alerted" } },
            { "mm_deer_black_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_mm_deer_alerted" } },
            { "mm_deer_red_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_mm_deer_alerted" } },
            { "mm_deer_brown_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_mm_deer_alerted" } },

            // Deer (magic)
            { "mm_deer_white_magic_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_mm_deer_alerted" } },
            { "mm_deer_black_magic_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_mm_deer_alerted" } },
            { "mm_deer_red_magic_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_mm_deer_alerted" } },
            { "mm_deer_cosmic_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_mm_deer_alerted" } },

            // Wolves
            { "mm_wolf_white_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_wolf_angry" } },
            { "mm_wolf_black_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_wolf_angry" } },
            { "mm_wolf_gray_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_wolf_angry" } },
            { "mm_wolf_timber_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_wolf_angry" } },
            { "mm_wolf_star_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_wolf_angry" } },
            { "mm_wolf_cosmic_wild", new AngryReaction { AnimationTrigger = "no", SoundEffect = "sfx_wolf_angry" } },

            // Ravens
            { "mm_raven_white_wild", new AngryReaction { AnimationTrigger = "attack", SoundEffect = "sfx_mm_wolf_alerted" } },
            { "mm_raven_black_wild", new AngryReaction { AnimationTrigger = "attack", SoundEffect = "sfx_mm_wolf_alerted" } },
            { "mm_raven_gray_wild", new AngryReaction { AnimationTrigger = "attack", SoundEffect = "sfx_mm_wolf_alerted" } },
            { "mm_raven_blackwhite_wild", new AngryReaction { AnimationTrigger = "attack", SoundEffect = "sfx_mm_wolf_alerted" } },
            { "mm_raven_blackyellow_wild", new AngryReaction { AnimationTrigger = "attack", SoundEffect = "sfx_mm_wolf_alerted" } },
            { "mm_raven_cosmic_wild", new AngryReaction { AnimationTrigger = "attack", SoundEffect = "sfx_mm_wolf_alerted" } },

            // Dragons
            { "mm_dragon_red_wild", new AngryReaction { AnimationTrigger = "attack", SoundEffect = "sfx_dragon_roar" } },
            { "mm_dragon_black_wild", new AngryReaction { AnimationTrigger = "attack", SoundEffect = "sfx_dragon_roar" } },
            { "mm_dragon_green_wild", new AngryReaction { AnimationTrigger = "attack", SoundEffect = "sfx_dragon_roar" } },
            { "mm_dragon_brown_wild", new AngryReaction { AnimationTrigger = "attack", SoundEffect = "sfx_dragon_roar" } },
            { "mm_dragon_cosmic_wild", new AngryReaction { AnimationTrigger = "attack", SoundEffect = "sfx_dragon_roar" } },
        };

        /// <summary>
        /// One reaction entry. AnimationTrigger names an animator trigger, while SoundEffect and
        /// VisualEffect name prefabs looked up in ZNetScene. A null or empty value skips that step,
        /// and no entry in the table sets VisualEffect.
        /// </summary>
        private class AngryReaction {
            public string AnimationTrigger { get; set; }
            public string SoundEffect { get; set; }
            public string VisualEffect { get; set; }
        }

        /// <summary>
        /// Removes only a trailing "(Clone)", so "mm_wolf_gray_wild(Clone)" becomes
        /// "mm_wolf_gray_wild". A name without the suffix is returned unchanged.
        /// </summary>
        private static string GetCreaturePrefabName(GameObject gameObject) {
            string name = gameObject.name;
            if (name.EndsWith("(Clone)")) {
                name = name.Substring(0, name.Length - "(Clone)".Length);
            }
            return name;
        }

        private static void TriggerAngryReaction(Character creature) {
            string prefabName = GetCreaturePrefabName(creature.gameObject);

            // The lookup is exact and case-sensitive. Any prefab not listed above gets no
            // reaction, even though mounting is still blocked.
            if (!s_angryReactions.TryGetValue(prefabName, out var reaction))
                return;

            // Play aggressive animation
            if (!string.IsNullOrEmpty(reaction.AnimationTrigger)) {
                // Uses the first active Animator on the creature or its children; if none is
                // found, no animation plays.
                var animator = creature.GetComponentInChildren<Animator>();
                animator?.SetTrigger(reaction.AnimationTrigger);
            }

            // Play angry sound
            if (!string.IsNullOrEmpty(reaction.SoundEffect)) {
                // The prefab is fetched from ZNetScene by name and instantiated at the creature's
                // center point. No sound plays if ZNetScene.instance is null or the name is not
                // registered.
                var soundPrefab = ZNetScene.instance?.GetPrefab(reaction.SoundEffect);
                if (soundPrefab != null) {
                    var position = creature.GetCenterPoint();
                    UnityEngine.Object.Instantiate(soundPrefab, position, Quaternion.identity);
                }
            }

            // Spawn visual effect
            if (!string.IsNullOrEmpty(reaction.VisualEffect)) {
                // Same lookup and spawn as the sound, for entries that set VisualEffect.
                var effectPrefab = ZNetScene.instance?.GetPrefab(reaction.VisualEffect);
                if (effectPrefab != null) {
                    var position = creature.GetCenterPoint();
                    UnityEngine.Object.Instantiate(effectPrefab, position, Quaternion.identity);
                }
            }
        }

        /// <summary>
        /// Prevents mounting from on top of certain wild creatures.
        /// Only blocks mounting, not taking items or opening inventory.
        /// Wild creatures become angry with dramatic visual and audio effects.
        /// </summary>
        [HarmonyPatch(typeof(Sadle), "Interact")]
        [HarmonyPriority(Priority.High)]
        public static class PreventMountingFromOnTop {
            /// <summary>
            /// High priority makes this prefix run before normal-priority prefixes on
            /// Sadle.Interact, and returning false skips the original Interact. When repeat or alt
            /// is set, the height check is skipped and mounting works from any height.
            /// </summary>
            private static bool Prefix(Sadle __instance, Humanoid character, bool repeat, bool alt) {
                // Allow normal mounting from any angle if repeat or alt is true
                if (repeat || alt) return true;

                // Get the player
                var player = character as Player;
                // Only players are checked; any other Humanoid goes straight to the original
                // Interact.
                if (player == null) return true;

                // Check if the player is on top of the creature
                // Find the actual character that owns this sadle
                var creature = __instance.GetComponentInParent<Character>();
                // The creature is the nearest Character on the Sadle's object or above it in the
                // hierarchy. If there is none, the original Interact runs.
                if (creature == null) return true;

                // Check if player is at or above the creature
                // Using a threshold to account for slight variations in position
                float heightDifference = player.transform.position.y - creature.transform.position.y;
                // Compares the y positions of the two root transforms. A player at 12.0 over a
                // creature at 10.2 is 1.8 higher and is blocked; at 11.5 the difference is 1.3 and
                // mounting goes ahead. Standing below the creature never blocks.
                if (heightDifference > 1.5f) // Player is significantly higher than the creature
                {
                    // Show message only for the local player
                    if (player == Player.m_localPlayer) {
                        // The message and angry reaction happen only on the local player's client,
                        // but the block applies to any player.
                        MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center,
                            "You can't mount from on top! Get down first!");

                        // Trigger creature's angry reaction
                        TriggerAngryReaction(creature);
                    }

                    return false; // Prevent mounting
                }

                return true; // Allow normal mounting
            }
        }
    }
}

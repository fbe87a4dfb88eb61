/*
 * Maps creature prefab names to the mouse buttons that trigger each attack, split into attacks
 * used on the ground and attacks used in the air. One static dictionary is built when the class is
 * first used and is then shared by every caller. GetAttackConfig is the read path: it looks a name
 * up and returns the stored config, or null when the name has no entry. Every key ends in "_wild"
 * or "_mount", and each creature kind is listed once per variant with its own attack names. Ravens
 * appear only as mounts, so looking up a wild raven name returns null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MagicalMounts.Registration.Mapping
{
    /// <summary>
    /// Holds no instance state; all data lives in the static dictionary below, so every reader in
    /// the process sees the same entries and the same config objects.
    /// </summary>
    public static class Attack
    {
        /// <summary>
        /// Keyed by exact, case-sensitive prefab name, since no comparer is passed. The collection
        /// initializer adds entries one by one, so repeating a key throws when the type is first
        /// initialized, and every later access to the class then fails. readonly only stops the
        /// field from being reassigned, so code elsewhere can still add, remove or replace entries
        /// at run time. Most creatures set only GroundAttacks with Mouse0 and Mouse1. Ravens set
        /// only AirAttacks, pegasus and dragon entries set both, and only dragon entries bind
        /// Mouse2, giving three attacks per map. Pegasus air maps reuse the same attack names as
        /// their ground maps.
        /// </summary>
        public static readonly Dictionary<string, CreatureAttackConfig> AttackConfigs = new()
        {

            // Wild Undead Horses

            {
                "mm_horse_white_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_horse_white_wild_kick" },
                        { KeyCode.Mouse1, "mm_horse_white_wild_stomp" }
                    }
                }
            },
            {
                "mm_horse_black_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_horse_black_wild_kick" },
                        { KeyCode.Mouse1, "mm_horse_black_wild_stomp" }
                    }
                }
            },
            {
                "mm_horse_gray_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_horse_gray_wild_kick" },
                        { KeyCode.Mouse1, "mm_horse_gray_wild_stomp" }
                    }
                }
            },
            {
                "mm_horse_brown_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_horse_brown_wild_kick" },
                        { KeyCode.Mouse1, "mm_horse_brown_wild_stomp" }
                    }
                }
            },
            {
                "mm_horse_palomino_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_horse_palomino_wild_kick" },
                        { KeyCode.Mouse1, "mm_horse_palomino_wild_stomp" }
                    }
                }
            },
            {
                "mm_horse_cosmic_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_horse_cosmic_wild_kick" },
                        { KeyCode.Mouse1, "mm_horse_cosmic_wild_stomp" }
                    }
                }
            },

            // Wild Undead Unicorns

            {
                "mm_unicorn_white_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_unicorn_white_wild_kick" },
                        { KeyCode.Mouse1, "mm_unicorn_white_wild_stomp" }
                    }
                }
            },
            {
                "mm_unicorn_black_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_unicorn_black_wild_kick" },
                        { KeyCode.Mouse1, "mm_unicorn_black_wild_stomp" }
                    }
                }
            },

            // Wild Undead Pegasuses

            {
                "mm_pegasus_white_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_pegasus_white_wild_kick" },
                        { KeyCode.Mouse1, "mm_pegasus_white_wild_stomp" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_pegasus_white_wild_kick" },
                        { KeyCode.Mouse1, "mm_pegasus_white_wild_stomp" }
                    }
                }
            },
            {
                "mm_pegasus_black_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_pegasus_black_wild_kick" },
                        { KeyCode.Mouse1, "mm_pegasus_black_wild_stomp" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_pegasus_black_wild_kick" },
                        { KeyCode.Mouse1, "mm_pegasus_black_wild_stomp" }
                    }
                }
            },

            // Wild Undead Deer

            {
                "mm_deer_white_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_white_wild_kick" }, { KeyCode.Mouse1, "mm_deer_white_wild_stomp" } }
                }
            },
            {
                "mm_deer_black_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_black_wild_kick" }, { KeyCode.Mouse1, "mm_deer_black_wild_stomp" } }
                }
            },
            {
                "mm_deer_red_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_red_wild_kick" }, { KeyCode.Mouse1, "mm_deer_red_wild_stomp" } }
                }
            },
            {
                "mm_deer_brown_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_brown_wild_kick" }, { KeyCode.Mouse1, "mm_deer_brown_wild_stomp" } }
                }
            },
            {
                "mm_deer_white_magic_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_white_magic_wild_kick" }, { KeyCode.Mouse1, "mm_deer_white_magic_wild_stomp" } }
                }
            },
            {
                "mm_deer_black_magic_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_black_magic_wild_kick" }, { KeyCode.Mouse1, "mm_deer_black_magic_wild_stomp" } }
                }
            },
            {
                "mm_deer_red_magic_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_red_magic_wild_kick" }, { KeyCode.Mouse1, "mm_deer_red_magic_wild_stomp" } }
                }
            },
            {
                "mm_deer_cosmic_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_cosmic_wild_kick" }, { KeyCode.Mouse1, "mm_deer_cosmic_wild_stomp" } }
                }
            },

            // Wild Elk

            {
                "mm_undead_fire_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_undead_fire_wild_kick" }, { KeyCode.Mouse1, "mm_undead_fire_wild_stomp" } }
                }
            },
            {
                "mm_undead_ice_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_undead_ice_wild_kick" }, { KeyCode.Mouse1, "mm_undead_ice_wild_stomp" } }
                }
            },
            {
                "mm_undead_toxic_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_undead_toxic_wild_kick" }, { KeyCode.Mouse1, "mm_undead_toxic_wild_stomp" } }
                }
            },
            {
                "mm_undead_rotten_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_undead_rotten_wild_kick" }, { KeyCode.Mouse1, "mm_undead_rotten_wild_stomp" } }
                }
            },
            {
                "mm_undead_cosmic_wild",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_undead_cosmic_wild_kick" }, { KeyCode.Mouse1, "mm_undead_cosmic_wild_stomp" } }
                }
            },

            // Wild Undead Wolves

            {
                "mm_wolf_white_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_wolf_white_wild_bite" },
                        { KeyCode.Mouse1, "mm_wolf_white_wild_swipe" }
                    }
                }
            },
            {
                "mm_wolf_black_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_wolf_black_wild_bite" },
                        { KeyCode.Mouse1, "mm_wolf_black_wild_swipe" }
                    }
                }
            },
            {
                "mm_wolf_gray_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_wolf_gray_wild_bite" },
                        { KeyCode.Mouse1, "mm_wolf_gray_wild_swipe" }
                    }
                }
            },
            {
                "mm_wolf_timber_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_wolf_timber_wild_bite" },
                        { KeyCode.Mouse1, "mm_wolf_timber_wild_swipe" }
                    }
                }
            },
            {
                "mm_wolf_star_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_wolf_star_wild_bite" },
                        { KeyCode.Mouse1, "mm_wolf_star_wild_swipe" }
                    }
                }
            },
            {
                "mm_wolf_cosmic_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_wolf_cosmic_wild_bite" },
                        { KeyCode.Mouse1, "mm_wolf_cosmic_wild_swipe" }
                    }
                }
            },

            // Wild Undead Drakes

            {
                "mm_dragon_red_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_red_wild_bite" },
                        { KeyCode.Mouse1, "mm_dragon_red_wild_claw_left" },
                        { KeyCode.Mouse2, "mm_dragon_red_wild_tail" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_red_wild_bite" },
                        { KeyCode.Mouse1, "mm_dragon_red_wild_wing_left" },
                        { KeyCode.Mouse2, "mm_dragon_red_wild_slam" }
                    }
                }
            },
            {
                "mm_dragon_black_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_black_wild_bite" },
                        { KeyCode.Mouse1, "mm_dragon_black_wild_claw_left" },
                        { KeyCode.Mouse2, "mm_dragon_black_wild_tail" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_black_wild_bite" },
                        { KeyCode.Mouse1, "mm_dragon_black_wild_wing_left" },
                        { KeyCode.Mouse2, "mm_dragon_black_wild_slam" }
                    }
                }
            },
            {
                "mm_dragon_green_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_green_wild_bite" },
                        { KeyCode.Mouse1, "mm_dragon_green_wild_claw_left" },
                        { KeyCode.Mouse2, "mm_dragon_green_wild_tail" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_green_wild_bite" },
                        { KeyCode.Mouse1, "mm_dragon_green_wild_wing_left" },
                        { KeyCode.Mouse2, "mm_dragon_green_wild_slam" }
                    }
                }
            },
            {
                "mm_dragon_brown_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_brown_wild_bite" },
                        { KeyCode.Mouse1, "mm_dragon_brown_wild_claw_left" },
                        { KeyCode.Mouse2, "mm_dragon_brown_wild_tail" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_brown_wild_bite" },
                        { KeyCode.Mouse1, "mm_dragon_brown_wild_wing_left" },
                        { KeyCode.Mouse2, "mm_dragon_brown_wild_slam" }
                    }
                }
            },
            {
                "mm_dragon_cosmic_wild",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_cosmic_wild_bite" },
                        { KeyCode.Mouse1, "mm_dragon_cosmic_wild_claw_left" },
                        { KeyCode.Mouse2, "mm_dragon_cosmic_wild_tail" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_cosmic_wild_bite" },
                        { KeyCode.Mouse1, "mm_dragon_cosmic_wild_wing_left" },
                        { KeyCode.Mouse2, "mm_dragon_cosmic_wild_slam" }
                    }
                }
            },

            // Mounts
            {
                "mm_horse_white_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_horse_white_mount_kick" },
                        { KeyCode.Mouse1, "mm_horse_white_mount_stomp" }
                    }
                }
            },
            {
                "mm_horse_black_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_horse_black_mount_kick" },
                        { KeyCode.Mouse1, "mm_horse_black_mount_stomp" }
                    }
                }
            },
            {
                "mm_horse_gray_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_horse_gray_mount_kick" },
                        { KeyCode.Mouse1, "mm_horse_gray_mount_stomp" }
                    }
                }
            },
            {
                "mm_horse_brown_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_horse_brown_mount_kick" },
                        { KeyCode.Mouse1, "mm_horse_brown_mount_stomp" }
                    }
                }
            },
            {
                "mm_horse_palomino_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_horse_palomino_mount_kick" },
                        { KeyCode.Mouse1, "mm_horse_palomino_mount_stomp" }
                    }
                }
            },
            {
                "mm_horse_cosmic_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_horse_cosmic_mount_kick" },
                        { KeyCode.Mouse1, "mm_horse_cosmic_mount_stomp" }
                    }
                }
            },

            // Mount Undead Unicorns

            {
                "mm_unicorn_white_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_unicorn_white_mount_kick" },
                        { KeyCode.Mouse1, "mm_unicorn_white_mount_stomp" }
                    }
                }
            },
            {
                "mm_unicorn_black_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_unicorn_black_mount_kick" },
                        { KeyCode.Mouse1, "mm_unicorn_black_mount_stomp" }
                    }
                }
            },

            // Mount Undead Pegasuses

            {
                "mm_pegasus_white_mount",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_pegasus_white_mount_kick" },
                        { KeyCode.Mouse1, "mm_pegasus_white_mount_stomp" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_pegasus_white_mount_kick" },
                        { KeyCode.Mouse1, "mm_pegasus_white_mount_stomp" }
                    }
                }
            },
            {
                "mm_pegasus_black_mount",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_pegasus_black_mount_kick" },
                        { KeyCode.Mouse1, "mm_pegasus_black_mount_stomp" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_pegasus_black_mount_kick" },
                        { KeyCode.Mouse1, "mm_pegasus_black_mount_stomp" }
                    }
                }
            },

            // Mount Undead Deer

            {
                "mm_deer_white_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_white_mount_kick" }, { KeyCode.Mouse1, "mm_deer_white_mount_stomp" } }
                }
            },
            {
                "mm_deer_black_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_black_mount_kick" }, { KeyCode.Mouse1, "mm_deer_black_mount_stomp" } }
                }
            },
            {
                "mm_deer_red_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_red_mount_kick" }, { KeyCode.Mouse1, "mm_deer_red_mount_stomp" } }
                }
            },
            {
                "mm_deer_brown_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_brown_mount_kick" }, { KeyCode.Mouse1, "mm_deer_brown_mount_stomp" } }
                }
            },
            {
                "mm_deer_white_magic_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_white_magic_mount_kick" }, { KeyCode.Mouse1, "mm_deer_white_magic_mount_stomp" } }
                }
            },
            {
                "mm_deer_black_magic_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_black_magic_mount_kick" }, { KeyCode.Mouse1, "mm_deer_black_magic_mount_stomp" } }
                }
            },
            {
                "mm_deer_red_magic_mount",

                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_red_magic_mount_kick" }, { KeyCode.Mouse1, "mm_deer_red_magic_mount_stomp" } }
                }
            },
            {
                "mm_deer_cosmic_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_deer_cosmic_mount_kick" }, { KeyCode.Mouse1, "mm_deer_cosmic_mount_stomp" } }
                }
            },

            // Mount Elk

            {
                "mm_undead_fire_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_undead_fire_mount_kick" }, { KeyCode.Mouse1, "mm_undead_fire_mount_stomp" } }
                }
            },
            {
                "mm_undead_ice_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_undead_ice_mount_kick" }, { KeyCode.Mouse1, "mm_undead_ice_mount_stomp" } }
                }
            },
            {
                "mm_undead_toxic_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_undead_toxic_mount_kick" }, { KeyCode.Mouse1, "mm_undead_toxic_mount_stomp" } }
                }
            },
            {
                "mm_undead_rotten_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_undead_rotten_mount_kick" }, { KeyCode.Mouse1, "mm_undead_rotten_mount_stomp" } }
                }
            },
            {
                "mm_undead_cosmic_mount",
                new CreatureAttackConfig
                {
                    GroundAttacks = new Dictionary<KeyCode, string> { { KeyCode.Mouse0, "mm_undead_cosmic_mount_kick" }, { KeyCode.Mouse1, "mm_undead_cosmic_mount_stomp" } }
                }
            },

            // Mount Undead Wolves

            {
                "mm_wolf_white_mount", new CreatureAttackConfig()
                {
                GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_wolf_white_mount_bite" },
                        { KeyCode.Mouse1, "mm_wolf_white_mount_swipe" }
                    }
                }
            },
            {
                "mm_wolf_black_mount",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_wolf_black_mount_bite" },
                        { KeyCode.Mouse1, "mm_wolf_black_mount_swipe" }
                    }
                }
            },
            {
                "mm_wolf_gray_mount",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_wolf_gray_mount_bite" },
                        { KeyCode.Mouse1, "mm_wolf_gray_mount_swipe" }
                    }
                }
            },
            {
                "mm_wolf_timber_mount",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_wolf_timber_mount_bite" },
                        { KeyCode.Mouse1, "mm_wolf_timber_mount_swipe" }
                    }
                }
            },
            {
                "mm_wolf_star_mount",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_wolf_star_mount_bite" },
                        { KeyCode.Mouse1, "mm_wolf_star_mount_swipe" }
                    }
                }
            },
            {
                "mm_wolf_cosmic_mount",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_wolf_cosmic_mount_bite" },
                        { KeyCode.Mouse1, "mm_wolf_cosmic_mount_swipe" }
                    }
                }
            },

            // Mount Undead Ravens

            {
                "mm_raven_white_mount",
                new CreatureAttackConfig()
                {
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_raven_white_mount_bite" },
                        { KeyCode.Mouse1, "mm_raven_white_mount_claw" }
                    }
                }
            },
            {
                "mm_raven_black_mount",
                new CreatureAttackConfig()
                {
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_raven_black_mount_bite" },
                        { KeyCode.Mouse1, "mm_raven_black_mount_claw" }
                    }
                }
            },
            {
                "mm_raven_gray_mount",
                new CreatureAttackConfig()
                {
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_raven_gray_mount_bite" },
                        { KeyCode.Mouse1, "mm_raven_gray_mount_claw" }
                    }
                }
            },
            {
                "mm_raven_blackwhite_mount",
                new CreatureAttackConfig()
                {
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_raven_blackwhite_mount_bite" },
                        { KeyCode.Mouse1, "mm_raven_blackwhite_mount_claw" }
                    }
                }
            },
            {
                "mm_raven_blackyellow_mount",
                new CreatureAttackConfig()
                {
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_raven_blackyellow_mount_bite" },
                        { KeyCode.Mouse1, "mm_raven_blackyellow_mount_claw" }
                    }
                }
            },
            {
                "mm_raven_cosmic_mount",
                new CreatureAttackConfig()
                {
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_raven_cosmic_mount_bite" },
                        { KeyCode.Mouse1, "mm_raven_cosmic_mount_claw" }
                    }
                }
            },

            // Mount Undead Drakes

            {
                "mm_dragon_red_mount",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_red_mount_bite" },
                        { KeyCode.Mouse1, "mm_dragon_red_mount_claw_left" },
                        { KeyCode.Mouse2, "mm_dragon_red_mount_tail" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_red_mount_bite" },
                        { KeyCode.Mouse1, "mm_dragon_red_mount_wing_left" },
                        { KeyCode.Mouse2, "mm_dragon_red_mount_slam" }
                    }
                }
            },
            {
                "mm_dragon_black_mount",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_black_mount_bite" },
                        { KeyCode.Mouse1, "mm_dragon_black_mount_claw_left" },
                        { KeyCode.Mouse2, "mm_dragon_black_mount_tail" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_black_mount_bite" },
                        { KeyCode.Mouse1, "mm_dragon_black_mount_wing_left" },
                        { KeyCode.Mouse2, "mm_dragon_black_mount_slam" }
                    }
                }
            },
            {
                "mm_dragon_green_mount",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_green_mount_bite" },
                        { KeyCode.Mouse1, "mm_dragon_green_mount_claw_left" },
                        { KeyCode.Mouse2, "mm_dragon_green_mount_tail" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_green_mount_bite" },
                        { KeyCode.Mouse1, "mm_dragon_green_mount_wing_left" },
                        { KeyCode.Mouse2, "mm_dragon_green_mount_slam" }
                    }
                }
            },
            {
                "mm_dragon_brown_mount",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_brown_mount_bite" },
                        { KeyCode.Mouse1, "mm_dragon_brown_mount_claw_left" },
                        { KeyCode.Mouse2, "mm_dragon_brown_mount_tail" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_brown_mount_bite" },
                        { KeyCode.Mouse1, "mm_dragon_brown_mount_wing_left" },
                        { KeyCode.Mouse2, "mm_dragon_brown_mount_slam" }
                    }
                }
            },
            {
                "mm_dragon_cosmic_mount",
                new CreatureAttackConfig()
                {
                    GroundAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_cosmic_mount_bite" },
                        { KeyCode.Mouse1, "mm_dragon_cosmic_mount_claw_left" },
                        { KeyCode.Mouse2, "mm_dragon_cosmic_mount_tail" }
                    },
                    AirAttacks = new Dictionary<KeyCode, string>
                    {
                        { KeyCode.Mouse0, "mm_dragon_cosmic_mount_bite" },
                        { KeyCode.Mouse1, "mm_dragon_cosmic_mount_wing_left" },
                        { KeyCode.Mouse2, "mm_dragon_cosmic_mount_slam" }
                    }
                }
            },
        };

        /// <summary>
        /// Returns the shared config object itself, not a copy, because the null branch forces
        /// CreatureAttackConfig to be a reference type. Any change a caller makes to the returned
        /// maps therefore affects every later lookup of that prefab. A missing entry is reported as
        /// null instead of an exception, so callers must check for null before reading
        /// GroundAttacks or AirAttacks.
        /// </summary>
        public static CreatureAttackConfig GetAttackConfig(string prefabName)
        {
            // TryGetValue makes a single hash lookup and leaves attackConfig at its default when
            // the key is absent, and the ternary turns that into an explicit null. For example,
            // "mm_wolf_gray_mount" yields the config whose ground map binds Mouse0 to
            // "mm_wolf_gray_mount_bite". "mm_raven_gray_wild", or a name that differs only by
            // letter case or a trailing suffix, yields null. Passing a null prefabName makes
            // Dictionary throw ArgumentNullException instead of returning null.
            return AttackConfigs.TryGetValue(prefabName, out var attackConfig) ? attackConfig : null;
        }
    }
}

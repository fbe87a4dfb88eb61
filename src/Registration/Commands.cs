/*
 * Registers three console commands for MagicalMounts creatures. mm.remove destroys loaded
 * creatures, mm.add spawns a ring of wild variants around the local player, and mm.rest puts the
 * tamed creature under the crosshair to sleep or wakes it. The type argument is lowercased and
 * looked up in a fixed map from type name to wild prefab names, which remove and add share.
 * RegisterCommands must run for the commands to exist, and each command reports its outcome
 * through the console context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MagicalMounts.Patches.Creature.AI;
using UnityEngine;

namespace MagicalMounts.Registration
{
    /// <summary>
    /// Console commands for MagicalMounts management
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Keys are lowercase to match the lowercased argument, and the lists hold wild variants
        /// only. Counts per type: horse 6, unicorn 2, pegasus 2, undead 5, deer 8, wolf 6, dragon
        /// 5.
        /// </summary>
        private static readonly Dictionary<string, List<string>> CreatureTypeMap = new Dictionary<string, List<string>>
        {
            { "horse", new List<string> {
                "mm_horse_white_wild", "mm_horse_black_wild", "mm_horse_brown_wild",
                "mm_horse_gray_wild", "mm_horse_palomino_wild", "mm_horse_cosmic_wild"
            }},
            { "unicorn", new List<string> {
                "mm_unicorn_white_wild", "mm_unicorn_black_wild"
            }},
            { "pegasus", new List<string> {
                "mm_pegasus_white_wild", "mm_pegasus_black_wild"
            }},
            { "undead", new List<string> {
                "mm_undead_fire_wild", "mm_undead_ice_wild", "mm_undead_toxic_wild",
                "mm_undead_rotten_wild", "mm_undead_cosmic_wild"
            }},
            { "deer", new List<string> {
                "mm_deer_white_wild", "mm_deer_black_wild", "mm_deer_red_wild", "mm_deer_brown_wild",
                "mm_deer_white_magic_wild", "mm_deer_black_magic_wild", "mm_deer_red_magic_wild",
                "mm_deer_cosmic_wild"
            }},
            { "wolf", new List<string> {
                "mm_wolf_white_wild", "mm_wolf_black_wild", "mm_wolf_gray_wild",
                "mm_wolf_timber_wild", "mm_wolf_star_wild", "mm_wolf_cosmic_wild"
            }},
            { "dragon", new List<string> {
                "mm_dragon_red_wild", "mm_dragon_black_wild", "mm_dragon_green_wild",
                "mm_dragon_brown_wild", "mm_dragon_cosmic_wild"
            }}
        };

        /// <summary>
        /// The created commands are not stored; constructing each Terminal.ConsoleCommand is what
        /// makes it available in the console.
        /// </summary>
        public static void RegisterCommands()
        {
            // Remove creatures command
            new Terminal.ConsoleCommand("mm.remove", "Remove MagicalMounts creatures. Usage: mm.remove <type|all>", (args) =>
            {
                // args[0] is the command name, so fewer than two entries means no type was given.
                if (args.Length < 2)
                {
                    args.Context.AddString("Usage: mm.remove <type|all>");
                    args.Context.AddString("Types: horse, unicorn, pegasus, undead, deer, wolf, dragon, all");
                    return;
                }

                string type = args[1].ToLower();
                int removed = 0;

                // The "all" branch is broader than the map: it matches any character whose name
                // begins with mm_, not only the listed wild prefabs.
                if (type == "all")
                {
                    // Remove all loaded MagicalMounts creatures
                    foreach (var character in Character.GetAllCharacters().ToList())
                    {
                        // The loop walks a ToList copy, so destroying characters does not touch
                        // the collection being enumerated.
                        if (character == null) continue;
                        // Instances carry their prefab name with "(Clone)" appended, e.g.
                        // "mm_wolf_gray_wild(Clone)" becomes "mm_wolf_gray_wild".
                        string prefabName = character.gameObject.name.Replace("(Clone)", "").Trim();
                        if (prefabName.StartsWith("mm_"))
                        {
                            var nview = character.GetComponent<ZNetView>();
                            // Only characters with a valid network view are destroyed through
                            // ZNetScene, and only those are counted.
                            if (nview && nview.IsValid())
                            {
                                ZNetScene.instance.Destroy(character.gameObject);
                                removed++;
                            }
                        }
                    }
                    args.Context.AddString($"Removed {removed} MagicalMounts creatures");
                }
                else if (CreatureTypeMap.TryGetValue(type, out var prefabs))
                {
                    foreach (var character in Character.GetAllCharacters().ToList())
                    {
                        if (character == null) continue;
                        string prefabName = character.gameObject.name.Replace("(Clone)", "").Trim();
                        // An exact name match against the type's list, so any mm_ prefab not
                        // listed under that type is left in place.
                        if (prefabs.Contains(prefabName))
                        {
                            var nview = character.GetComponent<ZNetView>();
                            if (nview && nview.IsValid())
                            {
                                ZNetScene.instance.Destroy(character.gameObject);
                                removed++;
                            }
                        }
                    }
                    args.Context.AddString($"Removed {removed} {type} creatures");
                }
                else
                {
                    args.Context.AddString($"Unknown type: {type}");
                    args.Context.AddString("Types: horse, unicorn, pegasus, undead, deer, wolf, dragon, all");
                }
            });

            // Spawn creatures command
            new Terminal.ConsoleCommand("mm.add", "Spawn MagicalMounts creatures. Usage: mm.add <type|all>", (args) =>
            {
                if (args.Length < 2)
                {
                    args.Context.AddString("Usage: mm.add <type|all>");
                    args.Context.AddString("Types: horse, unicorn, pegasus, undead, deer, wolf, dragon, all");
                    return;
                }

                // Spawn positions are computed around the local player, so without one the command
                // only prints a message.
                var player = Player.m_localPlayer;
                if (player == null)
                {
                    args.Context.AddString("No local player found");
                    return;
                }

                string type = args[1].ToLower();
                int spawned = 0;
                // Radius of the spawn ring in world units.
                float distance = 5f; // Spawn distance from player

                if (type == "all")
                {
                    // Spawn every prefab of every type in a circle
                    var allPrefabs = new List<string>();
                    foreach (var prefabs in CreatureTypeMap.Values)
                        allPrefabs.AddRange(prefabs);

                    // The circle is split evenly among all listed prefabs, 34 in total here, which
                    // gives about 10.6 degrees per slot.
                    float angleStep = 360f / allPrefabs.Count;
                    for (int i = 0; i < allPrefabs.Count; i++)
                    {
                        var prefab = ZNetScene.instance.GetPrefab(allPrefabs[i]);
                        // A prefab the scene does not know is skipped and not counted, but its
                        // slot stays reserved, which leaves a gap in the ring.
                        if (prefab == null) continue;

                        // Degrees are converted to radians for Cos and Sin; slot 0 lands on the
                        // player's +X side.
                        float angle = i * angleStep * Mathf.Deg2Rad;
                        Vector3 offset = new Vector3(
                            Mathf.Cos(angle) * distance,
                            0,
                            Mathf.Sin(angle) * distance
                        );
                        // Lifted 0.5 units above the player's own height; the ground height at the
                        // offset is not sampled.
                        Vector3 spawnPos = player.transform.position + offset + Vector3.up * 0.5f;

                        // Spawned with identity rotation, so all creatures face the same world
                        // direction.
                        UnityEngine.Object.Instantiate(prefab, spawnPos, Quaternion.identity);
                        spawned++;
                    }
                    args.Context.AddString($"Spawned {spawned} creatures");
                }
                else if (CreatureTypeMap.TryGetValue(type, out var prefabs))
                {
                    // Example for horse: 6 prefabs give 60 degrees per slot, so i = 1 lands at
                    // (cos 60°, 0, sin 60°) × 5 ≈ (2.5, 0, 4.33) from the player.
                    float angleStep = 360f / prefabs.Count;
                    for (int i = 0; i < prefabs.Count; i++)
                    {
                        var prefab = ZNetScene.instance.GetPrefab(prefabs[i]);
                        if (prefab == null) continue;

                        float angle = i * angleStep * Mathf.Deg2Rad;
                        Vector3 offset = new Vector3(
                            Mathf.Cos(angle) * distance,
                            0,
                            Mathf.Sin(angle) * distance
                        );
                        Vector3 spawnPos = player.transform.position + offset + Vector3.up * 0.5f;

                        UnityEngine.Object.Instantiate(prefab, spawnPos, Quaternion.identity);
                        spawned++;
                    }
                    args.Context.AddString($"Spawned {spawned} {type} creatures");
                }
                else
                {
                    args.Context.AddString($"Unknown type: {type}");
                    args.Context.AddString("Types: horse, unicorn, pegasus, undead, deer, wolf, dragon, all");
                }
            });

            // Rest debug command - manually trigger sleep/wakeup
            new Terminal.ConsoleCommand("mm.rest", "Debug rest/sleep system. Usage: mm.rest <sleep|wakeup>", (args) =>
            {
                // Only the argument count is checked here; the sleep/wakeup word itself is read
                // after a target is found.
                if (args.Length < 2)
                {
                    args.Context.AddString("Usage: mm.rest <sleep|wakeup>");
                    return;
                }

                var player = Player.m_localPlayer;
                if (player == null)
                {
                    args.Context.AddString("No local player found");
                    return;
                }

                // Get tamed creature in crosshair
                Character target = null;

                // Check what the player is hovering over
                var hovering = player.m_hovering;
                // The hovered object is tried first; if it is not a tamed Character, the hovered
                // creature reference is the fallback. Untamed creatures are never targeted.
                if (hovering && hovering.TryGetComponent<Character>(out var character) && character.IsTamed())
                {
                    target = character;
                }
                else if (player.m_hoveringCreature != null && player.m_hoveringCreature.IsTamed())
                {
                    target = player.m_hoveringCreature;
                }

                if (target == null)
                {
                    args.Context.AddString("No tamed creature in crosshair");
                    return;
                }

                // Unknown actions reach the final usage message, but because the target check
                // comes first, a bad action with no tamed creature in view reports the missing
                // creature instead.
                string action = args[1].ToLower();

                if (action == "sleep")
                {
                    // Checking the current state first gives its own message, and Sleep is not
                    // called for a creature already asleep; the returned bool then decides between
                    // the success and failure messages.
                    if (Sleep.IsAsleep(target))
                    {
                        args.Context.AddString($"{target.m_name} is already asleep");
                        return;
                    }

                    bool success = Sleep.PutToSleep(target);
                    if (success)
                        args.Context.AddString($"{target.m_name} is now sleeping");
                    else
                        args.Context.AddString($"Failed to put {target.m_name} to sleep");
                }
                else if (action == "wakeup")
                {
                    if (!Sleep.IsAsleep(target))
                    {
                        args.Context.AddString($"{target.m_name} is already awake");
                        return;
                    }

                    // WakeUp is passed true, and its return value alone decides which message is
                    // shown.
                    bool success = Sleep.WakeUp(target, true);
                    if (success)
                        args.Context.AddString($"{target.m_name} is now awake");
                    else
                        args.Context.AddString($"Failed to wake up {target.m_name}");
                }
                else
                {
                    args.Context.AddString("Usage: mm.rest <sleep|wakeup>");
                }
            });
        }
    }
}

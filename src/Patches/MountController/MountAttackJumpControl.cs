using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using MagicalMounts.Core.MountController;
using MagicalMounts.Registration.Mapping;
using MagicalMounts.Utils;
using UnityEngine;

namespace MagicalMounts.Patches.MountController;
using Input = MagicalMounts.Core.MountController.Input;

/// <summary>
/// Handles attack and jump control for mounted players.
/// </summary>
public static class MountAttackJumpControl
{
    /// <summary>
    /// Weapon cache to avoid repeated LINQ operations and allocations.
    /// </summary>
    private static readonly Dictionary<Humanoid, List<ItemDrop.ItemData>> s_weaponCache = new();

    /// <summary>
    /// The item count stands in as the inventory version. The weapon list is rebuilt only when the
    /// count differs from the one seen last.
    /// </summary>
    private static readonly Dictionary<Humanoid, int> s_inventoryVersionCache = new();

    private static List<ItemDrop.ItemData> GetCachedWeapons(Humanoid humanoid)
    {
        if (!humanoid || humanoid.m_inventory == null)
            return new List<ItemDrop.ItemData>();

        int currentVersion = humanoid.m_inventory.m_inventory.Count;
        if (!s_weaponCache.ContainsKey(humanoid) || !s_inventoryVersionCache.ContainsKey(humanoid) ||
            s_inventoryVersionCache[humanoid] != currentVersion)
        {
            // Only items for which IsWeapon is true are kept. Their order sets which weapon the
            // fallback primary and secondary attacks use.
            s_weaponCache[humanoid] = humanoid.m_inventory.GetAllItems().Where(x => x.IsWeapon()).ToList();
            s_inventoryVersionCache[humanoid] = currentVersion;
        }

        return s_weaponCache[humanoid];
    }

    /// <summary>
    /// Handle player controls while mounted.
    /// </summary>
    [HarmonyPatch(typeof(Player), nameof(Player.SetControls))]
    public static class MountActionsPatch
    {
        private static void Prefix(Player __instance, ref bool attack, ref bool secondaryAttack, ref bool jump)
        {
            // Check if player is riding and get Sadle controller
            if (__instance.m_doodadController is not Sadle saddle) return;
            // Both the saddle controller and IsRiding are required; the controller alone is not
            // treated as riding.
            if (!__instance.IsRiding()) return;

            // Only handle managed creatures
            if (!Core.MountController.Core.ShouldManageCreature(saddle)) return;

            // Check if UI is open - block combat actions
            if (UIInputBlocker.IsUIOpen())
            {
                // All three inputs are cleared so neither the rider nor the mount acts while a UI
                // is open.
                attack = false;
                secondaryAttack = false;
                jump = false;
            }
            else
            {
                // Handle jumping
                if (jump && saddle.m_character)
                {
                    // The jump goes to the creature. The input is cleared so the rider does not
                    // also jump.
                    saddle.m_character.Jump(false);
                    jump = false; // Consume the jump input
                }

                // Handle weapon attacks using configuration-based system
                HandleMountAttacks(saddle, ref attack, ref secondaryAttack);
            }
        }

        /// <summary>
        /// Handle attacks for the mounted creature.
        /// </summary>
        private static void HandleMountAttacks(Sadle controller, ref bool attack, ref bool secondaryAttack)
        {
            // Check what weapons the player is currently holding
            Player? player = Player.m_localPlayer;
            // Every path out of this method leaves attack and secondaryAttack false, so the
            // rider's own weapon never swings on a managed mount.
            if (player != null)
            {
                ItemDrop.ItemData? rightItem = player.GetRightItem();
                ItemDrop.ItemData? leftItem = player.GetLeftItem();

                // A building tool or tool in either hand cancels all mount attacks for this frame.
                if (rightItem?.m_shared.m_buildPieces != null || rightItem?.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Tool)
                {
                    attack = false;
                    secondaryAttack = false;
                    return;
                }

                if (leftItem?.m_shared.m_buildPieces != null || leftItem?.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Tool)
                {
                    attack = false;
                    secondaryAttack = false;
                    return;
                }
            }

            if (!controller.m_character)
            {
                attack = false;
                secondaryAttack = false;
                return;
            }

            // Get the mounted creature's prefab name
            string creatureName = controller.m_character.m_nview?.GetPrefabName() ?? "";
            
            // Get attack configuration for this creature
            CreatureAttackConfig? attackConfig = Registration.Mapping.Attack.GetAttackConfig(creatureName);
            
            if (attackConfig != null)
            {
                // Determine flying state
                bool isFlying = controller.m_character.m_flying;
                
                // Use appropriate attack mappings based on flying state
                Dictionary<KeyCode, string> attackMappings = isFlying ? attackConfig.AirAttacks : attackConfig.GroundAttacks;
                
                // Check for configured attack inputs
                foreach (KeyValuePair<KeyCode, string> mapping in attackMappings)
                {
                    // GetKeyDown fires once per press. When several mapped keys go down in the
                    // same frame, the first one in dictionary order wins.
                    if (Input.GetKeyDown(mapping.Key) && !UIInputBlocker.IsUIOpen())
                    {
                        ExecuteAttack(controller, mapping.Value);
                        break; // Only execute one attack per frame
                    }
                }
            }
            else
            {
                // Fallback: simple weapon attack system
                if (attack || secondaryAttack)
                {
                    if (controller.m_character is Humanoid humanoid)
                    {
                        List<ItemDrop.ItemData> weapons = GetCachedWeapons(humanoid);
                        // Primary attack uses the first cached weapon and secondary the second.
                        // With too few weapons, nothing happens.
                        int weaponIndex = attack ? 0 : 1;

                        if (weapons.Count > weaponIndex)
                        {
                            humanoid.EquipItem(weapons[weaponIndex]);
                            humanoid.StartAttack(null, false);
                        }
                    }
                }
            }

            // Block normal Valheim attacks
            attack = false;
            secondaryAttack = false;
        }

        /// <summary>
        /// Execute a specific attack by name using proper weapon system.
        /// </summary>
        private static void ExecuteAttack(Sadle controller, string attackName)
        {
            // Attack names are matched against each weapon's drop prefab name; with no match there
            // is no attack.
            if (controller.m_character is not Humanoid humanoid || string.IsNullOrEmpty(attackName))
                return;

            // Find weapon with matching name
            List<ItemDrop.ItemData> weapons = GetCachedWeapons(humanoid);

            ItemDrop.ItemData? weapon = weapons.FirstOrDefault(x => x.m_dropPrefab?.name == attackName);

            if (weapon != null)
            {
                humanoid.EquipItem(weapon);
                humanoid.StartAttack(null, false);
            }
        }
    }
}

/*
 * Lets the local player use transform and vanilla creature potions from the inventory by
 * right-click or hotbar key, turning each use into a Mount.UseMount call. Two static classes each
 * hold Harmony prefixes on InventoryGui.OnRightClickItem and Player.UseHotbarItem. They match
 * potions by a "potion_transform_" or "potion_vanilla_" fragment in the drop prefab name and strip
 * that fragment to get the creature name. A matched use returns false so the game's own handling
 * is skipped. Each class keeps one timestamp shared by its two prefixes, allowing at most one use
 * per second. The vanilla class also adds the creature to the collection.
 */
using System;
using BepInEx;
using HarmonyLib;
using MagicalMounts.Core.MountManager;
using UnityEngine;

namespace MagicalMounts.Patches.MountManager
{
    public static class TransformPotions
    {
        /// <summary>
        /// DateTime.MinValue lets the first use always pass the one-second check; both prefixes in
        /// this class share this timestamp.
        /// </summary>
        private static DateTime LastActivation = DateTime.MinValue;

        [HarmonyPatch(typeof(InventoryGui), "OnRightClickItem")]
        static class Player_ConsumeItem_RightClick
        {
            static bool Prefix(InventoryGrid grid, ItemDrop.ItemData item)
            {
                if (grid.m_inventory != Player.m_localPlayer.GetInventory()) return true;
                if (item == null || !Player.m_localPlayer) return true;

                // Contains matches the fragment anywhere in the drop prefab name.
                if (item.m_dropPrefab.name.Contains("potion_transform_"))
                {
                    TimeSpan activationDifference = DateTime.Now - LastActivation;
                    // Within a second of the last use the prefix returns true, so the game's own
                    // right-click handling runs instead of a second transform.
                    if (activationDifference < TimeSpan.FromSeconds(1)) return true;

                    // Example: "potion_transform_Wolf" becomes "Wolf".
                    string creatureName = item.m_dropPrefab.name.Replace("potion_transform_", "");
                    Mount.UseMount(creatureName, true);
                    LastActivation = DateTime.Now;
                    // Returning false skips the game's own right-click handling for this item.
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(Player), "UseHotbarItem")]
        static class Player_ConsumeItem_Hotbar
        {
            static bool Prefix(int index)
            {
                // Hotbar keys start at 1 while inventory columns start at 0, so key 3 reads the
                // item at column 2 of row 0.
                ItemDrop.ItemData inventoryItem = Player.m_localPlayer.GetInventory().GetItemAt(index - 1, 0);
                if (inventoryItem == null || !Player.m_localPlayer) return true;

                if (inventoryItem.m_dropPrefab.name.Contains("potion_transform_"))
                {
                    TimeSpan activationDifference = DateTime.Now - LastActivation;
                    if (activationDifference < TimeSpan.FromSeconds(1)) return true;

                    string creatureName = inventoryItem.m_dropPrefab.name.Replace("potion_transform_", "");
                    Mount.UseMount(creatureName, true);
                    LastActivation = DateTime.Now;
                    return false;
                }
                return true;
            }
        }
    }

    /// <summary>
    /// Handles right-click and hotbar use of vanilla creature potions (potion_vanilla_* items).
    /// Uses the same inventory hooks as TransformPotions and routes through Mount.UseMount.
    /// </summary>
    public static class TransformPotionsVanilla
    {
        /// <summary>
        /// This timestamp is separate from TransformPotions', so a transform potion and a vanilla
        /// potion used together are limited independently.
        /// </summary>
        private static DateTime LastActivation = DateTime.MinValue;

        [HarmonyPatch(typeof(InventoryGui), "OnRightClickItem")]
        static class Player_ConsumeItem_RightClick
        {
            static bool Prefix(InventoryGrid grid, ItemDrop.ItemData item)
            {
                if (grid.m_inventory != Player.m_localPlayer.GetInventory()) return true;
                if (item == null || !Player.m_localPlayer) return true;

                if (item.m_dropPrefab.name.Contains("potion_vanilla_"))
                {
                    TimeSpan activationDifference = DateTime.Now - LastActivation;
                    if (activationDifference < TimeSpan.FromSeconds(1)) return true;

                    // Example: "potion_vanilla_Lox" becomes "Lox", the creature prefab name.
                    string creatureName = item.m_dropPrefab.name.Replace("potion_vanilla_", "");
                    // The potion is also the creature's book: it joins the collection, quietly once there.
                    if (!MountsUI.GetMounts().Contains(creatureName)) MountsUI.Player_AddCollection(creatureName);
                    // The collection check runs first, so the creature is already listed when
                    // UseMount runs.
                    Mount.UseMount(creatureName, true);
                    LastActivation = DateTime.Now;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(Player), "UseHotbarItem")]
        static class Player_ConsumeItem_Hotbar
        {
            static bool Prefix(int index)
            {
                // Same mapping as the transform hotbar prefix: key n reads column n minus 1 of row
                // 0.
                ItemDrop.ItemData inventoryItem = Player.m_localPlayer.GetInventory().GetItemAt(index - 1, 0);
                if (inventoryItem == null || !Player.m_localPlayer) return true;

                if (inventoryItem.m_dropPrefab.name.Contains("potion_vanilla_"))
                {
                    TimeSpan activationDifference = DateTime.Now - LastActivation;
                    if (activationDifference < TimeSpan.FromSeconds(1)) return true;

                    string creatureName = inventoryItem.m_dropPrefab.name.Replace("potion_vanilla_", "");
                    // Hotbar use also adds the creature to the collection if it is not listed yet,
                    // the same as right-click.
                    if (!MountsUI.GetMounts().Contains(creatureName)) MountsUI.Player_AddCollection(creatureName);
                    Mount.UseMount(creatureName, true);
                    LastActivation = DateTime.Now;
                    return false;
                }
                return true;
            }
        }
    }
}

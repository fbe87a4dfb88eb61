/*
 * Lets tamed creatures eat food to regain health in two ways. On the owning client, a creature
 * below 80% health feeds itself from its own container. A local player can also press the feed key
 * while hovering over a tamed creature to feed it from the first eight hotbar slots. Both paths
 * choose food with the same blacklist, whitelist and flat-heal rules from the creature's YAML
 * config, and both read and write LastHealTime, so a heal from either path starts the cooldown for
 * both. A hover-text postfix shows the feed key, and a Character.OnDestroy postfix removes each
 * creature's stored timestamps.
 */
using HarmonyLib;
using System.Collections.Generic;
using UnityEngine;
using MagicalMounts.YAML;
using System.Linq;

namespace MagicalMounts.Patches.Creature.Systems {
    [HarmonyPatch]
    public static class Feed {
        /// <summary>
        /// Time.time of each creature's last heal, keyed by the instance ID of its Humanoid
        /// component. The Humanoid, Tameable-derived and Character lookups below all reach that
        /// same component, so their keys match.
        /// </summary>
        private static readonly Dictionary<int, float> LastHealTime = new();
        /// <summary>
        /// Time.time of each creature's last auto-feed check, read and written only by the throttle
        /// in HumanoidCustomFixedUpdate.
        /// </summary>
        private static readonly Dictionary<int, float> LastAutoConsumeCheck = new();
        
        // Automatic food consumption - runs every Unity physics tick (50Hz)
        // But actual checks only happen every 5 seconds to avoid spam
        [HarmonyPatch(typeof(Humanoid), "CustomFixedUpdate")]
        [HarmonyPostfix]
        private static void HumanoidCustomFixedUpdate(Humanoid __instance) {
            if (!__instance || __instance.IsPlayer())
                return;

            // Check if tamed
            var tameable = __instance.GetComponent<Tameable>();
            if (!tameable || !tameable.IsTamed())
                return;

            // Check ownership - only owner processes auto-consume
            var znetView = __instance.GetComponent<ZNetView>();
            // Only the owner of the network object runs the check, so one client heals the
            // creature and removes the item, not every client nearby.
            if (!znetView || !znetView.IsValid() || !znetView.IsOwner())
                return;

            int instanceId = __instance.GetInstanceID();

            // Throttle auto-consume checks to every 5 seconds (not every physics tick!)
            // Without this, auto-consume would run 50 times per second
            if (LastAutoConsumeCheck.TryGetValue(instanceId, out float lastCheck)) {
                if (Time.time - lastCheck < 5.0f)
                    return;
            }
            // The timestamp is stored before any of the checks below, so a pass that stops on
            // missing config, high health or no food still waits the full 5 seconds. Example:
            // checked at t=100, a tick at t=103.2 returns early, and the next check runs on the
            // first tick from t=105.
            LastAutoConsumeCheck[instanceId] = Time.time;

            // Get creature config
            CreatureConfig config = YAML.Creature.GetConfig(__instance.gameObject.name.Replace("(Clone)", ""));
            if (config == null)
                return;

            // Check if health is below 80%
            float healthPercent = __instance.GetHealth() / __instance.GetMaxHealth();
            // Example: 70 of 100 health gives 0.7 and continues; 85 of 100 gives 0.85 and stops.
            if (healthPercent >= 0.8f)
                return;

            // Check heal cooldown
            if (LastHealTime.TryGetValue(instanceId, out float lastHealTime)) {
                // The cooldown counts from the last heal by either path. With FoodHealCooldown 30
                // and a heal at t=100, nothing is eaten before t=130.
                if (Time.time - lastHealTime < config.FoodHealCooldown.Value)
                    return; // Still on cooldown
            }

            // Find container and consume food
            var container = __instance.GetComponentInChildren<Container>();
            if (container == null)
                return;

            var inventory = container.GetInventory();
            if (inventory == null)
                return;

            ItemDrop.ItemData foodItem = null;
            // itemName is overwritten on every slot visited. Because the loop breaks on a match,
            // after the loop it holds the chosen item's name, and the heal lookup below depends on
            // that.
            string itemName = "";

            // Find food item
            foreach (ItemDrop.ItemData item in inventory.GetAllItems()) {
                if (item == null || item.m_dropPrefab == null)
                    continue;

                itemName = item.m_dropPrefab.name;
                if (string.IsNullOrEmpty(itemName))
                    continue;

                // Check blacklist
                if (config.FoodBlacklist != null && config.FoodBlacklist.Contains(itemName))
                    continue;

                // Check if this is edible
                bool hasWhitelist = config.FoodWhitelist != null && config.FoodWhitelist.Count > 0;
                bool inWhitelist = hasWhitelist && config.FoodWhitelist.Contains(itemName);
                bool inFlatHeal = config.FlatHealItems != null && config.FlatHealItems.ContainsKey(itemName);
                bool hasFoodValue = item.m_shared.m_food > 0;

                // A non-empty whitelist limits the choice to whitelisted or flat-heal items.
                // Without one, any flat-heal item or any item with a positive food value
                // qualifies. Blacklisted names were skipped first, so the blacklist overrides both
                // lists, and the first qualifying item in inventory order is used.
                if (hasWhitelist) {
                    if (inWhitelist || inFlatHeal) {
                        foodItem = item;
                        break;
                    }
                } else {
                    if (inFlatHeal || hasFoodValue) {
                        foodItem = item;
                        break;
                    }
                }
            }

            if (foodItem == null)
                return; // No food found, stay hungry

            // Calculate heal amount
            float healAmount = 0f;

            // A flat-heal entry takes precedence over the food value. Otherwise the heal is food
            // times FoodHealMultiplier; for example, food 30 with multiplier 0.5 heals 15.
            if (config.FlatHealItems != null && config.FlatHealItems.ContainsKey(itemName)) {
                healAmount = config.FlatHealItems[itemName];
            } else if (foodItem.m_shared.m_food > 0) {
                healAmount = foodItem.m_shared.m_food * config.FoodHealMultiplier.Value;
            }

            // A whitelisted item with no food value and no flat-heal entry ends here with a zero
            // heal, so nothing is eaten and no cooldown starts.
            if (healAmount <= 0)
                return;

            // Apply healing
            __instance.Heal(healAmount, true);
            LastHealTime[instanceId] = Time.time;

            // Remove food
            inventory.RemoveItem(foodItem, 1);

            // Play effects
            if (__instance.m_animator != null) {
                __instance.m_animator.SetTrigger("consume");
            }

            if (__instance.m_consumeItemEffects != null && 
                __instance.m_consumeItemEffects.m_effectPrefabs != null &&
                __instance.m_consumeItemEffects.m_effectPrefabs.Length > 0) {
                var hasValidPrefab = __instance.m_consumeItemEffects.m_effectPrefabs.Any(e => e.m_prefab != null);
                if (hasValidPrefab) {
                    __instance.m_consumeItemEffects.Create(__instance.transform.position, Quaternion.identity);
                }
            }

            // Silent - no message for auto-feed
        }

        // Manual food consumption - triggered by F key when looking at tamed creature
        // Uses Player.Update postfix to have proper hover object context
        [HarmonyPatch(typeof(Player), "Update")]
        [HarmonyPostfix]
        private static void PlayerUpdate(Player __instance) {
            // Runs every frame for each Player but does nothing unless the configured feed key is
            // down.
            if (!__instance || !Registration.Config.FeedKey.Value.IsDown())
                return;

            Player player = __instance;

            // Get hover object
            GameObject hoverObject = player.GetHoverObject();
            if (hoverObject == null)
                return;

            // Find tameable
            var tameable = hoverObject.GetComponentInParent<Tameable>();
            if (!tameable || !tameable.IsTamed())
                return;

            var creature = tameable.GetComponent<Humanoid>();
            if (creature == null)
                return;

            // Check ownership
            var znetView = tameable.GetComponent<ZNetView>();
            // The player must own the creature's network object. If another client owns it, the
            // key press is ignored and no message appears.
            if (!znetView || !znetView.IsValid() || !znetView.IsOwner())
                return;

            // Get creature config
            CreatureConfig config = YAML.Creature.GetConfig(creature.gameObject.name.Replace("(Clone)", ""));
            if (config == null)
                return;

            var inventory = player.GetInventory();
            if (inventory == null)
                return;

            // Find food in hotbar
            ItemDrop.ItemData foodItem = null;
            string itemName = "";

            // Scans row 0, slots 0 to 7, with the same selection rules as auto-feeding. The first
            // match wins, and itemName keeps that item's name.
            for (int i = 0; i < 8; i++) {
                var item = inventory.GetItemAt(i, 0);
                if (item == null || item.m_dropPrefab == null)
                    continue;

                itemName = item.m_dropPrefab.name;
                if (string.IsNullOrEmpty(itemName))
                    continue;

                if (config.FoodBlacklist != null && config.FoodBlacklist.Contains(itemName))
                    continue;

                bool hasWhitelist = config.FoodWhitelist != null && config.FoodWhitelist.Count > 0;
                bool inWhitelist = hasWhitelist && config.FoodWhitelist.Contains(itemName);
                bool inFlatHeal = config.FlatHealItems != null && config.FlatHealItems.ContainsKey(itemName);
                bool hasFoodValue = item.m_shared.m_food > 0;

                if (hasWhitelist) {
                    if (inWhitelist || inFlatHeal) {
                        foodItem = item;
                        break;
                    }
                } else {
                    if (inFlatHeal || hasFoodValue) {
                        foodItem = item;
                        break;
                    }
                }
            }

            // Missing food is reported before the cooldown check, so a player without food never
            // sees the cooldown message.
            if (foodItem == null) {
                player.Message(MessageHud.MessageType.Center, "No food in hotbar");
                return;
            }

            // Check cooldown
            int instanceId = creature.GetInstanceID();
            if (LastHealTime.TryGetValue(instanceId, out float lastHealTime)) {
                if (Time.time - lastHealTime < config.FoodHealCooldown.Value) {
                    // Rounded up so the message never shows 0 while the cooldown is still running.
                    // A cooldown of 30 with 12.4s elapsed leaves 17.6, shown as 18s.
                    int remainingCooldown = Mathf.CeilToInt(config.FoodHealCooldown.Value - (Time.time - lastHealTime));
                    player.Message(MessageHud.MessageType.Center, $"Healing cooldown: {remainingCooldown}s");
                    return;
                }
            }

            // Calculate heal amount
            float healAmount = 0f;

            if (config.FlatHealItems != null && config.FlatHealItems.ContainsKey(itemName)) {
                healAmount = config.FlatHealItems[itemName];
            } else if (foodItem.m_shared.m_food > 0) {
                healAmount = foodItem.m_shared.m_food * config.FoodHealMultiplier.Value;
            }

            // A zero heal, and after it a creature already at full health, both end silently, so
            // food is never spent without effect. Unlike auto-feeding, any health below the
            // maximum is enough.
            if (healAmount <= 0)
                return;

            // Only consume if creature needs healing
            if (creature.GetHealth() >= creature.GetMaxHealth())
                return;

            // Apply healing
            creature.Heal(healAmount, true);
            // Writing the shared timestamp here also delays the next auto-feed of this creature.
            LastHealTime[instanceId] = Time.time;

            // Remove food
            inventory.RemoveItem(foodItem, 1);

            // Play effects
            if (creature.m_animator != null) {
                creature.m_animator.SetTrigger("consume");
            }

            if (creature.m_consumeItemEffects != null && 
                creature.m_consumeItemEffects.m_effectPrefabs != null &&
                creature.m_consumeItemEffects.m_effectPrefabs.Length > 0) {
                var hasValidPrefab = creature.m_consumeItemEffects.m_effectPrefabs.Any(e => e.m_prefab != null);
                if (hasValidPrefab) {
                    creature.m_consumeItemEffects.Create(creature.transform.position, Quaternion.identity);
                }
            }

            // The heal is shown rounded up, so 15.2 appears as +16 HP.
            player.Message(MessageHud.MessageType.Center, $"Fed {creature.GetHoverName()} (+{Mathf.CeilToInt(healAmount)} HP)");
        }

        // Show feed key hint in hover text
        [HarmonyPatch(typeof(Tameable), "GetHoverText")]
        [HarmonyPostfix]
        private static void GetHoverText(Tameable __instance, ref string __result) {
            if (__instance == null || !__instance.IsTamed())
                return;

            var humanoid = __instance.GetComponent<Humanoid>();
            if (humanoid == null)
                return;

            string prefabName = humanoid.gameObject.name.Replace("(Clone)", "");
            // Only prefabs whose name starts with "mm_" and that have a creature config get the
            // hint.
            if (!prefabName.StartsWith("mm_"))
                return;

            CreatureConfig config = YAML.Creature.GetConfig(prefabName);
            if (config == null)
                return;

            // Falls back to "F" when the FeedKey entry is null. The hint is appended to whatever
            // text Tameable already produced.
            string feedKeyText = Registration.Config.FeedKey?.Value.MainKey.ToString() ?? "F";
            __result += Localization.instance.Localize("\n[<color=yellow><b>" + feedKeyText + "</b></color>] Feed");
        }

        // Cleanup dictionaries when creature is destroyed
        [HarmonyPatch(typeof(Character), "OnDestroy")]
        [HarmonyPostfix]
        private static void OnDestroy(Character __instance) {
            if (__instance == null)
                return;

            int instanceId = __instance.GetInstanceID();
            // Removing both entries stops the dictionaries from keeping timestamps for creatures
            // that no longer exist. Remove on a missing key does nothing.
            LastHealTime.Remove(instanceId);
            LastAutoConsumeCheck.Remove(instanceId);
        }
    }
}

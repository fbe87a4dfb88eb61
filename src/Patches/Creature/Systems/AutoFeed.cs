/*
 * Heals a hurt, tamed creature that can carry items by having it eat one item from its own
 * inventory right after it takes damage. The heal is limited by a per-creature cooldown.
 * `LastAutoFeedTime` is keyed by Unity instance ID: the damage postfix reads it for the cooldown
 * and writes it after each feed, and the destroy postfix clears it.
 */
using System.Collections.Generic;
using HarmonyLib;
using MagicalMounts.YAML;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.Systems;

[HarmonyPatch]
public static class AutoFeed
{
    private static readonly Dictionary<int, float> LastAutoFeedTime = new();

    [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
    [HarmonyPostfix]
    private static void OnDamage(Character __instance, HitData hit)
    {
        // A creature already at full health is skipped, so food is only used when there is damage
        // to heal.
        if (!__instance || hit == null || __instance.GetHealth() >= __instance.GetMaxHealth())
            return;

        var tameable = __instance.GetComponent<Tameable>();
        if (tameable == null || !tameable.IsTamed())
            return;

        var nview = __instance.GetComponent<ZNetView>();
        // Only the network owner continues, so the heal and the item removal happen on one machine
        // rather than on every client.
        if (!nview || !nview.IsValid() || !nview.IsOwner())
            return;

        var humanoid = __instance as Humanoid;
        if (humanoid == null)
            return;

        var inventory = humanoid.GetInventory();
        if (inventory == null)
            return;

        // Config is looked up by the prefab name with "(Clone)" removed, so spawned copies share
        // their prefab's settings.
        var config = YAML.Creature.GetConfig(__instance.gameObject.name.Replace("(Clone)", ""));
        if (config == null)
            return;

        int instanceId = __instance.GetInstanceID();
        float cooldown = config.FoodHealCooldown.Value;

        if (LastAutoFeedTime.TryGetValue(instanceId, out float lastTime))
        {
            // For example, with a cooldown of 10, a last feed at 100 and a current time of 105,
            // the creature does not eat.
            if (Time.time - lastTime < cooldown)
                return;
        }

        // Find food
        ItemDrop.ItemData foodItem = null;
        foreach (ItemDrop.ItemData item in inventory.GetAllItems())
        {
            string prefabName = item.m_dropPrefab?.name ?? "";
            if (string.IsNullOrEmpty(prefabName))
                continue;

            // Check blacklist
            if (config.FoodBlacklist != null && config.FoodBlacklist.Contains(prefabName))
                continue;

            // If whitelist exists, must be in it or flat heal items; without one, any food counts.
            // Either way the item needs a food value, as its heal comes from it.
            bool hasWhitelist = config.FoodWhitelist != null && config.FoodWhitelist.Count > 0;
            bool inWhitelist = item.m_shared.m_food > 0 && (!hasWhitelist || config.FoodWhitelist.Contains(prefabName));
            bool isFlatHeal = config.FlatHealItems != null && config.FlatHealItems.ContainsKey(prefabName);

            // The loop picks the first matching item in inventory order.
            if (inWhitelist || isFlatHeal)
            {
                foodItem = item;
                break;
            }
        }

        if (foodItem == null)
            return;

        string itemPrefabName = foodItem.m_dropPrefab?.name ?? "";
        // A flat heal entry takes precedence over food value. Otherwise the heal is the food value
        // times the multiplier, so food 20 × 1.5 gives 30.
        float healAmount = 0f;

        // Check flat heal first
        if (config.FlatHealItems != null && config.FlatHealItems.ContainsKey(itemPrefabName))
            healAmount = config.FlatHealItems[itemPrefabName];
        else if (foodItem.m_shared.m_food > 0)
            healAmount = foodItem.m_shared.m_food * config.FoodHealMultiplier.Value;

        // If the heal is zero, for example a flat heal entry of 0, no item is eaten and the
        // cooldown does not restart.
        if (healAmount > 0)
        {
            __instance.Heal(healAmount, true);
            LastAutoFeedTime[instanceId] = Time.time;
            inventory.RemoveItem(foodItem, 1);

            // Show consume effect
            humanoid.m_consumeItemEffects.Create(__instance.transform.position, Quaternion.identity, null, 1f);
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.OnDestroy))]
    [HarmonyPostfix]
    private static void OnDestroy(Character __instance)
    {
        if (__instance != null && LastAutoFeedTime.ContainsKey(__instance.GetInstanceID()))
            LastAutoFeedTime.Remove(__instance.GetInstanceID());
    }
}

/*
 * When a tameable creature wakes with a valid network view, adds or reuses a Rest component and
 * configures it from the creature's YAML entry. This happens only if rest is enabled and a rest
 * piece prefab is set.
 */
#nullable enable
using BepInEx;
using HarmonyLib;
using MagicalMounts.Patches.Creature.AI;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.Systems;

[HarmonyPatch]
public static class ComponentInit
{
    [HarmonyPatch(typeof(Tameable), "Awake"), HarmonyPostfix]
    private static void Tameable_Awake(Tameable __instance)
    {
        if (!__instance || !__instance.m_nview || !__instance.m_nview.IsValid())
            return;
        // Instances carry a "(Clone)" suffix, such as "Wolf(Clone)", which is stripped so the name
        // matches the config key.
        string prefabName = __instance.gameObject.name.Replace("(Clone)", "");
        var config = YAML.Creature.GetConfig(prefabName)!;
        
        // Only add Rest component if the creature has rest configuration
        if (config?.RestEnabled != true || string.IsNullOrEmpty(config.RestPiecePrefab))
            return;
            
        // An existing Rest component is reused so a second one is not added.
        var rest = __instance.GetComponent<Rest>();
        if (rest == null)
            rest = __instance.gameObject.AddComponent<Rest>();
            
        // Start and end times are parsed from config strings. The radius defaults to 50 when it is
        // unset.
        rest.Initialize(
            YAML.Utils.Time.ParseTimeString(config.RestStartTime),
            YAML.Utils.Time.ParseTimeString(config.RestEndTime),
            config.RestPiecePrefab ?? "",
            config.RestHealthRegen!.Value,
            config.RestStaminaRegen!.Value,
            config.RestArmorRegen!.Value,
            config.RestRadius ?? 50f
        );
    }
}

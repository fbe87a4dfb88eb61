#nullable enable
using BepInEx;
using HarmonyLib;
using MagicalMounts.Patches.Creature.AI;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.Systems;

[HarmonyPatch]
public static class Damage
{
    /// <summary>
    /// Runs first, so later prefixes and the original see the reduced damage.
    /// </summary>
    [HarmonyPatch(typeof(Character), nameof(Character.RPC_Damage)), HarmonyPrefix, HarmonyPriority(Priority.First)]
    private static bool RPC_DamagePrefix(Character __instance, ref HitData hit)
    {
        // Basic null checks
        if (!__instance || hit == null) return true;
        
        // Only apply armor absorption to MagicalMounts creatures
        string prefabName = __instance.gameObject.name.Replace("(Clone)", "").Trim();
        // Only prefabs whose names start with "mm_" get armour absorption.
        if (!prefabName.StartsWith("mm_")) return true;
        
        // Check if creature has Armor component
        var armor = __instance.GetComponent<Armor>();
        if (armor == null) return true;
        
        // Get total damage
        float totalDamage = hit.GetTotalDamage();
        // Zero or negative hits pass through unchanged and do not trigger the armour combat state.
        if (totalDamage <= 0) return true;
        
        // Let Armor component handle the absorption calculation
        float finalDamage = armor.AbsorbDamage(totalDamage);
        
        // On full absorption the original method is skipped, so no damage is applied at all.
        if (finalDamage == 0)
        {
            // All damage absorbed - zero out all damage types
            hit.m_damage.m_blunt = 0f;
            hit.m_damage.m_slash = 0f;
            hit.m_damage.m_pierce = 0f;
            hit.m_damage.m_chop = 0f;
            hit.m_damage.m_pickaxe = 0f;
            hit.m_damage.m_fire = 0f;
            hit.m_damage.m_frost = 0f;
            hit.m_damage.m_lightning = 0f;
            hit.m_damage.m_poison = 0f;
            hit.m_damage.m_spirit = 0f;
            
            // Trigger armor combat state even when damage is fully absorbed
            armor.OnEnteredCombat();
            
            return false; // Block original method
        }
        
        // Partial absorption - scale all damage proportionally
        if (finalDamage < totalDamage)
        {
            // Example: total 40, final 30, scale 0.75, so 20 slash and 20 fire become 15 and 15.
            // If final exceeds total, the hit is left unchanged.
            float scale = finalDamage / totalDamage;
            
            hit.m_damage.m_blunt *= scale;
            hit.m_damage.m_slash *= scale;
            hit.m_damage.m_pierce *= scale;
            hit.m_damage.m_chop *= scale;
            hit.m_damage.m_pickaxe *= scale;
            hit.m_damage.m_fire *= scale;
            hit.m_damage.m_frost *= scale;
            hit.m_damage.m_lightning *= scale;
            hit.m_damage.m_poison *= scale;
            hit.m_damage.m_spirit *= scale;
        }
        
        // Trigger armor combat state
        armor.OnEnteredCombat();
        
        return true; // Continue with modified damage
    }
}

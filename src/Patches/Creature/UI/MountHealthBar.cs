using System;
using HarmonyLib;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.UI;

/// <summary>
/// Mirrors the nameplate behaviour on the rider's own mount display: an armor bar replaces the two
/// health bars while armor is above zero.
/// </summary>
[HarmonyPatch(typeof(Hud), nameof(Hud.UpdateMount))]
public static class MountHealthBar
{
    /// <summary>
    /// This cache is separate from the nameplate cache because these bars are cloned from the
    /// player HUD, not the enemy HUD.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<Character, GuiBar> MountArmorBars = new();
    private static void Postfix(Hud __instance, Player player, float dt)
    {
        if (player == null || !player.IsRiding())
        {
            // Off the mount, the shared panel goes back to the game's own: no armor bar of the
            // last mount stays up over the next one, and both health bars show again.
            foreach (var bar in MountArmorBars.Values)
                if (bar != null) bar.gameObject.SetActive(false);
            (AccessTools.Field(typeof(Hud), "m_mountHealthBarFast")?.GetValue(__instance) as GuiBar)?.gameObject.SetActive(true);
            (AccessTools.Field(typeof(Hud), "m_mountHealthBarSlow")?.GetValue(__instance) as GuiBar)?.gameObject.SetActive(true);
            return;
        }

        // The mount is found through the saddle the player is using. Riding anything that is not a
        // Sadle leaves the display untouched.
        var saddle = player.GetDoodadController() as Sadle;
        if (saddle == null)
            return;

        var character = saddle.m_character;
        if (character == null)
            return;

        // Only apply to Magical Mounts
        var creatureName = character.name.Replace("(Clone)", "").Trim();
        if (!creatureName.StartsWith("mm_"))
            return;

        // Get both health bar components
        var fastBar = AccessTools.Field(typeof(Hud), "m_mountHealthBarFast")?.GetValue(__instance) as GuiBar;
        var slowBar = AccessTools.Field(typeof(Hud), "m_mountHealthBarSlow")?.GetValue(__instance) as GuiBar;

        // Both private fields are read by reflection on every call. If either is missing, nothing
        // is changed.
        if (fastBar == null || slowBar == null)
            return;

        // Check for armor
        var armorComp = character.GetComponent<Systems.Armor>();
        if (armorComp != null)
        {
            float maxArmor = armorComp.GetMaxArmor();
            float currentArmor = armorComp.GetCurrentArmor();
            
            // Only show armor display if mount has armor
            if (maxArmor > 0 && currentArmor > 0)
            {
                // Get or create armor bar
                if (!MountArmorBars.TryGetValue(character, out var armorBar) || armorBar == null)
                {
                    // The fast bar is the template, so the armor bar shares its parent and
                    // position.
                    armorBar = CreateMountArmorBar(fastBar);
                    if (armorBar != null)
                        MountArmorBars[character] = armorBar;
                }
                
                // Update armor bar
                if (armorBar != null)
                {
                    armorBar.gameObject.SetActive(true);
                    armorBar.SetValue(currentArmor / maxArmor);
                }
                
                // Hide health bars when showing armor
                fastBar.gameObject.SetActive(false);
                slowBar.gameObject.SetActive(false);
                return;
            }
        }
        
        // If no armor, hide armor bar if it exists
        if (MountArmorBars.TryGetValue(character, out var existingArmorBar) && existingArmorBar != null)
        {
            existingArmorBar.gameObject.SetActive(false);
        }

        // Update both health bars
        float healthPercent = character.GetHealthPercentage();
        
        // Ensure both bars are visible and updated
        fastBar.gameObject.SetActive(true);
        // Both bars are re-shown here because the armor branch hid them in earlier frames.
        slowBar.gameObject.SetActive(true);
        
        fastBar.SetValue(healthPercent);
        // Both bars get the same percentage each update.
        slowBar.SetValue(healthPercent);
    }
    
    private static GuiBar CreateMountArmorBar(GuiBar sourceBar)
    {
        if (sourceBar == null) return null;
        
        // Clone the bar
        GameObject newBarObj = UnityEngine.Object.Instantiate(sourceBar.gameObject, sourceBar.transform.parent);
        newBarObj.name = "MountArmorBar";
        
        // Place it at the same position as the health bar
        RectTransform rectTransform = newBarObj.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            RectTransform sourceTransform = sourceBar.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = sourceTransform.anchoredPosition;
        }
        
        // Get GuiBar component and set to a distinct color (blue)
        GuiBar armorBar = newBarObj.GetComponent<GuiBar>();
        if (armorBar != null)
        {
            // Set to blue color for armor
            armorBar.SetColor(new Color(0.3f, 0.6f, 1f));
        }
        
        return armorBar;
    }
    
    // Cleanup method to remove dictionary entries when characters are destroyed
    [HarmonyPatch(typeof(Character), nameof(Character.OnDestroy))]
    [HarmonyPostfix]
    private static void OnMountCharacterDestroy(Character __instance)
    {
        // Removes the cloned bar when the mount is destroyed so no entry outlives its character.
        if (MountArmorBars.TryGetValue(__instance, out var armorBar))
        {
            if (armorBar != null)
                UnityEngine.Object.Destroy(armorBar.gameObject);
            MountArmorBars.Remove(__instance);
        }
    }
}

using System;
using System.Collections.Generic;
using HarmonyLib;
using MagicalMounts.Patches.Creature.Systems;
using MagicalMounts.YAML;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.UI;

/// <summary>
/// Lowest patch priority makes this postfix run after other postfixes on UpdateHuds, so its colors,
/// bar visibility and position are the ones that stay.
/// </summary>
[HarmonyPatch(typeof(EnemyHud), nameof(EnemyHud.UpdateHuds))]
[HarmonyPriority(Priority.Last)]
public static class Nameplate
{
    // Store armor bars per character
    private static readonly Dictionary<Character, GuiBar> ArmorBars = new();
    
    /// <summary>
    /// Runs after every UpdateHuds call. It only touches huds whose GUI is active and whose
    /// character name starts with "mm_".
    /// </summary>
    private static void Postfix(EnemyHud __instance, Player player)
    {
        // Access the private dictionary using reflection
        // Use AccessTools.Field to properly access the private field
        var hudsField = AccessTools.Field(typeof(EnemyHud), "m_huds");
        var hudsObj = hudsField?.GetValue(__instance);
        // If the field is missing or has another type, this is null and the method changes
        // nothing.
        var huds = hudsObj as Dictionary<Character, EnemyHud.HudData>;
        if (huds == null) return;

        var mainCamera = global::Utils.GetMainCamera();
        if (mainCamera == null) return;

        foreach (var kvp in huds)
        {
            var character = kvp.Key;
            var hudData = kvp.Value;
            
            if (character == null || hudData == null || hudData.m_gui == null)
                continue;

            // Skip hidden huds
            if (!hudData.m_gui.activeSelf)
                continue;
                
            // Only show our mounts
            var creatureName = character.name.Replace("(Clone)", "").Trim();
            // The "(Clone)" suffix is stripped first, so an instance named "mm_x(Clone)" is
            // checked as "mm_x".
            if (!creatureName.StartsWith("mm_"))
                continue;

            // Update health bar color and value
            UpdateHealthBar(character, hudData);
            // Update position based on head height
            UpdatePosition(character, hudData, mainCamera);
        }
    }

    /// <summary>
    /// Tamed takes precedence: aggravation is checked only for untamed creatures. Unless armor is
    /// shown, exactly one of the three health bars is left active.
    /// </summary>
    private static void UpdateHealthBar(Character character, EnemyHud.HudData hudData)
    {
        // Set color based on taming state
        Color barColor;
        // The name color is set before the armor check, so the name is tinted in both armor and
        // health mode.
        bool isTamed = character.IsTamed();
        bool isAggressive = false; // Default to false, we'll check this next
            
        if (isTamed)
        {
            // Green for tamed mounts
            barColor = new Color(0.2f, 1f, 0.2f); // Brighter green
        }
        else 
        {
            // Check if aggressive (aggravated)
            var ai = character.GetBaseAI();
            if (ai != null && ai.IsAggravated())
            {
                // Red for aggressive mounts
                barColor = new Color(1f, 0.2f, 0.2f);
                isAggressive = true;
            }
            else
            {
                // Yellow for regular untamed mounts
                barColor = new Color(1f, 1f, 0.2f);
            }
        }
            
        // Update the name text color
        if (hudData.m_name != null)
            hudData.m_name.color = barColor;
            
        // Handle armor bar display
        var armorComp = character.GetComponent<Armor>();
        // Armor replaces health only while both maximum and current armor are above zero. At zero
        // current armor this falls through to the health bars.
        if (armorComp != null)
        {
            float maxArmor = armorComp.GetMaxArmor();
            float currentArmor = armorComp.GetCurrentArmor();
            
            // Only show armor bars if mount has armor
            if (maxArmor > 0 && currentArmor > 0)
            {
                // Get or create the armor bar
                if (!ArmorBars.TryGetValue(character, out var armorBar) || armorBar == null)
                {
                    // Create new armor bar
                    armorBar = CreateArmorBar(hudData, isTamed, isAggressive);
                    // With no template bar, nothing is cached and creation is retried on the next
                    // update, but the health bars are still hidden below.
                    if (armorBar != null)
                        ArmorBars[character] = armorBar;
                }
                
                // Update and show armor bar
                if (armorBar != null)
                {
                    armorBar.gameObject.SetActive(true);
                    // Shows the fraction of armor left, e.g. 30 of 120 gives 0.25.
                    armorBar.SetValue(currentArmor / maxArmor);
                }
                
                // Hide health bars
                hudData.m_healthFast?.gameObject.SetActive(false);
                hudData.m_healthSlow?.gameObject.SetActive(false);
                if (hudData.m_healthFastFriendly != null)
                    hudData.m_healthFastFriendly.gameObject.SetActive(false);
                    
                // The early return skips the health-bar logic entirely, so no health bar is
                // re-shown while armor is up.
                return; // Exit early since we're showing armor instead
            }
        }
        
        // If no armor, hide armor bar if it exists
        if (ArmorBars.TryGetValue(character, out var existingArmorBar) && existingArmorBar != null)
        {
            // Hiding rather than destroying lets the same bar be reused when armor returns.
            existingArmorBar.gameObject.SetActive(false);
        }
            
        // Only show the appropriate health bars - be explicit about which ones to show/hide
        float healthPercent = character.GetHealthPercentage();
        
        // Handle each case separately for clarity
        if (isTamed)
        {
            // TAMED MOUNT: ONLY show friendly health bar
            if (hudData.m_healthFastFriendly != null)
            {
                hudData.m_healthFastFriendly.gameObject.SetActive(true);
                hudData.m_healthFastFriendly.SetValue(healthPercent);
            }
            
            // Explicitly hide other health bars
            hudData.m_healthFast?.gameObject.SetActive(false);
            hudData.m_healthSlow?.gameObject.SetActive(false);
        }
        else if (isAggressive)
        {
            // AGGRESSIVE WILD MOUNT: ONLY show fast health bar
            hudData.m_healthFast?.gameObject.SetActive(true);
            hudData.m_healthFast?.SetValue(healthPercent);
            
            // Explicitly hide other health bars
            if (hudData.m_healthFastFriendly != null)
                hudData.m_healthFastFriendly.gameObject.SetActive(false);
                
            hudData.m_healthSlow?.gameObject.SetActive(false);
        }
        else
        {
            // NON-AGGRESSIVE WILD MOUNT: ONLY show slow health bar
            hudData.m_healthSlow?.gameObject.SetActive(true);
            hudData.m_healthSlow?.SetValue(healthPercent);
            
            // Explicitly hide other health bars
            hudData.m_healthFast?.gameObject.SetActive(false);
            if (hudData.m_healthFastFriendly != null)
                hudData.m_healthFastFriendly.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Clones an existing health bar under the same parent so the armor bar inherits its layout.
    /// Returns null when none of the three bars exist.
    /// </summary>
    private static GuiBar CreateArmorBar(EnemyHud.HudData hudData, bool isTamed, bool isAggressive)
    {
        // Use an existing bar as a template
        GuiBar sourceBar = null;
        
        if (isTamed && hudData.m_healthFastFriendly != null)
            sourceBar = hudData.m_healthFastFriendly;
        else if (isAggressive && hudData.m_healthFast != null)
            sourceBar = hudData.m_healthFast;
        else if (hudData.m_healthSlow != null)
            sourceBar = hudData.m_healthSlow;
            
        if (sourceBar == null) return null;
        
        // Clone the bar
        GameObject newBarObj = UnityEngine.Object.Instantiate(sourceBar.gameObject, sourceBar.transform.parent);
        newBarObj.name = "ArmorBar";
        
        // Place it at the same position as the health bar
        RectTransform rectTransform = newBarObj.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            RectTransform sourceTransform = sourceBar.GetComponent<RectTransform>();
            // Copying the anchored position lays the armor bar exactly over the health bar it
            // replaces.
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

    /// <summary>
    /// The head point is a fixed 1.5 units above the center point for every creature, not a
    /// per-creature height.
    /// </summary>
    private static void UpdatePosition(Character character, EnemyHud.HudData hudData, UnityEngine.Camera mainCamera)
    {
        // Calculate position above character's head
        var characterHeight = 1.5f;
        var targetPos = character.GetCenterPoint() + Vector3.up * characterHeight;
        var screenPos = mainCamera.WorldToScreenPointScaled(targetPos);

        // The plate moves only when the point is in front of the camera (z > 0) and inside the
        // screen. Otherwise it keeps its last position.
        if (screenPos.z > 0 && screenPos.x >= 0 && screenPos.x <= Screen.width && screenPos.y >= 0 && screenPos.y <= Screen.height)
        {
            hudData.m_gui.transform.position = screenPos;
        }
    }
    
    // Cleanup method to remove dictionary entries when characters are destroyed
    [HarmonyPatch(typeof(Character), nameof(Character.OnDestroy))]
    [HarmonyPostfix]
    private static void OnCharacterDestroy(Character __instance)
    {
        // Destroys the cloned bar and drops the entry so the dictionary does not keep destroyed
        // characters as keys.
        if (ArmorBars.TryGetValue(__instance, out var armorBar))
        {
            if (armorBar != null)
                UnityEngine.Object.Destroy(armorBar.gameObject);
            ArmorBars.Remove(__instance);
        }
    }
}

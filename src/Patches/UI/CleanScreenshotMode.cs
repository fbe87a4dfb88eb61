/*
 * Toggles part of the in-game HUD with Ctrl+F4, checked once per frame in a Hud.Update postfix.
 * The food bar, health panel, second stamina bar, hover name and small minimap are switched
 * together from one static flag. Elements that are null are skipped.
 */
using HarmonyLib;
using MagicalMounts.Core.MountManager;
using MagicalMounts.Patches.MountManager;
using UnityEngine;
using UnityEngine.Audio;
namespace MagicalMounts.Patches.UI {
    [HarmonyPatch(typeof(Hud), nameof(Hud.Update))]
    public static class CleanScreenshotMode {
        /// <summary>
        /// Static, so the toggle state is shared across Hud instances and lasts for the whole
        /// session. It is flipped only on a key press.
        /// </summary>
        private static bool s_uiHidden = false;
        
        private static void Postfix(Hud __instance) {            
            // Check CTRL + F4
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.F4)) {
                // Each press flips the flag, and every element's active state is set to its
                // inverse. The first press hides, the second shows again. Only the left Control
                // key is checked.
                s_uiHidden = !s_uiHidden;

                if (__instance.m_foodBarRoot != null) {
                    __instance.m_foodBarRoot.gameObject.SetActive(!s_uiHidden);
                }
                
                if (__instance.m_healthPanel != null) {
                    __instance.m_healthPanel.gameObject.SetActive(!s_uiHidden);
                }
                
                if (__instance.m_staminaBar2Root != null) {
                    __instance.m_staminaBar2Root.gameObject.SetActive(!s_uiHidden);
                }
                
                if (__instance.m_hoverName != null) {
                    __instance.m_hoverName.gameObject.SetActive(!s_uiHidden);
                }
                
                if (Minimap.instance != null && Minimap.instance.m_smallRoot != null) {
                    Minimap.instance.m_smallRoot.SetActive(!s_uiHidden);
                }
            }
        }
    }
}

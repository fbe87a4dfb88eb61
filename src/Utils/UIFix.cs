using UnityEngine;
using UnityEngine.UI;
using HarmonyLib;

namespace MagicalMounts.Utils
{
    /// <summary>
    /// Hides the HUD hover name and crosshair while menus are open; _isDisabled makes each call act
    /// only once until the other one runs.
    /// </summary>
    public static class UIFix
    {
        private static bool _isDisabled = false;

        /// <summary>
        /// Completely disables Valheim's hover text and crosshair UI elements
        /// </summary>
        public static void DisableValheimUIBlocking()
        {
            // Repeated calls do nothing until EnableValheimUIBlocking has run.
            if (_isDisabled) return;

            if (Hud.instance != null)
            {
                // Disable hover name display completely
                Hud.instance.m_hoverName.gameObject.SetActive(false);

                // Disable raycasting on all text components within hover name
                var allTexts = Hud.instance.m_hoverName.GetComponentsInChildren<Text>(true);
                foreach (var text in allTexts)
                {
                    text.raycastTarget = false;
                }

                // Also disable the canvas group if present
                var canvasGroup = Hud.instance.m_hoverName.GetComponent<CanvasGroup>();
                if (canvasGroup is not null)
                {
                    canvasGroup.blocksRaycasts = false;
                }

                // Disable crosshair display
                if (Hud.instance.m_crosshair != null)
                {
                    Hud.instance.m_crosshair.gameObject.SetActive(false);
                }

                // Set only when the HUD was there to hide, so a call made before it exists is
                // tried again by the next one.
                _isDisabled = true;
            }
        }

        /// <summary>
        /// Re-enables Valheim's UI elements
        /// </summary>
        public static void EnableValheimUIBlocking()
        {
            // Does nothing unless DisableValheimUIBlocking ran first.
            if (!_isDisabled) return;

            if (Hud.instance != null)
            {
                // Re-enable hover name display
                Hud.instance.m_hoverName.gameObject.SetActive(true);

                // Re-enable raycasting on canvas group
                var canvasGroup = Hud.instance.m_hoverName.GetComponent<CanvasGroup>();
                if (canvasGroup is not null)
                {
                    canvasGroup.blocksRaycasts = true;
                }

                // Re-enable crosshair display
                if (Hud.instance.m_crosshair != null)
                {
                    Hud.instance.m_crosshair.gameObject.SetActive(true);
                }
            }

            _isDisabled = false;
        }
    }
}

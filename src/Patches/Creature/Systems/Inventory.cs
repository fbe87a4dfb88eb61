/*
 * Gives each tamed creature that has an inventory config a Container on a child object. Its size
 * comes from a one-shot spawn override, then from sizes saved on the creature's ZDO, then from the
 * config, in that order. While the inventory key is held, the Interact prefix opens that container
 * instead of the normal interaction. The death prefix drops the container's items unless respawn
 * settings keep them, and the hover postfix shows the key hint.
 */
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using MagicalMounts.YAML;
using UnityEngine;
using static MagicalMounts.YAML.Creature;


namespace MagicalMounts.Patches.Creature.Systems {
    public static class Inventory {

        internal static void AddInventoryToGameObject(string goName) {
            
        }

        /// <summary>
        /// Holds the size for the next creature that gets spawned.
        /// </summary>
        public static (int, int)? NextSpawnInventorySize = null;

        /// <summary>
        /// Instantiates an inventory container when a creature loads in.
        /// </summary>
        [HarmonyPatch(typeof(Tameable), "Awake")]
        private static class Tameable_Awake_Patch {
            private static void Postfix(Tameable __instance) {
                string prefabName = __instance.gameObject.GetPrefabName();

                // Check if creature has inventory config
                var invConfig = YAML.Inventory.GetConfig(prefabName);
                if (invConfig == null) return;

                GameObject containerObject = new("inactiveInven");
                containerObject.transform.SetParent(__instance.transform);
                containerObject.transform.localPosition = Vector3.zero;
                containerObject.transform.localRotation = Quaternion.identity;
                containerObject.transform.localScale = Vector3.one;
                // The child is built inactive so the Container added next does not run its Awake
                // until width, height, name and root override are set. The SetActive(true) at the
                // end triggers it.
                containerObject.SetActive(false);

                var containerComponent = containerObject.AddComponent<Container>();

                // NextSpawnInventorySize is used once and then reset to null. It is only consumed
                // by a prefab with an inventory config, so other prefabs leave it waiting.
                if (NextSpawnInventorySize.HasValue) {
                    containerComponent.m_width = NextSpawnInventorySize.Value.Item1;
                    containerComponent.m_height = NextSpawnInventorySize.Value.Item2;

                    NextSpawnInventorySize = null;
                } else {
                    var zdo = __instance.m_nview?.GetZDO();

                    // Both saved values must be positive. A width of 6 with a height of 0 falls
                    // back to the config size, and a missing ZNetView or ZDO reads as 0.
                    int width = zdo?.GetInt("InventoryWidth", 0) ?? 0;
                    int height = zdo?.GetInt("InventoryHeight", 0) ?? 0;

                    if (width > 0 && height > 0) {
                        containerComponent.m_width = width;
                        containerComponent.m_height = height;
                    } else {
                        containerComponent.m_width = invConfig.Width;
                        containerComponent.m_height = invConfig.Height;
                    }
                }

                containerComponent.m_name = Localization.instance.Localize(__instance.m_character.m_name) + " Inventory";

                // Points the container at the creature's ZNetView instead of its own object.
                containerComponent.m_rootObjectOverride = __instance.m_nview;
                containerObject.SetActive(true);
            }
        }

        /// <summary>
        /// Overrides interact to allow opening the inventory when holding the inventory key.
        /// </summary>
        [HarmonyPatch(typeof(Tameable), "Interact")]
        private static class Tameable_Interact_Patch {
            private static bool Prefix(Tameable __instance) {
                if (__instance.m_character == null) return true;
                if (!__instance.m_character.IsTamed()) return true;

                // Holding the inventory key while interacting opens the child container for the
                // local player and returns false, which skips Tameable's own Interact. In every
                // other case the original runs.
                if (ZInput.GetKey(Registration.Config.InventoryKey.Value.MainKey, true)) {
                    var container = __instance.GetComponentInChildren<Container>();
                    if (container != null) {
                        container.Interact(Player.m_localPlayer, false, false);
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Drops creature inventory on death instead of deleting it.
        /// Skips if RespawnSaveInventory or RespawnDropTombstone is set.
        /// </summary>
        [HarmonyPatch(typeof(Character), "OnDeath")]
        private static class Character_OnDeath_Patch {
            private static void Prefix(Character __instance) {
                string prefabName = __instance.gameObject.GetPrefabName();

                var invConfig = YAML.Inventory.GetConfig(prefabName);
                if (invConfig == null) return;

                var creatureConfig = YAML.Creature.GetConfig(prefabName);

                // A creature without a creature config counts as having neither flag set, so its
                // items are dropped. As a prefix, this drops them before the original death
                // handling runs.
                if (creatureConfig?.RespawnSaveInventory == true ||
                    creatureConfig?.RespawnDropTombstone == true) {
                    return;
                }

                // Drop all items from the inventory container
                var container = __instance.GetComponentInChildren<Container>();
                container?.DropAllItems();
            }
        }

        /// <summary>
        /// Sets hover text so users know to press L-Alt + E.
        /// </summary>
        [HarmonyPatch(typeof(Tameable), "GetHoverText")]
        private static class Tameable_GetHoverText_Patch {
            private static void Postfix(Tameable __instance, ref string __result) {
                string prefabName = __instance.gameObject.GetPrefabName();

                var invConfig = YAML.Inventory.GetConfig(prefabName);
                if (invConfig == null) return;

                if (__instance.m_character != null && __instance.m_character.IsTamed()) {
                    string inventoryKeyText = Registration.Config.InventoryKey?.Value.MainKey.ToString() ?? "L-Alt";
                    // Localize replaces $KEY_Use. The key name falls back to L-Alt when the entry
                    // is null.
                    __result += Localization.instance.Localize("\n[<color=yellow><b>" + inventoryKeyText + " + $KEY_Use</b></color>] Open Inventory");
                }
            }
        }
    }
}

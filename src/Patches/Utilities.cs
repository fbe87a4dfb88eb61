/*
 * Holds miscellaneous Harmony patches. Misc.Update runs after the local player's Update and
 * handles the summon-mount key, the mounts window toggle and Escape. Other patches route bundle
 * audio into the game's SFX mixer group, mute footsteps of listed prefabs, apply camera distance
 * settings, keep tamed creatures from sliding, drop one Debug.Log message, and prune null ZDO
 * entries before the net scene iterates them. Separate classes convert a consumed berry item into
 * two berry stacks, refresh registration configs once ObjectDB holds both a vanilla and a mod
 * prefab, and register effects and vanilla creatures when ZNetScene wakes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using JetBrains.Annotations;
using MagicalMounts.Patches.MountManager;
using MagicalMounts.Registration;
using MagicalMounts.Utils;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

namespace MagicalMounts.Patches {
    public static class Misc {
        /// <summary>
        /// Reached only through the Player.Update postfix below, for the local player. The
        /// null-player guard covers calls made before a local player exists.
        /// </summary>
        private static void Update() {
            if (!Player.m_localPlayer) return;

            // All key presses are queried up front; each keybind guards itself with its own UI check
            bool summonMount = Config.SummonMount != null && ZInput.GetKeyDown(Config.SummonMount.Value.MainKey);
            bool openUi = Config.OpenUI != null && ZInput.GetKeyDown(Config.OpenUI.Value.MainKey);
            bool escape = ZInput.GetKeyDown(KeyCode.Escape);

            // Summoning requires the player to be accepting input, not already riding, and no UI
            // to be open. The mount used is whichever one the mounts window currently has
            // selected.
            if (summonMount && Player.m_localPlayer.TakeInput() && !Core.MountManager.Component.IsRidingBool() &&
                !UIInputBlocker.IsUIOpen()) {
                Core.MountManager.Mount.UseMount(MountsUI.GetCurrentMount(), true);
            }

            // The "|| MountsUI.IsVisible" term lets the same key close the mounts window even when
            // the UI check reports an open UI. Opening is allowed only when no UI is open.
            if (openUi && (!UIInputBlocker.IsUIOpen() || MountsUI.IsVisible)) {
                if (MountsUI.IsVisible) MountsUI.Hide();
                else MountsUI.Show();
            }

            // Runs after the toggle, so it acts on whatever state the toggle left.
            if (escape && MountsUI.IsVisible) {
                MountsUI.Hide();
            }
        }

        [HarmonyPatch(typeof(Player), nameof(Player.Update))]
        private static class Player_Update_Patch {
            private static void Postfix(Player __instance) {
                if (__instance != Player.m_localPlayer) return;
                Update();
            }
        }

        [HarmonyPatch]
        public static class AudioPatches {
            [HarmonyPatch(typeof(AudioMan), nameof(AudioMan.Awake))]
            [HarmonyPostfix]
            [UsedImplicitly]
            private static void AudioMan_Awake_Postfix(AudioMan __instance) {
                try {
                    // Only the first mixer group matching "SFX" is used. If none match, no sources
                    // are changed.
                    var sfxGroups = __instance.m_masterMixer.FindMatchingGroups("SFX");
                    if (sfxGroups == null || sfxGroups.Length == 0) return;
                    var sfxGroup = sfxGroups[0];

                    // Loads every GameObject in the "mm_bundle" asset bundle, so each AudioSource
                    // in those prefabs plays through the game's SFX group and follows its volume.
                    GameObject[] bundlePrefabs =
                        ItemManager.PrefabManager.RegisterAssetBundle(
                                "mm_bundle", "assets")
                            .LoadAllAssets<GameObject>();

                    foreach (var asset in bundlePrefabs) {
                        if (asset == null) {
                            continue;
                        }
                        foreach (var source in
                                 asset.GetComponentsInChildren<AudioSource>(
                                     true)) {
                            if (source == null) {
                                continue;
                            }

                            source.outputAudioMixerGroup = sfxGroup;
                        }
                    }
                } catch (Exception ex) {
                    // Any failure is logged and swallowed, so the AudioMan.Awake postfix never
                    // throws.
                    MagicalMountsPlugin.MagicalMountsLogger.LogError(
                        $"Failed to setup audio mixer: {ex.Message}");
                }
            }
        }
        
        [HarmonyPatch(typeof(FootStep), nameof(FootStep.OnFoot), typeof(Transform))]
        public static class FootStep_OnFoot_Patch {
            [UsedImplicitly]
            private static bool Prefix(FootStep __instance) {
                // Footsteps play when the config option is on. When it is off, they are skipped,
                // by returning false, only for GameObjects whose prefab name is in the registered
                // list.
                return Config.Footstep.Value ||
                       !Prefabs.Contains(global::Utils.GetPrefabName(__instance.gameObject));
            }
            /// <summary>
            /// Filled once, when the nested class is first initialised, so prefabs registered later
            /// are not in the list.
            /// </summary>
            private static readonly string[] Prefabs = Registration.Footstep.GetAllPrefabs();    
        }
        
        [HarmonyPatch(typeof(GameCamera), nameof(GameCamera.Awake))]
        private static class GameCamera_Awake_Patch {
            private static void Postfix(GameCamera __instance) {
                // Initial distances come from config. The handlers below update this same camera
                // instance when a setting changes at runtime.
                __instance.m_minDistance = Config.CameraMinDistance.Value;
                __instance.m_maxDistance = Config.CameraMaxDistance.Value;

                Config.CameraMinDistance.SettingChanged += (sender, args) => {
                    __instance.m_minDistance = Config.CameraMinDistance.Value;
                };

                Config.CameraMaxDistance.SettingChanged += (sender, args) => {
                    __instance.m_maxDistance = Config.CameraMaxDistance.Value;
                };
            }
        }
        
        [HarmonyPatch(typeof(Character), nameof(Character.ApplySlide))]
        private static class Character_ApplySlide_Patch {
            [UsedImplicitly]
            private static void Prefix(ref Vector3 currentVel, out Vector3 __state) {
                __state = currentVel;
            }

            [UsedImplicitly]
            private static void Postfix(Character __instance, ref Vector3 currentVel, Vector3 __state) {
                // Untamed characters keep the slide result.
                if (!__instance.IsTamed()) return;
                __instance.m_slippage = 0;
                __instance.m_wallRunning = true;
                __instance.m_sliding = false;
                // For tamed characters, whatever ApplySlide did to the velocity is discarded by
                // restoring the saved value. Slippage, wall running and sliding are forced so they
                // do not slide on slopes.
                currentVel = __state;
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.CanWallRun))]
        private static class Character_CanWallRun_Patch {
            [UsedImplicitly]
            private static void Postfix(Character __instance, ref bool __result) {
                // OR keeps every original true, and makes the result true for any tamed character.
                __result |= __instance.IsTamed();
            }
        }
        
        [HarmonyPatch(typeof(Debug))]
        private static class DebugPatch {
            [HarmonyPatch(nameof(Debug.Log), typeof(object))]
            private static bool Prefix(object message) {
                // Drops only object-form Debug.Log messages whose text contains "PlatformUserID".
                // Null messages are passed through.
                return message == null || !message.ToString().Contains("PlatformUserID");
            }
        }

        [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.RemoveObjects))]
        private static class ZNetScene_RemoveObjects_Patch {
            private static void Prefix(
                List<ZDO> currentNearObjects,
                List<ZDO> currentDistantObjects) {
                // Removes null ZDO entries from both lists before RemoveObjects walks them. A null
                // list is skipped.
                currentNearObjects?.RemoveAll(zdo => zdo == null);
                currentDistantObjects?.RemoveAll(zdo => zdo == null);
            }
        }

        [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.CreateDestroyObjects))]
        private static class ZNetScene_CreateDestroyObjects_Patch {
            private static void Prefix(ZNetScene __instance) {
                if (__instance.m_instances == null) return;

                // Keys are collected first and removed afterwards, because removing from the
                // dictionary while enumerating it would throw.
                List<ZDO> keysToRemove = new List<ZDO>();
                foreach (KeyValuePair<ZDO, ZNetView> kvp in __instance.m_instances) {
                    // An entry is dropped when either the ZDO key or the mapped view is null.
                    if (kvp.Key == null || kvp.Value == null)
                        keysToRemove.Add(kvp.Key);
                }

                foreach (ZDO key in keysToRemove)
                    __instance.m_instances.Remove(key);
            }
        }
    }

    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.UseItem))]
    public static class ItemDropConvert {
        public static void Postfix(Humanoid __instance, Inventory inventory, ItemDrop.ItemData item,
            bool fromInventoryGui) {
            // A null inventory argument falls back to the humanoid's own inventory.
            inventory ??= __instance.m_inventory;
            // Returns when the item is no longer in the inventory after the original UseItem, or
            // when the use did not come from the inventory GUI.
            if (!inventory.ContainsItem(item)) return;
            if (!fromInventoryGui) return;

            UseCosmicBerry(__instance, inventory, item);
        }

        private static void UseCosmicBerry(Humanoid user, Inventory inventory, ItemDrop.ItemData item) {
            // Both prefabs are looked up on every use, before the item name is checked.
            GameObject raspberry = ObjectDB.instance.GetItemPrefab("Raspberry");
            GameObject blueberries = ObjectDB.instance.GetItemPrefab("Blueberries");

            // Case-insensitive substring match on the item name. 10 Raspberry plus 10 Blueberries
            // are offered, and one berry is consumed when either is added.
            if (item.m_shared.m_name.ToLower().Contains("mm_cosmic_berry")) {
                bool raspberryAdded = inventory.AddItem(raspberry, 10);
                bool blueberryAdded = inventory.AddItem(blueberries, 10);

                if (raspberryAdded || blueberryAdded) {
                    if (raspberryAdded)
                        user.ShowPickupMessage(
                            raspberry.GetComponent<ItemDrop>().m_itemData,
                            10);
                    if (blueberryAdded)
                        user.ShowPickupMessage(
                            blueberries.GetComponent<ItemDrop>().m_itemData,
                            10);
                } else {
                    // Shown only when neither stack could be added; the berry is then kept.
                    user.Message(MessageHud.MessageType.Center, "$msg_noroom");
                    return;
                }

                // The activation effect is spawned at the user's head, only after at least one
                // stack was added.
                UnityEngine.Object.Instantiate(ZNetScene.instance.GetPrefab("fx_GP_Activation"), user.GetHeadPoint(),
                    Quaternion.identity);

                inventory.RemoveOneItem(item);
            }
        }
    }

    [HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.Awake))]
    [HarmonyPriority(Priority.Last)]
    public static class ObjectDBInit {
        private static void Postfix(ObjectDB __instance) {
            // Returns early unless ObjectDB has both the vanilla "Wood" prefab and the mod's horse
            // prefab. Configs are then refreshed only when both sets are present. Priority.Last
            // places this postfix after other ObjectDB.Awake postfixes.
            if (__instance.GetItemPrefab("Wood") == null) return;
            if (__instance.GetItemPrefab("mm_horse_white_wild_kick") == null) return;
            // Creature, attack, item, mount and piece configs are refreshed in that order.
            Registration.Creature.RefreshConfigsFromPrefabs();
            Registration.Attack.RefreshConfigsFromPrefabs();
            Registration.Item.RefreshConfigsFromPrefabs();
            Registration.Mount.RefreshConfigsFromPrefabs();
            Registration.Piece.RefreshConfigsFromPrefabs();
        }
    }

    [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
    public static class ZNetSceneAwake {
        private static void Postfix() {
            // Effects are registered before the vanilla creatures are set up as mounts, on each
            // ZNetScene.Awake.
            VanillaShaders.AutoRegisterAllEffects();
            Registration.Mount.RegisterVanillaCreatures();
        }
    }
}

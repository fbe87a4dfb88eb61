/*
 * Hides a player while they ride, using a networked "MM_HideCharacter" boolean in the player's ZDO
 * that nearly every patch here reads. While the flag is set, the local player's body is held still
 * on each physics step and its hand and back item visuals are not changed. Its teleports and
 * footsteps are blocked. For any flagged player, the sitting and attached animator flags are
 * cleared each frame, the hover name is emptied and the enemy HUD is not shown. Rendering is
 * switched by an "MM_HideCharacter" RPC registered in Player.Awake, and a player that spawns
 * already flagged has its model deactivated one frame later. A separate death patch breaks the
 * mount when a creature carrying the mount component dies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HarmonyLib;
using JetBrains.Annotations;
using MagicalMounts.Core.MountManager;
using UnityEngine;
using Random = UnityEngine.Random;
namespace MagicalMounts.Patches.MountManager {
    public static class HideCharacter {
        /// <summary>
        /// Started from the Awake postfix when a spawned player's ZDO already carries the hide
        /// flag. Unlike the RPC, which only toggles renderers, this deactivates the whole visual
        /// object, so the RPC's show branch has to reactivate it.
        /// </summary>
        private static IEnumerator HideModelAtEndOfFrame(Player p) {
            // Waiting for the end of the frame lets the rest of this frame's updates run before
            // the model is switched off.
            yield return new WaitForEndOfFrame();

            // Unity's overloaded null check also catches a player destroyed during the one-frame
            // wait.
            if (p != null) {
                // Hide the model and clear the wakeup animation
                if (p.m_visual != null) p.m_visual.SetActive(false);
                if (p.m_animator != null) p.m_animator.SetBool(Wakeup, false);
            }
        }
        
        /// <summary>
        /// Animator parameter hash shared by the coroutine, so the string is hashed once and not on
        /// every call.
        /// </summary>
        private static readonly int Wakeup = Animator.StringToHash("wakeup");

        [HarmonyPatch(typeof(Character), nameof(Character.CustomFixedUpdate))]
        private static class Character_CustomFixedUpdate_Patch {
            private static void Postfix(Character __instance) {
                // Only the local player's physics is frozen. Remote players are skipped here even
                // when their ZDO carries the flag.
                if (__instance == null || Player.m_localPlayer == null || __instance != Player.m_localPlayer) return;
                // A missing view or ZDO is treated as "not hidden", so normal physics continues.
                if (__instance.m_nview == null || __instance.m_nview.m_zdo == null ||
                    !__instance.m_nview.m_zdo.GetBool("MM_HideCharacter", false)) return;

                // Keep the hidden rider in place while mounted
                __instance.m_body.useGravity = false;
                // Both the rigidbody velocity and the character's own m_currentVel are zeroed,
                // because each physics step would otherwise feed the stored velocity back in.
                // Angular velocity is cleared too, so the body cannot spin. Gravity is switched
                // off first, so the body does not fall between steps.
                __instance.m_body.linearVelocity = Vector3.zero;
                __instance.m_currentVel = Vector3.zero;
                __instance.m_body.angularVelocity = Vector3.zero;
            }
        }

        [HarmonyPatch(typeof(Player), nameof(Player.Update))]
        private static class Player_Update_ResetSittingAnimation {
            private static void Postfix(Player __instance) {
                // Unlike the physics patch, this one runs for every player, local or remote, whose
                // ZDO has the flag.
                if (__instance == null || __instance.m_nview == null || __instance.m_nview.m_zdo == null) return;
                if (!__instance.m_nview.m_zdo.GetBool("MM_HideCharacter", false)) return;

                // Cleared after every Update, so an animation path that sets sitting or attached
                // again within the same frame is overridden before rendering.
                if (__instance.m_animator != null) {
                    __instance.m_animator.SetBool("sitting", false);
                    __instance.m_animator.SetBool("attached", false);
                }
            }
        }

        [HarmonyPatch(typeof(VisEquipment), nameof(VisEquipment.SetRightItem))]
        private static class VisEquipment_SetRightItem_Patch {
            private static bool Prefix(VisEquipment __instance) {
                // Returning false from a Harmony prefix skips the original setter. While the local
                // player is hidden, the right-hand item visual stays as it was. The same check
                // repeats in the three patches below for the other item slots.
                if (Player.m_localPlayer != null && __instance == Player.m_localPlayer.m_visEquipment) {
                    if (Player.m_localPlayer.m_nview != null && Player.m_localPlayer.m_nview.m_zdo != null && Player.m_localPlayer.m_nview.m_zdo.GetBool("MM_HideCharacter", false)) {
                        return false;
                    }
                }
                // Other characters' equipment, and the local player when not hidden or without a
                // ZDO, go through the normal setter.
                return true;
            }
        }

        [HarmonyPatch(typeof(VisEquipment), nameof(VisEquipment.SetLeftItem))]
        private static class VisEquipment_SetLeftItem_Patch {
            private static bool Prefix(VisEquipment __instance) {
                if (Player.m_localPlayer != null && __instance == Player.m_localPlayer.m_visEquipment) {
                    if (Player.m_localPlayer.m_nview != null && Player.m_localPlayer.m_nview.m_zdo != null && Player.m_localPlayer.m_nview.m_zdo.GetBool("MM_HideCharacter", false)) {
                        return false;
                    }
                }
                return true;
            }
        }
        
        [HarmonyPatch(typeof(VisEquipment), nameof(VisEquipment.SetRightBackItem))]
        private static class VisEquipment_SetRightBackItem_Patch {
            private static bool Prefix(VisEquipment __instance) {
                if (Player.m_localPlayer != null && __instance == Player.m_localPlayer.m_visEquipment) {
                    if (Player.m_localPlayer.m_nview != null && Player.m_localPlayer.m_nview.m_zdo != null && Player.m_localPlayer.m_nview.m_zdo.GetBool("MM_HideCharacter", false)) {
                        return false;
                    }
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(VisEquipment), nameof(VisEquipment.SetLeftBackItem))]
        private static class VisEquipment_SetLeftBackItem_Patch {
            private static bool Prefix(VisEquipment __instance) {
                if (Player.m_localPlayer != null && __instance == Player.m_localPlayer.m_visEquipment) {
                    if (Player.m_localPlayer.m_nview != null && Player.m_localPlayer.m_nview.m_zdo != null && Player.m_localPlayer.m_nview.m_zdo.GetBool("MM_HideCharacter", false)) {
                        return false;
                    }
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.IsTeleportable))]
        private static class Humanoid_IsTeleportable_Patch {
            /// <summary>
            /// Only the local player is affected. Other humanoids keep the original result.
            /// </summary>
            private static void Postfix(Humanoid __instance, ref bool __result) {
                if (__instance == null || Player.m_localPlayer == null) return;
                if (__instance != Player.m_localPlayer) return;

                // The original result is ANDed, so this can only turn teleporting off and never
                // on. Because the null checks are inside the AND, a local player whose view or ZDO
                // is missing is also reported as not teleportable.
                __result = __result &&
                           __instance.m_nview != null &&
                           __instance.m_nview.m_zdo != null &&
                           !(__instance.m_nview.m_zdo.GetBool("MM_HideCharacter", false));
            }
        }

        [HarmonyPatch(typeof(Player), nameof(Player.TeleportTo))]
        private static class Player_TeleportTo_Patch {
            /// <summary>
            /// Unlike the IsTeleportable patch, a missing view or ZDO here lets the teleport
            /// proceed.
            /// </summary>
            private static bool Prefix(Player __instance) {
                if (__instance == null || Player.m_localPlayer == null) return true;
                if (__instance != Player.m_localPlayer) return true;
                if (__instance.m_nview == null ||
                    __instance.m_nview.m_zdo == null) return true;

                // When the flag is set, false skips TeleportTo entirely. The method's bool result
                // is then left at Harmony's default of false.
                return !__instance.m_nview.m_zdo.GetBool("MM_HideCharacter", false);
            }
        }

        [HarmonyPatch(typeof(FootStep), nameof(FootStep.UpdateFootstep))]
        private static class FootStep_UpdateFootstep_Patch {
            private static bool Prefix(FootStep __instance) {
                if (__instance == null ||
                    __instance.m_character == null ||
                    Player.m_localPlayer == null) return true;
                // Only footsteps belonging to the local player's character are considered.
                if (__instance.m_character != Player.m_localPlayer) return true;

                // The flag is read from the FootStep component's own m_nview, not from the
                // character's. A null view or ZDO leaves footsteps running.
                bool shouldCancel =
                    __instance.m_nview != null &&
                    __instance.m_nview.m_zdo != null &&
                    __instance.m_nview.m_zdo.GetBool("MM_HideCharacter", false);
                if (shouldCancel) {
                    return false; // Cancel Footstep
                }

                return true;
            }
        }
        
        [HarmonyPatch(typeof(Player), nameof(Player.Awake))]
        private static class Player_ModelHide {
            /// <summary>
            /// Registers two RPC handlers on every player's net view, so a hide or reset can be
            /// invoked on a given player through its view.
            /// </summary>
            private static void Postfix(Player __instance) {
                if (__instance == null || __instance.m_nview == null) return;
                
                // The bool argument chooses the branch. true disables every Renderer under the
                // visual, inactive ones included, and false re-enables them. The visual object
                // itself stays active when hiding.
                __instance.m_nview.Register<bool>("MM_HideCharacter", (_, shouldHide) => {
                    if (shouldHide) {
                        // Hide / Disable character rendering
                        if (__instance.m_visual != null) {
                            var renderers = __instance.m_visual.GetComponentsInChildren<Renderer>(true);
                            foreach (var r in renderers) {
                                r.enabled = false;
                            }
                        }
                    } else {
                        // Show / Enable character rendering. A hide on spawn deactivated the
                        // model itself (HideModelAtEndOfFrame), so it is activated again too.
                        if (__instance.m_visual != null) {
                            __instance.m_visual.SetActive(true);
                            var renderers = __instance.m_visual.GetComponentsInChildren<Renderer>(true);
                            foreach (var r in renderers) {
                                r.enabled = true;
                            }
                        }
                    }
                });
                
                // Parameterless RPC that clears the same two animator bools as the per-frame
                // Update patch, for a one-off reset.
                __instance.m_nview.Register("MM_ResetSittingAnimation", (_) => {
                    if (__instance.m_animator != null) {
                        __instance.m_animator.SetBool("sitting", false);
                        __instance.m_animator.SetBool("attached", false);
                    }
                });
                
                // Hide the model if the ZDO already indicates the mounted state when the object is spawned.
                if (__instance.m_nview?.m_zdo?.GetBool("MM_HideCharacter") ?? false) __instance.StartCoroutine(HideModelAtEndOfFrame(__instance));
            }
        }
        
        [HarmonyPatch(typeof(Character), nameof(Character.OnDeath))]
        private static class Character_OnDeath_Patch {
            private static void Postfix(Character __instance) {
                // Only characters carrying the mount manager component take part. Any other death
                // returns at once.
                if (!__instance.TryGetComponent<Core.MountManager.Component>(out var deadComp)) return;

                // The camera's current and maximum distances are captured at the moment of death
                // and passed on to BreakMount.
                float maxDistance = GameCamera.instance.m_maxDistance;
                float currentDistance = GameCamera.instance.m_distance;

                // Both effect tables are keyed by the prefab name derived from the instance name,
                // so every instance of one mount prefab shares the same entry. A name missing from
                // a table gives null.
                GameObject mountFx = Mount.AllRegisteredMountFXEffects.ContainsKey(global::Utils.GetPrefabName(__instance.name))
                    ? Mount.AllRegisteredMountFXEffects[global::Utils.GetPrefabName(__instance.name)] : null;

                GameObject mountSfx = Mount.AllRegisteredMountSFXEffects.ContainsKey(global::Utils.GetPrefabName(__instance.name))
                    ? Mount.AllRegisteredMountSFXEffects[global::Utils.GetPrefabName(__instance.name)] : null;

                // A mount with registered SFX but no FX returns here, so BreakMount is not called.
                // A null SFX with a valid FX still proceeds.
                if (mountFx == null) return;

                // The mount is broken on behalf of Player.m_localPlayer, whichever player was
                // riding.
                deadComp.BreakMount(Player.m_localPlayer, maxDistance, currentDistance, mountSfx, mountFx);
            }
        }
        
        [HarmonyPatch(typeof(Player), nameof(Player.GetHoverName))]
        private static class Player_GetHoverName_Patch {
            private static void Postfix(Player __instance, ref string __result) {
                // Check explicitly for the ZDO instance key being true for the remote or local player
                if (__instance.m_nview != null && __instance.m_nview.m_zdo != null && __instance.m_nview.m_zdo.GetBool("MM_HideCharacter", false)) {
                    __result = "";
                }
            }
        }
        
        [HarmonyPatch(typeof(EnemyHud), nameof(EnemyHud.TestShow))]
        private static class EnemyHud_TestShow_Patch {
            private static void Postfix(Character c, ref bool __result) {
                // Only a true result is examined, so this patch can only hide a HUD and never
                // force one to show.
                if (__result) {
                    // Only prevent EnemyHud targeting for Players who are hiding their character (e.g. while riding a mount)
                    if (c is Player p && p.m_nview != null && p.m_nview.m_zdo != null && p.m_nview.m_zdo.GetBool("MM_HideCharacter", false)) {
                        __result = false;
                    }
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MagicalMounts.Core.MountController
{
    /// <summary>
    /// Input tracking system using Player.Update postfix to ensure
    /// keyboard state is properly tracked even if IsFlying() is incomplete.
    /// </summary>
    public static class Input
    {
        /// <summary>
        /// Key state tracking to monitor key presses independent of IsFlying()
        /// </summary>
        private class KeyState
        {
            public bool WasPressed { get; set; }
            public bool IsDown { get; set; }
            public float LastPressTime { get; set; }
            public float LastReleaseTime { get; set; }
        }

        /// <summary>
        /// Keys are added lazily and stay until RefreshConfigKeys clears the whole table. Entries
        /// are keyed by KeyCode, so a configured key equal to a hardcoded one shares a single
        /// entry.
        /// </summary>
        private static readonly Dictionary<KeyCode, KeyState> s_keyStates = new Dictionary<KeyCode, KeyState>();

        /// <summary>
        /// Update input tracking. Called from Player.Update postfix.
        /// This ensures we track keyboard state even when IsFlying() is incomplete.
        /// </summary>
        public static void Update()
        {
            // Track critical keys required for flight mechanics
            // Auto-run key - get from config
            if (MagicalMounts.Registration.Config.AutoRunKey != null)
                EnsureKeyTracked(MagicalMounts.Registration.Config.AutoRunKey.Value.MainKey);
            // These keys are re-added on every call. That is cheap because only missing keys are
            // inserted, and it restores them on the next frame after RefreshConfigKeys.
            EnsureKeyTracked(KeyCode.W);  // Forward movement
            EnsureKeyTracked(KeyCode.A);  // Turn left
            EnsureKeyTracked(KeyCode.S);  // Backward movement
            EnsureKeyTracked(KeyCode.D);  // Turn right

            // Vertical movement keys from config
            if (MagicalMounts.Registration.Config.AscendKey != null)
                EnsureKeyTracked(MagicalMounts.Registration.Config.AscendKey.Value.MainKey);
            if (MagicalMounts.Registration.Config.DescendKey != null)
                EnsureKeyTracked(MagicalMounts.Registration.Config.DescendKey.Value.MainKey);
            if (MagicalMounts.Registration.Config.TakeoffKey != null)
                EnsureKeyTracked(MagicalMounts.Registration.Config.TakeoffKey.Value.MainKey);
            if (MagicalMounts.Registration.Config.LandKey != null)
                EnsureKeyTracked(MagicalMounts.Registration.Config.LandKey.Value.MainKey);

            // Hardcoded fallback keys (in case config not available)
            EnsureKeyTracked(KeyCode.Space);        // Ascend fallback
            EnsureKeyTracked(KeyCode.Mouse0);
            EnsureKeyTracked(KeyCode.Mouse1);
            EnsureKeyTracked(KeyCode.Mouse2);

            // Poll key states using Valheim's game input system (supports bindings)
            foreach (var kvp in s_keyStates)
            {
                // Only the KeyState values are changed inside this loop. Adding a key here, for
                // example through EnsureKeyTracked, would change the dictionary during enumeration
                // and throw.
                KeyCode key = kvp.Key;
                KeyState state = kvp.Value;

                // Use ZInput.GetKey instead of UnityEngine.Input.GetKey
                // This respects Valheim's game input bindings
                bool isDownThisFrame = ZInput.GetKey(key, true);

                // A press latched a physics step ago or more has had that step: nothing asked for
                // it then (on foot, on another mount), so it is not kept for a later ride.
                if (Time.time >= state.LastPressTime + Time.fixedDeltaTime)
                    state.WasPressed = false;

                // Track press events (edge detection)
                if (isDownThisFrame && !state.IsDown)
                {
                    // The press stays latched until GetKeyDown consumes it or the physics step
                    // after it has passed. A press is therefore seen by that step even if polled
                    // there only, and several presses before that collapse into one.
                    state.WasPressed = true;
                    state.LastPressTime = Time.time;
                }

                // Track release events
                if (!isDownThisFrame && state.IsDown)
                {
                    // Release times are recorded for every tracked key. WasPressed is never
                    // cleared on release.
                    state.LastReleaseTime = Time.time;
                }

                state.IsDown = isDownThisFrame;
            }
        }

        /// <summary>
        /// Check if key was just pressed this frame
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            // A key first queried here has no latch yet, so only the direct check below can report
            // it until Update has run.
            EnsureKeyTracked(key);

            // First check our tracked state
            if (s_keyStates[key].WasPressed)
            {
                // Consuming the latch does not block the direct check. A second caller in the same
                // frame still gets true from it.
                s_keyStates[key].WasPressed = false;  // Consume the press
                return true;
            }

            // Fallback to direct input check using Valheim's bindings
            bool directPress = ZInput.GetKeyDown(key, true);
            if (directPress)
            {
                // The press is taken here, before Update has seen it: marking the key down keeps
                // Update from latching the same press for the next caller.
                s_keyStates[key].IsDown = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if key is currently held down
        /// </summary>
        public static bool GetKey(KeyCode key)
        {
            // Returns true if either the tracked state or the live ZInput state shows the key
            // down.
            EnsureKeyTracked(key);

            // Use tracked state first (more reliable)
            bool isDown = s_keyStates[key].IsDown;

            // Fallback to direct input if TRACKING shows key up (use Valheim bindings)
            if (!isDown && ZInput.GetKey(key, true))
            {
                return true;
            }

            return isDown;
        }

        /// <summary>
        /// Ensure a key is being tracked
        /// </summary>
        private static void EnsureKeyTracked(KeyCode key)
        {
            if (!s_keyStates.ContainsKey(key))
            {
                s_keyStates[key] = new KeyState();
            }
        }

        /// <summary>
        /// Convert string key name to KeyCode and track it
        /// </summary>
        private static void EnsureKeyTracked(string keyString)
        {
            // Empty names and names that do not parse as a KeyCode are ignored without error.
            if (string.IsNullOrEmpty(keyString)) return;

            // Try to parse as KeyCode
            if (Enum.TryParse<KeyCode>(keyString, out KeyCode key))
            {
                EnsureKeyTracked(key);
            }
        }

        /// <summary>
        /// Update tracked keys when config changes
        /// </summary>
        public static void RefreshConfigKeys()
        {
            // Clearing also drops any latched, unconsumed presses. W/A/S/D, Space and the mouse
            // buttons disappear until the next Update adds them back.
            s_keyStates.Clear();
            // Re-ensure critical keys are tracked from config
            if (MagicalMounts.Registration.Config.AutoRunKey != null)
                EnsureKeyTracked(MagicalMounts.Registration.Config.AutoRunKey.Value.MainKey);
            if (MagicalMounts.Registration.Config.AscendKey != null)
                EnsureKeyTracked(MagicalMounts.Registration.Config.AscendKey.Value.MainKey);
            if (MagicalMounts.Registration.Config.DescendKey != null)
                EnsureKeyTracked(MagicalMounts.Registration.Config.DescendKey.Value.MainKey);
            if (MagicalMounts.Registration.Config.TakeoffKey != null)
                EnsureKeyTracked(MagicalMounts.Registration.Config.TakeoffKey.Value.MainKey);
            if (MagicalMounts.Registration.Config.LandKey != null)
                EnsureKeyTracked(MagicalMounts.Registration.Config.LandKey.Value.MainKey);
        }
    }

    /// <summary>
    /// Postfix patch to Player.Update that feeds input state into the Input system.
    /// This ensures keyboard events are captured even if IsFlying() is incomplete.
    /// </summary>
    [HarmonyPatch(typeof(Player), "Update")]
    public static class InputUpdatePatch
    {
        /// <summary>
        /// Runs after every Player's Update, not only the local one's. Running Input.Update again
        /// in the same frame adds no presses, because edges appear only when a key's state changes.
        /// </summary>
        private static void Postfix()
        {
            // Only update input system when a local player exists
            if (Player.m_localPlayer != null)
            {
                Input.Update();
            }
        }
    }
}

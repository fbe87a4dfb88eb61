using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using HarmonyLib;
using MagicalMounts.Registration;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.UI;

/// <summary>
/// Shared static state for one mount camera at a time. Only the local player's mount drives it,
/// through the Harmony patches nested below.
/// </summary>
public static class Camera
{
    /// <summary>
    /// Case-sensitive set, but IsRegisteredMount matches case-insensitively. So "mm_" and "MM_" are
    /// stored twice and behave the same.
    /// </summary>
    private static readonly HashSet<string> s_registeredPrefixes = [];
    private static Character? s_currentMount; // Nullable reference type
    private static bool s_isActive;
    private static float s_savedMaxDistance;
    private static float s_savedDistance;
    private static Vector3 s_cameraOffset = Vector3.zero;
    private static Vector2 s_cameraRotation = Vector2.zero;
    /// <summary>
    /// The third rotation component carries the optional distance field from the preset string.
    /// Only x and y are ever applied.
    /// </summary>
    private static readonly List<(string name, Vector3 offset, Vector3 rotation, string attachMode, string attachBone)> s_presets = [];
    /// <summary>
    /// Reset to 0 on every reload, and the preset key advances before applying. With three presets,
    /// presses give list positions 1, 2, 0, so the first listed preset comes last.
    /// </summary>
    private static int s_currentPresetIndex;  // Track current preset

    public static bool IsActive => s_isActive;

    /// <summary>
    /// Get the transform to use as parent for camera.
    /// Returns either the configured bone or falls back to creature root transform.
    /// </summary>
    public static Transform GetMountParentTransform(GameObject creature)
    {
        // Any value other than "Bone", in any letter case, attaches to the root. A bone that is
        // not found also falls back to the root.
        string attachMode = Config.CameraAttachMode.Value;
        if (attachMode.Equals("Bone", StringComparison.OrdinalIgnoreCase))
        {
            string boneName = Config.CameraAttachBone.Value;
            Transform? bone = global::Utils.FindChild(creature.transform, boneName, global::Utils.IterativeSearchType.Disabled);
            return bone != null ? bone : creature.transform;
        }
        return creature.transform;
    }

    /// <summary>
    /// Calculate camera world rotation (not affected by bone transforms).
    /// Camera rotation remains world-aligned for consistent pitch/yaw control.
    /// </summary>
    public static Quaternion GetCameraRotation()
    {
        // Roll is always zero; only pitch and yaw are user-controlled.
        return Quaternion.Euler(s_cameraRotation.x, s_cameraRotation.y, 0);
    }

    /// <summary>
    /// Get camera position offset (world space). Always zero.
    /// </summary>
    public static Vector3 GetCameraPosition()
    {
        return Vector3.zero;
    }

    /// <summary>
    /// Load all camera presets from config.
    /// </summary>
    private static void LoadPresets()
    {
        s_presets.Clear();

        // Slot order fixes list order. Empty slots are skipped, so a list position is not a slot
        // number: with slots 1 and 3 filled, they sit at positions 0 and 1.
        ConfigEntry<string>[] presetEntries =
        [
            Config.CameraPreset1, Config.CameraPreset2, Config.CameraPreset3, Config.CameraPreset4,
            Config.CameraPreset5, Config.CameraPreset6, Config.CameraPreset7, Config.CameraPreset8,
            Config.CameraPreset9, Config.CameraPreset10
        ];

        foreach (ConfigEntry<string> entry in presetEntries)
        {
            if (entry is null || string.IsNullOrWhiteSpace(entry.Value))
            {
                continue;  // Empty preset = skip
            }

            (string name, Vector3 offset, Vector3 rotation, string attachMode, string attachBone)? preset = ParsePreset(entry.Value);
            // Strings that fail to parse are dropped without any message.
            if (preset.HasValue)
            {
                s_presets.Add(preset.Value);
            }
        }

        // This also runs after every console save or clear, so cycling restarts each time.
        s_currentPresetIndex = 0;  // Reset to first preset
    }

    /// <summary>
    /// Parse a preset string into a camera configuration.
    /// Format: "name, offsetX, offsetY, offsetZ, rotX, rotY, [distance], [attachMode], [boneName]"
    /// Example: "Left Shoulder, 0.25, 0.1, -6.45, 15, -5"
    /// Example with bone: "Center, 0, 0, -6, 0, 0, 6, Bone, Saddle"
    /// </summary>
    private static (string name, Vector3 offset, Vector3 rotation, string attachMode, string attachBone)? ParsePreset(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;

        // Fields are comma-separated, so a name containing a comma shifts every later field. Such
        // an entry is then rejected or misread.
        string[] parts = value.Split(',');
        // Four or five fields are accepted. With five, the fifth is ignored because rotation needs
        // both fields: "A,1,2,3,10" loads with zero rotation.
        if (parts.Length < 4)  // Minimum: name, x, y, z
            return null;

        string name = parts[0].Trim();
        if (string.IsNullOrEmpty(name))
            return null;

        // Parse position (use invariant culture to prevent comma/period conversion issues)
        if (!float.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Float,
            System.Globalization.CultureInfo.InvariantCulture, out float x))
            return null;
        if (!float.TryParse(parts[2].Trim(), System.Globalization.NumberStyles.Float,
            System.Globalization.CultureInfo.InvariantCulture, out float y))
            return null;
        if (!float.TryParse(parts[3].Trim(), System.Globalization.NumberStyles.Float,
            System.Globalization.CultureInfo.InvariantCulture, out float z))
            return null;

        // Parse optional rotation
        float rotX = 0f, rotY = 0f, rotZ = 0f;
        if (parts.Length >= 6)
        {
            // Return values are ignored. A field that fails to parse comes out as 0 while the
            // preset is still kept.
            float.TryParse(parts[4].Trim(), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out rotX);
            float.TryParse(parts[5].Trim(), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out rotY);
        }
        // Distance is only stored; applying a preset keeps the current zoom.
        if (parts.Length >= 7)
        {
            // Parse optional distance - stored as the third rotation component, not applied to zoom
            float.TryParse(parts[6].Trim(), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out rotZ);
        }

        // Parse optional attach mode and bone name
        string attachMode = "Root";  // Default
        // An empty bone leaves the existing Config.CameraAttachBone in place when the preset is
        // applied.
        string attachBone = "";      // Empty = use default Config.CameraAttachBone
        if (parts.Length >= 8)
        {
            // Kept as written. GetMountParentTransform treats anything but "Bone" as root.
            attachMode = parts[7].Trim();
            if (string.IsNullOrEmpty(attachMode))
                attachMode = "Root";
        }
        if (parts.Length >= 9)
        {
            attachBone = parts[8].Trim();
        }

        return (name, new Vector3(x, y, z), new Vector3(rotX, rotY, rotZ), attachMode, attachBone);
    }

    /// <summary>
    /// Register a mount prefix as valid for camera control.
    /// </summary>
    public static void RegisterMountPrefix(string prefix)
    {
        // An empty prefix is rejected because StartsWith("") is true for every prefab and would
        // register everything.
        if (!string.IsNullOrEmpty(prefix) && !s_registeredPrefixes.Contains(prefix))
        {
            s_registeredPrefixes.Add(prefix);
        }
    }

    /// <summary>
    /// Check if a game object is a registered mount.
    /// </summary>
    public static bool IsRegisteredMount(string prefabName)
    {
        if (string.IsNullOrEmpty(prefabName))
            return false;

        foreach (string prefix in s_registeredPrefixes)
        {
            // Case-insensitive match, unlike the case-sensitive "mm_" check in HoverText.
            if (prefabName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Check if the local player is currently mounted on a registered mount.
    /// </summary>
    public static bool IsPlayerMounted(out Character? mount)
    {
        mount = null;

        if (Player.m_localPlayer == null)
            return false;

        if (!Player.m_localPlayer.IsAttached())
            return false;

        Transform attachPoint = Player.m_localPlayer.m_attachPoint;
        if (attachPoint == null)
            return false;

        // Walks up from the attach point, so the mount is the nearest Character at or above it.
        Character? attachedCharacter = attachPoint.GetComponentInParent<Character>();
        if (attachedCharacter == null)
            return false;

        string prefabName = global::Utils.GetPrefabName(attachedCharacter.gameObject);
        if (!IsRegisteredMount(prefabName))
            return false;

        mount = attachedCharacter;
        return true;
    }

    /// <summary>
    /// Enter first-person mount camera mode.
    /// </summary>
    public static void Activate(Character mount)
    {
        // Guard keeps a second call from overwriting the saved pre-mount camera values with the
        // mount values. Otherwise Deactivate would restore those.
        if (s_isActive)
            return;

        // Without a camera the mode stays inactive, and the Update postfix retries on the next
        // frame.
        if (GameCamera.instance == null)
            return;

        s_currentMount = mount;
        s_isActive = true;

        // Save current camera state
        s_savedMaxDistance = GameCamera.instance.m_maxDistance;
        // Must be captured before the mount limits below overwrite these fields.
        s_savedDistance = GameCamera.instance.m_distance;

        // Apply mount camera settings
        GameCamera.instance.m_maxDistance = Config.CameraMountMaxDistance.Value;

        // Clamp current distance to mount limits
        GameCamera.instance.m_distance = Mathf.Clamp(
            s_savedDistance,
            Config.CameraMountMinDistance.Value,
            Config.CameraMountMaxDistance.Value
        );

        // Load presets and camera settings
        LoadPresets();
        // Runs after the clamp so a saved per-mount zoom wins over the carried-over distance.
        // Presets are re-read on every mount, picking up config edits.
        LoadCameraSettings(mount);
    }

    /// <summary>
    /// Exit first-person mount camera mode.
    /// </summary>
    public static void Deactivate()
    {
        if (!s_isActive)
            return;

        // Returns with s_isActive still true, so deactivation is retried on a later frame.
        if (GameCamera.instance == null)
            return;

        // Restore camera state
        GameCamera.instance.m_maxDistance = s_savedMaxDistance;
        // Zoom changes made while mounted are discarded here unless saved with the save key.
        GameCamera.instance.m_distance = s_savedDistance;

        s_isActive = false;
        s_currentMount = null;
        // Rotation is left as is. The next Activate overwrites both offset and rotation from
        // PlayerPrefs.
        s_cameraOffset = Vector3.zero;
    }



    /// <summary>
    /// Get the current camera offset for applying to GameCamera.
    /// </summary>
    public static Vector3 GetCameraOffset()
    {
        return s_cameraOffset;
    }

    /// <summary>
    /// Handle camera adjustment input while mounted.
    /// Processes modifier keys for rotation/position adjustment but only outputs when keys are pressed.
    /// </summary>
    public static void HandleInput()
    {
        if (!s_isActive || GameCamera.instance == null)
            return;

        // Handle zoom (always active)
        float scroll = Input.mouseScrollDelta.y;
        // Scroll with LeftControl held is not used for zoom.
        if (scroll != 0 && !Input.GetKey(KeyCode.LeftControl))
        {
            // Positive scroll shortens the distance. Scroll 1 at speed 0.5 from 6 gives 5.5, then
            // clamped to the mount limits.
            GameCamera.instance.m_distance -= scroll * Config.CameraZoomSpeed.Value;
            GameCamera.instance.m_distance = Mathf.Clamp(
                GameCamera.instance.m_distance,
                Config.CameraMountMinDistance.Value,
                Config.CameraMountMaxDistance.Value
            );
        }

        // Steps are added once per call with no frame time, so a held key moves faster at higher
        // frame rates.
        float adjustSpeed = Config.CameraAdjustSpeed.Value;
        float rotateSpeed = Config.CameraRotateSpeed.Value;

        // Get modifier state
        bool forwardModActive = Input.GetKey(Config.CameraForwardModifier.Value.MainKey);
        // Only MainKey is read; any modifiers configured on these shortcuts are ignored. Rotate
        // takes precedence over forward.
        bool rotateModActive = Input.GetKey(Config.CameraRotateModifier.Value.MainKey);

        // Handle horizontal adjustments
        if (Input.GetKey(Config.CameraAdjustLeft.Value.MainKey))
        {
            // Holding left and right together cancels out.
            if (rotateModActive)
                s_cameraRotation.y -= rotateSpeed;
            else
                s_cameraOffset += new Vector3(-adjustSpeed, 0, 0);
        }

        if (Input.GetKey(Config.CameraAdjustRight.Value.MainKey))
        {
            if (rotateModActive)
                s_cameraRotation.y += rotateSpeed;
            else
                s_cameraOffset += new Vector3(adjustSpeed, 0, 0);
        }

        // Handle vertical adjustments
        if (Input.GetKey(Config.CameraAdjustUp.Value.MainKey))
        {
            // Up lowers pitch. Unity's positive x rotation pitches downward, so up tilts the view
            // upward.
            if (rotateModActive)
                s_cameraRotation.x -= rotateSpeed;
            else if (forwardModActive)
                s_cameraOffset += new Vector3(0, 0, adjustSpeed);
            else
                s_cameraOffset += new Vector3(0, adjustSpeed, 0);
        }

        if (Input.GetKey(Config.CameraAdjustDown.Value.MainKey))
        {
            if (rotateModActive)
                s_cameraRotation.x += rotateSpeed;
            else if (forwardModActive)
                s_cameraOffset += new Vector3(0, 0, -adjustSpeed);
            else
                s_cameraOffset += new Vector3(0, -adjustSpeed, 0);
        }

        // Reset offset, rotation and zoom to defaults
        if (Config.CameraResetKey.Value.IsDown())
        {
            // Clear any offset
            s_cameraOffset = Vector3.zero;
            s_cameraRotation = Vector2.zero;
            // Reset changes only the live view; saved PlayerPrefs stay until the save key is
            // pressed again.
            GameCamera.instance.m_distance = 6f;
            Player.m_localPlayer?.Message(MessageHud.MessageType.Center, "Camera reset");
        }

        // Save current settings
        if (Config.CameraSaveKey.Value.IsDown())
        {
            // Saved under the current mount's prefab name, so every mount of that prefab shares
            // this view.
            SaveCameraSettings();
            Player.m_localPlayer?.Message(
                MessageHud.MessageType.Center,
                $"Camera saved! Offset: ({s_cameraOffset.x:F2}, {s_cameraOffset.y:F2}, {s_cameraOffset.z:F2}) Rot: ({s_cameraRotation.x:F1}, {s_cameraRotation.y:F1})"
            );
        }

        // Load and apply preset settings (cycle through presets)
        // Presets now control offset AND attach point (bone/root)
        if (Config.CameraPresetKey.Value.IsDown())
        {
            // With no valid presets the key does nothing and shows no message.
            if (s_presets.Count > 0)
            {
                // Cycle to next preset
                s_currentPresetIndex = (s_currentPresetIndex + 1) % s_presets.Count;

                (string name, Vector3 offset, Vector3 rotation, string attachMode, string attachBone) = s_presets[s_currentPresetIndex];
                s_cameraOffset = offset;
                s_cameraRotation = new Vector2(rotation.x, rotation.y);
                // Distance preserved - presets only control position/rotation offset

                // Apply attach point settings
                if (Config.CameraAttachMode is not null)
                    Config.CameraAttachMode.Value = attachMode;
                // Attach mode is always overwritten, so a preset without that field switches back
                // to "Root". These writes change the global config and affect every mount.
                if (Config.CameraAttachBone is not null && !string.IsNullOrEmpty(attachBone))
                    Config.CameraAttachBone.Value = attachBone;

                // Show preset name
                Player.m_localPlayer?.Message(MessageHud.MessageType.Center, $"Camera: {name}");
            }
        }
    }

    /// <summary>
    /// Apply camera offset to GameCamera position.
    /// Called after GameCamera.UpdateCamera() to add our offset.
    /// </summary>
    public static void ApplyCameraOffset()
    {
        // Runs after every UpdateCamera call, active or not. The checks here keep the camera
        // untouched outside mount mode.
        if (!s_isActive || GameCamera.instance == null || Player.m_localPlayer == null)
            return;

        // Apply offset to current position
        if (s_cameraOffset != Vector3.zero)
        {
            // Transform offset from local space to world space using the player's rotation
            var playerTransform = Player.m_localPlayer.transform;
            // The offset is rotated by the local player's transform, not the mount's. Scale is
            // ignored: (1,0,0) moves one unit to the player's right.
            Vector3 worldOffset = playerTransform.TransformDirection(s_cameraOffset);
            GameCamera.instance.transform.position += worldOffset;
        }

        // Apply rotation offset
        if (s_cameraRotation != Vector2.zero)
        {
            // Multiplying on the right applies pitch and yaw in the camera's own local axes.
            GameCamera.instance.transform.rotation *= Quaternion.Euler(s_cameraRotation.x, s_cameraRotation.y, 0);
        }
    }

    /// <summary>
    /// Save current camera settings to player preferences (persistent across sessions).
    /// </summary>
    private static void SaveCameraSettings()
    {
        if (s_currentMount == null || GameCamera.instance == null)
            return;

        string prefabName = global::Utils.GetPrefabName(s_currentMount.gameObject);
        // Keys look like "MountCamera_<prefab>_Zoom" and are shared by all mounts of one prefab.
        string keyPrefix = $"MountCamera_{prefabName}_";

        // Save zoom, offset and rotation
        PlayerPrefs.SetFloat(keyPrefix + "Zoom", GameCamera.instance.m_distance);
        PlayerPrefs.SetFloat(keyPrefix + "OffsetX", s_cameraOffset.x);
        PlayerPrefs.SetFloat(keyPrefix + "OffsetY", s_cameraOffset.y);
        PlayerPrefs.SetFloat(keyPrefix + "OffsetZ", s_cameraOffset.z);
        PlayerPrefs.SetFloat(keyPrefix + "RotX", s_cameraRotation.x);
        PlayerPrefs.SetFloat(keyPrefix + "RotY", s_cameraRotation.y);
        // Flushes to disk immediately instead of waiting for application exit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Load camera settings from player preferences.
    /// If no saved settings exist, offset is zero (default third-person view).
    /// </summary>
    private static void LoadCameraSettings(Character mount)
    {
        string prefabName = global::Utils.GetPrefabName(mount.gameObject);
        string keyPrefix = $"MountCamera_{prefabName}_";

        // Load zoom distance if available
        if (PlayerPrefs.HasKey(keyPrefix + "Zoom") && GameCamera.instance != null)
        {
            float saved = PlayerPrefs.GetFloat(keyPrefix + "Zoom");
            // Clamped on load so limits changed in config since saving still apply.
            GameCamera.instance.m_distance = Mathf.Clamp(
                saved,
                Config.CameraMountMinDistance.Value,
                Config.CameraMountMaxDistance.Value
            );
        }

        // Load offset if saved, otherwise use zero
        if (PlayerPrefs.HasKey(keyPrefix + "OffsetX"))
        {
            s_cameraOffset = new Vector3(
                PlayerPrefs.GetFloat(keyPrefix + "OffsetX", 0f),
                PlayerPrefs.GetFloat(keyPrefix + "OffsetY", 0f),
                PlayerPrefs.GetFloat(keyPrefix + "OffsetZ", 0f)
            );
        }
        else
        {
            // No saved settings - use zero offset
            s_cameraOffset = Vector3.zero;
        }

        // Checked separately from the offset keys, so a save with offsets but no rotation keys
        // loads zero rotation.
        if (PlayerPrefs.HasKey(keyPrefix + "RotX"))
        {
            s_cameraRotation = new Vector2(
                PlayerPrefs.GetFloat(keyPrefix + "RotX", 0f),
                PlayerPrefs.GetFloat(keyPrefix + "RotY", 0f)
            );
        }
        else
        {
            s_cameraRotation = Vector2.zero;
        }
    }

    /// <summary>
    /// Patch to intercept Player.Update() to detect when mounted.
    /// Handles mount camera activation and deactivation.
    /// </summary>
    [HarmonyPatch(typeof(Player), "Update")]
    public static class Player_Update_Patch
    {
        private static void Postfix(Player __instance)
        {
            // Update runs for every Player instance; only the local one may drive the camera.
            if (__instance != Player.m_localPlayer)
                return;

            // Check if we're on a registered mount
            if (IsPlayerMounted(out Character? mount))
            {
                if (!s_isActive && mount != null)
                {
                    Activate(mount);
                }

                // Handle input while mounted
                HandleInput();
            }
            else if (s_isActive)
            {
                // Fires on dismount and whenever the current mount no longer matches a registered
                // prefix.
                Deactivate();
            }
        }
    }

    /// <summary>
    /// Patch to intercept GameCamera.UpdateCamera() to add offset after base calculation.
    /// Applies our position/rotation offset each LateUpdate.
    /// </summary>
    [HarmonyPatch(typeof(GameCamera), "UpdateCamera")]
    public static class GameCamera_UpdateCamera_Patch
    {
        private static void Postfix(GameCamera __instance)
        {
            ApplyCameraOffset();
        }
    }

    /// <summary>
    /// Register chat commands to save presets into config
    /// </summary>
    [HarmonyPatch(typeof(Terminal), "InitTerminal")]
    private static class AddCameraCommands
    {
        private static void Postfix()
        {
            // Save preset command: mm.camera [preset#] [name]
            new Terminal.ConsoleCommand(
                "mm.camera",
                "[preset#] [name] - Save current camera position to preset (1-10). Example: mm.camera 1 Shoulder",
args =>
                {
                    // args[0] is the command itself, so "mm.camera 1 Shoulder" has three
                    // arguments.
                    if (args.Length < 3)
                    {
                        args.Context.AddString($"Usage: mm.camera [preset#] [name]");
                        args.Context.AddString("Example: mm.camera 1 Right Shoulder");
                        args.Context.AddString($"Saves current camera offset to the specified preset slot (1-10)");
                        return;
                    }

                    if (!int.TryParse(args[1], out int presetNum) || presetNum < 1 || presetNum > 10)
                    {
                        args.Context.AddString("Error: Preset number must be between 1 and 10");
                        return;
                    }

                    // Join all remaining args to get full name (handles multi-word names)
                    string presetName = string.Join(" ", args.Args, 2, args.Length - 2);
                    if (string.IsNullOrWhiteSpace(presetName))
                    {
                        args.Context.AddString("Error: Preset name cannot be empty");
                        return;
                    }

                    // Build preset string with current camera offset and rotation
                    // Format: "name,x,y,z,rotX,rotY"
                    string presetValue = FormattableString.Invariant($"{presetName},{s_cameraOffset.x:F2},{s_cameraOffset.y:F2},{s_cameraOffset.z:F2},{s_cameraRotation.x:F1},{s_cameraRotation.y:F1}");

                    // Save to config
                    switch (presetNum)
                    {
                        case 1:
                            Config.CameraPreset1.Value = presetValue;
                            break;
                        case 2:
                            Config.CameraPreset2.Value = presetValue;
                            break;
                        case 3:
                            Config.CameraPreset3.Value = presetValue;
                            break;
                        case 4:
                            Config.CameraPreset4.Value = presetValue;
                            break;
                        case 5:
                            Config.CameraPreset5.Value = presetValue;
                            break;
                        case 6:
                            Config.CameraPreset6.Value = presetValue;
                            break;
                        case 7:
                            Config.CameraPreset7.Value = presetValue;
                            break;
                        case 8:
                            Config.CameraPreset8.Value = presetValue;
                            break;
                        case 9:
                            Config.CameraPreset9.Value = presetValue;
                            break;
                        case 10:
                            Config.CameraPreset10.Value = presetValue;
                            break;
                    }

                    // Reload presets
                    LoadPresets();

                    args.Context.AddString($"Saved preset {presetNum}: \"{presetName}\" Offset: ({s_cameraOffset.x:F2}, {s_cameraOffset.y:F2}, {s_cameraOffset.z:F2}) Rot: ({s_cameraRotation.x:F1}, {s_cameraRotation.y:F1})");
                }
            );

            // List presets command: mm.camera.list
            new Terminal.ConsoleCommand(
                "mm.camera.list",
                "List all configured camera presets",
                args =>
                {
                    args.Context.AddString("Camera Presets:");

                    var presetEntries = new[]
                    {
                        (1, Config.CameraPreset1),
                        (2, Config.CameraPreset2),
                        (3, Config.CameraPreset3),
                        (4, Config.CameraPreset4),
                        (5, Config.CameraPreset5),
                        (6, Config.CameraPreset6),
                        (7, Config.CameraPreset7),
                        (8, Config.CameraPreset8),
                        (9, Config.CameraPreset9),
                        (10, Config.CameraPreset10)
                    };

                    foreach ((int num, ConfigEntry<string> entry) in presetEntries)
                    {
                        // A null entry is listed as empty, matching LoadPresets skipping it.
                        if (entry is not null && !string.IsNullOrWhiteSpace(entry.Value))
                        {
                            args.Context.AddString($"  {num}: {entry.Value}");
                        }
                        else
                        {
                            args.Context.AddString($"  {num}: (empty)");
                        }
                    }

                    args.Context.AddString($"\nCurrent: Offset ({s_cameraOffset.x:F2}, {s_cameraOffset.y:F2}, {s_cameraOffset.z:F2}) Rot ({s_cameraRotation.x:F1}, {s_cameraRotation.y:F1})");
                }
            );

            // Clear preset command: mm.camera.clear [preset#]
            new Terminal.ConsoleCommand(
                "mm.camera.clear",
                "[preset#] - Clear a camera preset (1-10)",
                args =>
                {
                    if (args.Length < 2)
                    {
                        args.Context.AddString("Usage: mm.camera.clear [preset#]");
                        return;
                    }

                    if (!int.TryParse(args[1], out int presetNum) || presetNum < 1 || presetNum > 10)
                    {
                        args.Context.AddString("Error: Preset number must be between 1 and 10");
                        return;
                    }

                    // Clear the preset
                    switch (presetNum)
                    {
                        case 1:
                            // An empty value makes LoadPresets skip the slot, and later presets
                            // move up one list position.
                            Config.CameraPreset1.Value = "";
                            break;
                        case 2:
                            Config.CameraPreset2.Value = "";
                            break;
                        case 3:
                            Config.CameraPreset3.Value = "";
                            break;
                        case 4:
                            Config.CameraPreset4.Value = "";
                            break;
                        case 5:
                            Config.CameraPreset5.Value = "";
                            break;
                        case 6:
                            Config.CameraPreset6.Value = "";
                            break;
                        case 7:
                            Config.CameraPreset7.Value = "";
                            break;
                        case 8:
                            Config.CameraPreset8.Value = "";
                            break;
                        case 9:
                            Config.CameraPreset9.Value = "";
                            break;
                        case 10:
                            Config.CameraPreset10.Value = "";
                            break;
                    }

                    // Reload presets
                    LoadPresets();

                    args.Context.AddString($"Cleared preset {presetNum}");
                }
            );
        }
    }
}

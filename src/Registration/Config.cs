/*
 * Declares the plugin's settings as static BepInEx ConfigEntry objects and binds them all in one
 * pass. RegisterAll must run before any property is read. Until then each property holds null
 * despite its non-nullable type, and RegisterAll returns without binding anything when the
 * plugin's static context is null. Each setting goes through one of two helpers. LocalConfig binds
 * straight into context.Config, while SyncConfig routes through the plugin's own context.config
 * method with synced: true. After binding, each entry's Value property gives the setting's current
 * value.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace MagicalMounts.Registration
{
    using static MagicalMountsPlugin;
    /// <summary>
    /// Holds only static state, so one set of entries exists per process and all callers share it.
    /// The numbered section and key strings passed in RegisterAll, not these property names, are
    /// the names written to the config file.
    /// </summary>
    public static class Config
    {
        #region General Keybinds
        /// <summary>
        /// A field rather than a property, and internal, so code in this assembly can replace the
        /// entry as well as read it. It is bound under the "10 - Tames" section, inside the Mounted
        /// Stances block of RegisterAll, not among the keybinds.
        /// </summary>
        internal static ConfigEntry<bool> Ownership = null!;

        /// <summary>
        /// Only RegisterAll assigns these, through the private setters. The null! initializer
        /// silences nullable warnings but leaves the value null until binding happens.
        /// </summary>
        public static ConfigEntry<KeyboardShortcut> OpenUI { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> SummonMount { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> ToggleSleep { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> FeedKey { get; private set; } = null!;

        #endregion

        #region Camera Keybinds

        /// <summary>
        /// According to the descriptions in RegisterAll, these two modifiers combine with the four
        /// arrow-key entries below. One arrow key then moves, moves forward or back, or rotates the
        /// camera, depending on which modifier is held.
        /// </summary>
        public static ConfigEntry<KeyboardShortcut> CameraForwardModifier { get; private set; } = null!;

        public static ConfigEntry<KeyboardShortcut> CameraRotateModifier { get; private set; } = null!;

        public static ConfigEntry<KeyboardShortcut> CameraAdjustUp { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> CameraAdjustDown { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> CameraAdjustLeft { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> CameraAdjustRight { get; private set; } = null!;

        /// <summary>
        /// The cycle key is described as stepping through camera presets, which are held in the ten
        /// CameraPreset strings below. Reset and save act on the camera for the current mount type.
        /// </summary>
        public static ConfigEntry<KeyboardShortcut> CameraPresetKey { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> CameraResetKey { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> CameraSaveKey { get; private set; } = null!;

        #endregion

        #region Camera Settings

        /// <summary>
        /// There are two zoom ranges, one for on foot and the Mount pair for when mounted. Nothing
        /// here checks that min stays below max. Both pairs default to 1 and 100.
        /// </summary>
        public static ConfigEntry<float> CameraMinDistance { get; private set; } = null!;
        public static ConfigEntry<float> CameraMaxDistance { get; private set; } = null!;

        public static ConfigEntry<float> CameraMountMinDistance { get; private set; } = null!;
        public static ConfigEntry<float> CameraMountMaxDistance { get; private set; } = null!;

        /// <summary>
        /// These are plain floats with no acceptable-value bounds. Defaults are 2 for zoom, 0.02
        /// for arrow-key position steps and 1 for rotation.
        /// </summary>
        public static ConfigEntry<float> CameraZoomSpeed { get; private set; } = null!;
        public static ConfigEntry<float> CameraAdjustSpeed { get; private set; } = null!;
        public static ConfigEntry<float> CameraRotateSpeed { get; private set; } = null!;

        /// <summary>
        /// Stored as strings, not an enum. The description names 'Root' and 'Bone', but no
        /// acceptable-value list is attached, so any text is accepted and interpreting it is left
        /// to whoever reads the entry.
        /// </summary>
        public static ConfigEntry<string> CameraAttachMode { get; private set; } = null!;
        public static ConfigEntry<string> CameraAttachBone { get; private set; } = null!;

        #endregion

        #region Camera Presets

        /// <summary>
        /// Ten fixed slots instead of a list, because each preset must be its own config key. Each
        /// value is a single comma-separated string in the format given in its description.
        /// </summary>
        public static ConfigEntry<string> CameraPreset1 { get; private set; } = null!;
        public static ConfigEntry<string> CameraPreset2 { get; private set; } = null!;
        public static ConfigEntry<string> CameraPreset3 { get; private set; } = null!;
        public static ConfigEntry<string> CameraPreset4 { get; private set; } = null!;
        public static ConfigEntry<string> CameraPreset5 { get; private set; } = null!;
        public static ConfigEntry<string> CameraPreset6 { get; private set; } = null!;
        public static ConfigEntry<string> CameraPreset7 { get; private set; } = null!;
        public static ConfigEntry<string> CameraPreset8 { get; private set; } = null!;
        public static ConfigEntry<string> CameraPreset9 { get; private set; } = null!;
        public static ConfigEntry<string> CameraPreset10 { get; private set; } = null!;

        #endregion

        #region Riding Animations

        /// <summary>
        /// Synced. It chooses between custom riding animations and vanilla ones.
        /// </summary>
        public static ConfigEntry<bool> RidingAnimations { get; private set; } = null!;

        #endregion

        #region Flight Controls

        /// <summary>
        /// The keys are bound locally, so each player picks their own. AscendDescendSpeed is bound
        /// through SyncConfig instead.
        /// </summary>
        public static ConfigEntry<KeyboardShortcut> AscendKey { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> DescendKey { get; private set; } = null!;

        /// <summary>
        /// Vertical speed for flight, defaulting to 15. No bound is attached.
        /// </summary>
        public static ConfigEntry<float> AscendDescendSpeed { get; private set; } = null!;

        #endregion

        #region Misc Controls

        /// <summary>
        /// Mixes synced behavior toggles and distances with local keybinds in one group. The Bind
        /// calls below show which helper each setting uses.
        /// </summary>
        public static ConfigEntry<bool> ProximityLanding { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> AutoRunKey { get; private set; } = null!;

        public static ConfigEntry<KeyboardShortcut> TakeoffKey { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> LandKey { get; private set; } = null!;
        public static ConfigEntry<float> LandingDistance { get; private set; } = null!;

        #endregion

        #region Follow Controls

        /// <summary>
        /// Follow and FlyToGround are synced switches. FollowKey is the only local entry in this
        /// group.
        /// </summary>
        public static ConfigEntry<bool> Follow { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> FollowKey { get; private set; } = null!;
        public static ConfigEntry<bool> FlyToGround { get; private set; } = null!;
        /// <summary>
        /// Range is described as the follow limit for ground creatures and AirRange as the limit
        /// for flying ones. They default to 50 and 100.
        /// </summary>
        public static ConfigEntry<float> Range { get; private set; } = null!;
        public static ConfigEntry<float> AirRange { get; private set; } = null!;

        #endregion

        #region Mounted Stances

        /// <summary>
        /// Bound in the "10 - Tames" section together with Ownership, even though this region is
        /// labelled Mounted Stances.
        /// </summary>
        public static ConfigEntry<float> FollowDistance { get; private set; } = null!;
        public static ConfigEntry<float> PatrolRadius { get; private set; } = null!;

        #endregion

        #region Stamina Controls

        /// <summary>
        /// The two drain switches turn stamina costs on. UsePerAttackValues is described as
        /// switching from the global cost and cooldown here to per-attack values in Attacks.yml.
        /// </summary>
        public static ConfigEntry<bool> JumpStaminaDrain { get; private set; } = null!;
        public static ConfigEntry<bool> AttackStaminaDrain { get; private set; } = null!;
        public static ConfigEntry<bool> UsePerAttackValues { get; private set; } = null!;
        public static ConfigEntry<float> JumpStaminaCost { get; private set; } = null!;
        public static ConfigEntry<float> AttackStaminaCost { get; private set; } = null!;
        public static ConfigEntry<float> AttackCooldown { get; private set; } = null!;

        #endregion

        #region Creature Pins

        /// <summary>
        /// Synced map-pin settings, including a range, an update interval and an icon size
        /// multiplier. None of them has bounds attached.
        /// </summary>
        public static ConfigEntry<bool> Pins { get; private set; } = null!;
        public static ConfigEntry<float> VisibilityRange { get; private set; } = null!;
        public static ConfigEntry<float> UpdateFrequency { get; private set; } = null!;
        public static ConfigEntry<float> IconScale { get; private set; } = null!;

        #endregion

        #region Follow Effects (grouped)

        /// <summary>
        /// Player-side follow effects are toggled separately from creature-side ones. Each toggle
        /// is a bool pair for sound and animation.
        /// </summary>
        public static ConfigEntry<bool> PlayerFollowSound { get; private set; } = null!;
        public static ConfigEntry<bool> PlayerFollowAnimation { get; private set; } = null!;

        /// <summary>
        /// The descriptions make this Creature pair a master switch for the per-species pairs
        /// below. The dependency is not enforced in this class, so it is left to whoever reads the
        /// entries.
        /// </summary>
        public static ConfigEntry<bool> CreatureFollowSound { get; private set; } = null!;
        public static ConfigEntry<bool> CreatureFollowAnimation { get; private set; } = null!;

        public static ConfigEntry<bool> HorseFollowSound { get; private set; } = null!;
        public static ConfigEntry<bool> HorseFollowAnimation { get; private set; } = null!;

        public static ConfigEntry<bool> UndeadHorseFollowSound { get; private set; } = null!;
        public static ConfigEntry<bool> UndeadHorseFollowAnimation { get; private set; } = null!;

        public static ConfigEntry<bool> DeerFollowSound { get; private set; } = null!;
        public static ConfigEntry<bool> DeerFollowAnimation { get; private set; } = null!;

        public static ConfigEntry<bool> WolfFollowSound { get; private set; } = null!;
        public static ConfigEntry<bool> WolfFollowAnimation { get; private set; } = null!;

        public static ConfigEntry<bool> RavenFollowSound { get; private set; } = null!;
        public static ConfigEntry<bool> RavenFollowAnimation { get; private set; } = null!;

        public static ConfigEntry<bool> DragonFollowSound { get; private set; } = null!;
        public static ConfigEntry<bool> DragonFollowAnimation { get; private set; } = null!;

        #endregion

        #region Footstep Effects

        /// <summary>
        /// Bound locally, unlike the follow effects. Each client decides for itself whether
        /// creature footstep sound and visuals play.
        /// </summary>
        public static ConfigEntry<bool> Footstep { get; private set; } = null!;

        #endregion

        #region Cosmic Cell Effect

        /// <summary>
        /// Prefab names kept as plain strings. RegisterAll binds the SFX entries first, so they get
        /// key numbers 01 and 03 and the VFX entries get 02 and 04.
        /// </summary>
        public static ConfigEntry<string> CosmicCellCaptureVFX { get; private set; } = null!;
        public static ConfigEntry<string> CosmicCellCaptureSFX { get; private set; } = null!;
        public static ConfigEntry<string> CosmicCellReleaseVFX { get; private set; } = null!;
        public static ConfigEntry<string> CosmicCellReleaseSFX { get; private set; } = null!;

        #endregion
        
        #region Healing Potions
        
        /// <summary>
        /// These are integer entries. The int literals 100, 60 and 1 in RegisterAll make the
        /// generic SyncConfig infer int. Writing 100f there would infer float and no longer convert
        /// to these ConfigEntry&lt;int&gt; properties.
        /// </summary>
        public static ConfigEntry<int> PotionHealAmount { get; private set; } = null!;
        public static ConfigEntry<int> PotionHealCooldown { get; private set; } = null!;
        public static ConfigEntry<int> PotionDurabilityCost { get; private set; } = null!;
        public static ConfigEntry<string> PotionHealVFX { get; private set; } = null!;
        public static ConfigEntry<string> PotionHealSFX { get; private set; } = null!;
        

        #endregion

        #region Inventory Controls

        /// <summary>
        /// Inventory is a synced on/off switch. InventoryKey is a local keybind.
        /// </summary>
        public static ConfigEntry<bool> Inventory { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> InventoryKey { get; private set; } = null!;

        #endregion

        #region Message Display

        /// <summary>
        /// Local layout values for the custom message display. X and Y are described as offsets
        /// from screen center, with defaults of scale 1, X 0 and Y 350.
        /// </summary>
        public static ConfigEntry<float> MessageScale { get; private set; } = null!;
        public static ConfigEntry<float> MessagePositionX { get; private set; } = null!;
        public static ConfigEntry<float> MessagePositionY { get; private set; } = null!;

        #endregion

        #region Config Helpers

        /// <summary>
        /// Creates a local-only config entry (client-side only, not synced with server)
        /// </summary>
        public static ConfigEntry<T>? LocalConfig<T>(string section, string key, T defaultValue, string description)
        {
            // Returns null when the plugin context is not set. RegisterAll returns before calling
            // this in that case.
            if (context == null) return null;
            // Bind creates the entry with the given default and description. If a value was
            // already saved under the same section and key in the config file, that saved value is
            // used instead of the default.
            return context.Config.Bind(section, key, defaultValue, description);
        }

        /// <summary>
        /// Creates a local-only config entry with ConfigDescription (for more control)
        /// </summary>
        public static ConfigEntry<T>? LocalConfig<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            // Also returns null when the context's Config is null, which the string overload does
            // not check. Taking a ConfigDescription lets a caller attach acceptable-value limits
            // that a plain string description cannot carry.
            if (context == null || context.Config == null) return null;
            return context.Config.Bind(section, key, defaultValue, description);
        }

        /// <summary>
        /// Creates a synced config entry (server-synced, admin-only)
        /// </summary>
        public static ConfigEntry<T>? SyncConfig<T>(string section, string key, T defaultValue, string description)
        {
            // Uses the same null-context guard as LocalConfig.
            if (context == null) return null;
            // Does not call Bind directly. It goes through the plugin's own config method and
            // passes synced: true, with the generic type inferred from defaultValue.
            return context.config(section, key, defaultValue, description, synced: true);
        }

        #endregion

        /// <summary>
        /// Binds every entry in one pass, so call it only once the plugin context exists and before
        /// anything reads the properties. Section and key strings carry two-digit prefixes so their
        /// text order matches the order written here.
        /// </summary>
        public static void RegisterAll(ConfigFile config, string modGuid)
        {
            // Leaves every property at its null initial value. Any later read of Value on one of
            // them would then throw a NullReferenceException.
            if (context == null) return;

            #region General Keybinds

            // Renaming a section or key string makes Bind create a fresh entry at its default. A
            // value a player saved under the old name is then no longer read.
            OpenUI = LocalConfig("02 - General Keybinds", "01 - Open UI", new KeyboardShortcut(KeyCode.F9),
                "Key used to open the mount selection UI");
            SummonMount = LocalConfig("02 - General Keybinds", "02 - Summon Mount", new KeyboardShortcut(KeyCode.F10),
                "Key used to summon the currently selected mount");
            ToggleSleep = LocalConfig("02 - General Keybinds", "03 - Sleep", new KeyboardShortcut(KeyCode.P),
                "Key used to toggle sleep state of tamed creatures");
            FeedKey = LocalConfig("02 - General Keybinds", "04 - Feed Creature", new KeyboardShortcut(KeyCode.F),
                "Key used to feed tamed creatures with food in hotbar");

            #endregion

            #region Camera Keybinds

            // The defaults are LeftShift for forward/back and LeftControl for rotation, paired
            // with the arrow keys bound just after.
            CameraForwardModifier = LocalConfig("03 - Camera Keybinds", "01 - Forward/Back Modifier", new KeyboardShortcut(KeyCode.LeftShift),
                "Hold this key + Up/Down to move camera forward/back");
            CameraRotateModifier = LocalConfig("03 - Camera Keybinds", "02 - Rotate Modifier", new KeyboardShortcut(KeyCode.LeftControl),
                "Hold this key + arrows to rotate camera");
            CameraAdjustUp = LocalConfig("03 - Camera Keybinds", "03 - Adjust Up Key", new KeyboardShortcut(KeyCode.UpArrow),
                "Move camera up, forward, or pitch up");
            CameraAdjustDown = LocalConfig("03 - Camera Keybinds", "04 - Adjust Down Key", new KeyboardShortcut(KeyCode.DownArrow),
                "Move camera down, back, or pitch down");
            CameraAdjustLeft = LocalConfig("03 - Camera Keybinds", "05 - Adjust Left Key", new KeyboardShortcut(KeyCode.LeftArrow),
                "Move camera left or yaw left");
            CameraAdjustRight = LocalConfig("03 - Camera Keybinds", "06 - Adjust Right Key", new KeyboardShortcut(KeyCode.RightArrow),
                "Move camera right or yaw right");
            // Defaults are Backspace to cycle presets, Insert to reset and Home to save.
            CameraPresetKey = LocalConfig("03 - Camera Keybinds", "07 - Preset Cycle Key", new KeyboardShortcut(KeyCode.Backspace),
                "Cycle through camera presets");
            CameraResetKey = LocalConfig("03 - Camera Keybinds", "08 - Reset Key", new KeyboardShortcut(KeyCode.Insert),
                "Reset camera position and zoom to default");
            CameraSaveKey = LocalConfig("03 - Camera Keybinds", "09 - Save Key", new KeyboardShortcut(KeyCode.Home),
                "Save camera settings for this mount type");

            #endregion

            #region Camera Settings

            // The float literals 1f and 100f make these ConfigEntry<float>. A plain 1 here would
            // infer int and not match the property type.
            CameraMinDistance = LocalConfig("04 - Camera Settings", "01 - Min Zoom", 1f,
                "Minimum zoom level for the camera");
            CameraMaxDistance = LocalConfig("04 - Camera Settings", "02 - Max Zoom", 100f,
                "Maximum zoom level for the camera");

            CameraMountMinDistance = LocalConfig("04 - Camera Settings", "03 - Mount Min Zoom", 1f,
                "Minimum zoom level for the camera when mounted");
            CameraMountMaxDistance = LocalConfig("04 - Camera Settings", "04 - Mount Max Zoom", 100f,
                "Maximum zoom level for the camera when mounted");

            CameraZoomSpeed = LocalConfig("04 - Camera Settings", "05 - Zoom Speed", 2f,
                "How fast the camera zooms when scrolling");
            CameraAdjustSpeed = LocalConfig("04 - Camera Settings", "06 - Adjust Speed", 0.02f,
                "How fast the camera position adjusts when using arrow keys");
            CameraRotateSpeed = LocalConfig("04 - Camera Settings", "07 - Rotate Speed", 1f,
                "How fast the camera rotates when using Ctrl + arrow keys");

            // Bound through SyncConfig while the neighbouring camera settings are local. The
            // description allows 'Root' or 'Bone', matching the Mode field of the presets.
            CameraAttachMode = SyncConfig("04 - Camera Settings", "08 - Attach Mode", "Root",
                "Attach mode for mounts: 'Root' or 'Bone'");
            // Defaults to an empty bone name. The description ties this value to 'Bone' mode only.
            CameraAttachBone = SyncConfig("04 - Camera Settings", "09 - Attach Bone", "",
                "Bone name when using 'Bone' mode");

            #endregion

            #region Camera Presets

            // Worked example of the format: "Centered,0,0,0,0,0,0,Root," splits on commas into
            // nine fields. These are name Centered, position 0,0,0, rotation 0,0,0, mode Root, and
            // an empty bone after the trailing comma.
            CameraPreset1 = LocalConfig("05 - Camera Presets", "Preset 01", "Centered,0,0,0,0,0,0,Root,",
                "Camera preset 1 - Format: Name,X,Y,Z,RotX,RotY,RotZ,Mode,Bone");
            CameraPreset2 = LocalConfig("05 - Camera Presets", "Preset 02", "Pushed Back,0,0,-0.5,0,0,0,Root,",
                "Camera preset 2 - Format: Name,X,Y,Z,RotX,RotY,RotZ,Mode,Bone");
            // Right Shoulder offsets X by 0.5 and Z by -0.2, and Left Shoulder mirrors it with X
            // at -0.5. Because the format is comma-separated, a name containing a comma would
            // shift every later field.
            CameraPreset3 = LocalConfig("05 - Camera Presets", "Preset 03", "Right Shoulder,0.5,0,-0.2,0,0,0,Root,",
                "Camera preset 3 - Format: Name,X,Y,Z,RotX,RotY,RotZ,Mode,Bone");
            CameraPreset4 = LocalConfig("05 - Camera Presets", "Preset 04", "Left Shoulder,-0.5,0,-0.2,0,0,0,Root,",
                "Camera preset 4 - Format: Name,X,Y,Z,RotX,RotY,RotZ,Mode,Bone");
            // Slots 5 to 10 default to empty strings. A player can fill them in with the same
            // nine-field format.
            CameraPreset5 = LocalConfig("05 - Camera Presets", "Preset 05", "",
                "Camera preset 5 - Format: Name,X,Y,Z,RotX,RotY,RotZ,Mode,Bone");
            CameraPreset6 = LocalConfig("05 - Camera Presets", "Preset 06", "",
                "Camera preset 6 - Format: Name,X,Y,Z,RotX,RotY,RotZ,Mode,Bone");
            CameraPreset7 = LocalConfig("05 - Camera Presets", "Preset 07", "",
                "Camera preset 7 - Format: Name,X,Y,Z,RotX,RotY,RotZ,Mode,Bone");
            CameraPreset8 = LocalConfig("05 - Camera Presets", "Preset 08", "",
                "Camera preset 8 - Format: Name,X,Y,Z,RotX,RotY,RotZ,Mode,Bone");
            CameraPreset9 = LocalConfig("05 - Camera Presets", "Preset 09", "",
                "Camera preset 9 - Format: Name,X,Y,Z,RotX,RotY,RotZ,Mode,Bone");
            CameraPreset10 = LocalConfig("05 - Camera Presets", "Preset 10", "",
                "Camera preset 10 - Format: Name,X,Y,Z,RotX,RotY,RotZ,Mode,Bone");

            #endregion

            #region Riding Animations

            // Defaults to true, which the description maps to custom animations rather than
            // vanilla ones.
            RidingAnimations = SyncConfig("06 - Riding Animations", "01 - Custom Animations", true,
                "Whether to enable or disable using custom riding animations or vanilla animations");

            #endregion

            #region Flight Controls

            // Space and LeftControl are the defaults. LeftControl is also the default
            // CameraRotateModifier bound above.
            AscendKey = LocalConfig("07 - Flight Controls", "01 - Ascend Key", new KeyboardShortcut(KeyCode.Space),
                "Key to ascend when flying");
            DescendKey = LocalConfig("07 - Flight Controls", "02 - Descend Key", new KeyboardShortcut(KeyCode.LeftControl),
                "Key to descend when flying");

            // Defaults to 15 and has no range attached.
            AscendDescendSpeed = SyncConfig("07 - Flight Controls", "03 - Vertical Speed", 15f,
                "Vertical movement speed when ascending/descending");

            #endregion

            #region Misc Controls

            // Defaults to false. The description says it controls automatic landing when flying
            // close to the ground.
            ProximityLanding = SyncConfig("08 - Misc Controls", "01 - Proximity Landing", false,
                "Whether to enable or disable if the creature should automatically land when flying close to the ground");
            AutoRunKey = LocalConfig("08 - Misc Controls", "02 - AutoRun Key", new KeyboardShortcut(KeyCode.R),
                "Key to toggle autorun mode");

            // Takeoff defaults to F, the same default as FeedKey, and landing defaults to G.
            TakeoffKey = LocalConfig("08 - Misc Controls", "03 - Takeoff Key", new KeyboardShortcut(KeyCode.F),
                "Key to start flying");
            LandKey = LocalConfig("08 - Misc Controls", "04 - Land Key", new KeyboardShortcut(KeyCode.G),
                "Key to land");
            // Defaults to 2.5. It is described as the height above ground that triggers landing.
            LandingDistance = SyncConfig("08 - Misc Controls", "05 - Landing Distance", 2.5f,
                "Distance from ground to trigger landing");

            #endregion

            #region Follow Controls

            // Both switches default to true. FlyToGround is described as making flying creatures
            // land while following.
            Follow = SyncConfig("09 - Follow Controls", "01 - Follow", true,
                "Whether to enable or disable the creature follow system");
            FlyToGround = SyncConfig("09 - Follow Controls", "02 - Fly To Ground", true,
                "Whether to enable or disable if flying creatures land when following the player");
            FollowKey = LocalConfig("09 - Follow Controls", "03 - Follow Key", new KeyboardShortcut(KeyCode.V),
                "Key to toggle creature follow mode");
            // Ground range defaults to 50 and air range to 100. These are separate entries, so
            // changing one does not move the other.
            Range = SyncConfig("09 - Follow Controls", "04 - Follow Range", 50f,
                "Max follow distance for ground creatures");
            AirRange = SyncConfig("09 - Follow Controls", "05 - Air Follow Range", 100f,
                "Max follow distance for flying creatures");

            #endregion

            #region Mounted Stances

            // Assigned to the internal field declared under General Keybinds. It defaults to off.
            Ownership = SyncConfig("10 - Tames", "01 - Ownership System", false,
                "Whether to enable or disable the creature ownership system");

            // Defaults are 5 for follow distance and 20 for patrol radius, both synced.
            FollowDistance = SyncConfig("10 - Tames", "02 - Follow Distance", 5f,
                "Distance creatures maintain when following");
            PatrolRadius = SyncConfig("10 - Tames", "03 - Patrol Radius", 20f,
                "Patrol radius around patrol point");

            #endregion

            #region Stamina Controls

            // Both drains default to off. The costs bound below, 10 per jump and 20 per attack,
            // are described as the amounts drained when drain is on.
            JumpStaminaDrain = SyncConfig("11 - Stamina", "01 - Jumping Drains Stamina", false,
                "Whether to enable or disable stamina drain when jumping");
            AttackStaminaDrain = SyncConfig("11 - Stamina", "02 - Attacking Drains Stamina", false,
                "Whether to enable or disable stamina drain when attacking");
            // Defaults to false. The description selects the global values below over the
            // per-attack values in Attacks.yml.
            UsePerAttackValues = SyncConfig("11 - Stamina", "03 - Use Per-Attack Values", false,
                "Whether to enable or disable if all attacks should use global values or per-attack values defined in Attacks.yml");
            JumpStaminaCost = SyncConfig("11 - Stamina", "04 - Jump Stamina Cost", 10f,
                "Amount of stamina drained per jump");
            AttackStaminaCost = SyncConfig("11 - Stamina", "05 - Attack Stamina Cost", 20f,
                "Global stamina cost per attack");
            AttackCooldown = SyncConfig("11 - Stamina", "06 - Attack Cooldown", 1f,
                "Global cooldown between attacks");

            #endregion

            #region Creature Pins

            // Pins default to off, with a visibility range of 50 by default.
            Pins = SyncConfig("12 - Pins", "01 - Creature Pins", false,
                "Whether to enable or disable map pins for tamed creatures");
            VisibilityRange = SyncConfig("12 - Pins", "02 - Visibility Range", 50f,
                "Maximum distance at which creature pins are visible on the map");
            // Defaults to 0.5 and is described as how often pins update. No unit is given here.
            UpdateFrequency = SyncConfig("12 - Pins", "03 - Update Frequency", 0.5f,
                "How often creature pins update their position");
            IconScale = SyncConfig("12 - Pins", "04 - Icon Scale", 1f,
                "Size multiplier for creature map icons");

            #endregion

            #region Follow Effects

            // Both player-side follow effects default to on.
            PlayerFollowSound = SyncConfig("13 - Follow Effects", "01 - Player Follow Sound", true,
                "Whether to enable or disable player sound effect when follow command is used");
            PlayerFollowAnimation = SyncConfig("13 - Follow Effects", "02 - Player Follow Animation", true,
                "Whether to enable or disable player animation when follow command is used");

            // The master toggles default to on. Their descriptions say the species pairs below
            // have no effect while these are off.
            CreatureFollowSound = SyncConfig("13 - Follow Effects", "03 - Creature Follow Sound", true,
                "Whether to enable or disable master toggle for all creature follow sounds (must be enabled for creature-specific settings to work)");
            CreatureFollowAnimation = SyncConfig("13 - Follow Effects", "04 - Creature Follow Animation", true,
                "Whether to enable or disable master toggle for all creature follow animations (must be enabled for creature-specific settings to work)");

            // Every species pair defaults to on, and each description notes it requires the master
            // toggle.
            HorseFollowSound = SyncConfig("13 - Follow Effects", "05 - Horse Sound", true,
                "Whether to enable or disable follow sound for horses (requires master toggle)");
            HorseFollowAnimation = SyncConfig("13 - Follow Effects", "06 - Horse Animation", true,
                "Whether to enable or disable follow animation for horses (requires master toggle)");

            UndeadHorseFollowSound = SyncConfig("13 - Follow Effects", "07 - Undead Horse Sound", true,
                "Whether to enable or disable follow sound for undead horses (requires master toggle)");
            UndeadHorseFollowAnimation = SyncConfig("13 - Follow Effects", "08 - Undead Horse Animation", true,
                "Whether to enable or disable follow animation for undead horses (requires master toggle)");

            DeerFollowSound = SyncConfig("13 - Follow Effects", "09 - Deer Sound", true,
                "Whether to enable or disable follow sound for deer (requires master toggle)");
            DeerFollowAnimation = SyncConfig("13 - Follow Effects", "10 - Deer Animation", true,
                "Whether to enable or disable follow animation for deer (requires master toggle)");

            WolfFollowSound = SyncConfig("13 - Follow Effects", "11 - Wolf Sound", true,
                "Whether to enable or disable follow sound for wolves (requires master toggle)");
            WolfFollowAnimation = SyncConfig("13 - Follow Effects", "12 - Wolf Animation", true,
                "Whether to enable or disable follow animation for wolves (requires master toggle)");

            RavenFollowSound = SyncConfig("13 - Follow Effects", "13 - Raven Sound", true,
                "Whether to enable or disable follow sound for ravens (requires master toggle)");
            RavenFollowAnimation = SyncConfig("13 - Follow Effects", "14 - Raven Animation", true,
                "Whether to enable or disable follow animation for ravens (requires master toggle)");

            DragonFollowSound = SyncConfig("13 - Follow Effects", "15 - Dragon Sound", true,
                "Whether to enable or disable follow sound for dragons (requires master toggle)");
            DragonFollowAnimation = SyncConfig("13 - Follow Effects", "16 - Dragon Animation", true,
                "Whether to enable or disable follow animation for dragons (requires master toggle)");

            #endregion

            #region Footstep Effects

            // A single local toggle covers both sound and visual footstep effects.
            Footstep = LocalConfig("14 - Footstep Effects", "01 - Footstep SFX/VFX", true,
                "Whether to enable or disable sound and visual effects for creature footsteps");

            #endregion

            #region Cosmic Cell Effect

            // Plain prefab-name strings, so nothing here checks that a prefab with that name
            // exists.
            CosmicCellCaptureSFX = SyncConfig("15 - Cosmic Cell Effects", "01 - Capture SFX", "sfx_lootspawn",
                "SFX prefab name when capturing a creature");
            CosmicCellCaptureVFX = SyncConfig("15 - Cosmic Cell Effects", "02 - Capture VFX", "vfx_corpse_destruction_small",
                "VFX prefab name when capturing a creature");
            CosmicCellReleaseSFX = SyncConfig("15 - Cosmic Cell Effects", "03 - Release SFX", "sfx_spawn",
                "SFX prefab name when releasing a creature");
            CosmicCellReleaseVFX = SyncConfig("15 - Cosmic Cell Effects", "04 - Release VFX", "vfx_spawn",
                "VFX prefab name when releasing a creature");

            #endregion
            
            #region Healing Potions
            
            // Defaults are a heal amount of 100, a cooldown of 60 and a durability cost of 1, all
            // ints. No unit is given for the cooldown.
            PotionHealAmount = SyncConfig("16 - Healing Potion", "01 - Heal Amount", 100,
                "Amount of health restored when using a healing potion");
            PotionHealCooldown = SyncConfig("16 - Healing Potion", "02 - Heal Cooldown", 60,
                "Cooldown between healing potion uses");
            PotionDurabilityCost = SyncConfig("16 - Healing Potion", "03 - Durability Cost", 1,
                "Durability cost per healing potion use");
            // Heal SFX defaults to an empty string, while Heal VFX defaults to a prefab name.
            PotionHealSFX = SyncConfig("16 - Healing Potion", "04 - Heal SFX", "",
                "SFX prefab name when healing a creature");
            PotionHealVFX = SyncConfig("16 - Healing Potion", "05 - Heal VFX", "fx_creature_tamed",
                "VFX prefab name when healing a creature");
            
            #endregion

            #region Inventory Controls

            // Defaults to true, which enables the mount inventory system.
            Inventory = SyncConfig("17 - Inventory", "01 - Inventory", true,
                "Whether to enable or disable the inventory system for tamed mounts");
            // Defaults to LeftAlt and is bound locally, so each player chooses their own key.
            InventoryKey = LocalConfig("17 - Inventory", "02 - Inventory Key", new KeyboardShortcut(KeyCode.LeftAlt),
                "Key used to open the inventory of a tamed mount");
            #endregion

            #region Message Display

            // The defaults of scale 1 and offsets 0 and 350 place the message display relative to
            // screen center.
            MessageScale = LocalConfig("18 - Message Display", "01 - Scale", 1f,
                "Scale of the custom message display");
            MessagePositionX = LocalConfig("18 - Message Display", "02 - Position X", 0f,
                "Horizontal offset of the message display from center");
            MessagePositionY = LocalConfig("18 - Message Display", "03 - Position Y", 350f,
                "Vertical offset of the message display from center");

            #endregion
        }
    }
}

/*
 * Registers every mount with the mount manager and with the YAML mount configuration store, in two
 * flows. RegisterAll builds forty custom mounts from the asset bundle through
 * RegisterPrefabForFly. It then copies each prefab's stats into a MountConfig with
 * ExtractMountConfig and registers that config under the prefab object's name.
 * RegisterVanillaCreatures works from prefabs already loaded in ZNetScene: RegisterVanillaMount
 * builds each mount, fills the shared static lookups, derives missing stats and registers the
 * config under the creature name, after which the store is finalized, saved and reloaded.
 * RefreshConfigsFromPrefabs later walks every registered mount and uses MergeConfigs to fill only
 * the null fields of an existing config from current prefab values, then saves.
 */
using MagicalMounts.YAML;
using System.Collections.Generic;
using UnityEngine;
using MountManager = MagicalMounts.Core.MountManager;

namespace MagicalMounts.Registration
{
    /// <summary>
    /// Holds no state of its own: everything it writes lives in static collections on
    /// MountManager.Mount and in the YAML store. Calling a registration method a second time
    /// therefore repeats its writes unless that method has its own guard.
    /// </summary>
    public static class Mount
    {
        /// <summary>
        /// Builds one bundle-backed mount and records its summon item, book item and effects in the
        /// static lookups, keyed by the prefab string. The mount type is set as passed, so this
        /// path serves Land and Flying mounts alike. Combat and void use are always switched on
        /// here. Both item GameObjects are dereferenced for their name, so a null item throws
        /// before any of the lookups below are written. RegisterAll hands the returned mount on to
        /// config extraction.
        /// </summary>
        private static MountManager.Mount RegisterPrefabForFly
       (
           string bundleName,
           MountManager.MountType type,
           string prefab,
           GameObject itemToSpawn,
           GameObject itemForBook,
           GameObject sfxEffect,
           GameObject fxEffect,
           string attach,
           string name,
           string description,
           float iconMultiplier,
           string category,
           string ridingAnimation = "attach_lox")
        {
            // The book item's name goes both to the constructor and to AddToBookItem, and "assets"
            // is the constructor's last argument. ridingAnimation falls back to "attach_lox" when
            // the caller omits it, as every call in RegisterAll does.
            var mount = new MountManager.Mount(bundleName, prefab, name, description, iconMultiplier, category, itemForBook.name, "assets")
            {
                Type = type,
                SummonItem = itemToSpawn.name,
                AddToBookItem = itemForBook.name,
                FXEffect = fxEffect,
                SFXEffect = sfxEffect,
                AttachmentPoint = attach,
                RidingAnimation = ridingAnimation,
                UseInCombat = true,
                UseInVoid = true
            };
            // These three lookups share the prefab string as key. For "mm_wolf_star_mount" they
            // map to the star wolf book item's name, its summon item's name and the shared wolf FX
            // effect. Unlike the AttachmentPointNames and MountPrefabs writes in
            // RegisterVanillaMount, these Add calls carry no containment check.
            MountManager.Mount.MountItems.Add(prefab, itemForBook.name);
            MountManager.Mount.MountItems_UseDirectly.Add(prefab, itemToSpawn.name);
            MountManager.Mount.AllRegisteredMountFXEffects.Add(prefab, fxEffect);
            // FX is recorded unconditionally, even when null, but an SFX entry exists only for a
            // non-null sound effect. Readers of AllRegisteredMountSFXEffects must therefore expect
            // missing keys.
            if (sfxEffect != null)
            {
                MountManager.Mount.AllRegisteredMountSFXEffects.Add(prefab, sfxEffect);
            }
            return mount;
        }

        /// <summary>
        /// Registers the forty bundle mounts in a fixed order, one local per mount, then passes all
        /// of them to RegisterMountsWithYaml in a single call. bundleName is forwarded unchanged to
        /// every mount constructor. Effects are shared per family: horses, unicorns and pegasi use
        /// the horse pair, while undead, deer, wolves, ravens and dragons each use their own.
        /// </summary>
        public static void RegisterAll(string bundleName)
        {
            // Assigned before the first mount is constructed, so anything that reads this flag
            // during the constructions below already sees false.
            MountManager.Mount.ConfigurationEnabled = false;
            // Each call passes, in order: bundle name, mount type, prefab string, summon item
            // prefab, book item prefab, SFX, FX, attachment point, display name, description, icon
            // multiplier and category. This one, for example, yields a Land mount under prefab
            // "mm_horse_white_mount" in category "Horses".
            var Horse_White = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_horse_white_mount", Item.HorseWhiteSummon.Prefab, Item.HorseWhiteBook.Prefab, Effect.HorseMountSFXEffect, Effect.HorseMountFXEffect, "attachpoint", "White Horse Summon", "Summon a white horse!", 1f, "Horses");
            var Horse_Black = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_horse_black_mount", Item.HorseBlackSummon.Prefab, Item.HorseBlackBook.Prefab, Effect.HorseMountSFXEffect, Effect.HorseMountFXEffect, "attachpoint", "Black Horse Summon", "Summon a black horse!", 1f, "Horses");
            var Horse_Gray = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_horse_gray_mount", Item.HorseGraySummon.Prefab, Item.HorseGrayBook.Prefab, Effect.HorseMountSFXEffect, Effect.HorseMountFXEffect, "attachpoint", "Gray Horse Summon", "Summon a gray horse!", 1f, "Horses");
            var Horse_Brown = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_horse_brown_mount", Item.HorseBrownSummon.Prefab, Item.HorseBrownBook.Prefab, Effect.HorseMountSFXEffect, Effect.HorseMountFXEffect, "attachpoint", "Brown Horse Summon", "Summon a brown horse!", 1f, "Horses");
            var Horse_Palomino = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_horse_palomino_mount", Item.HorsePalominoSummon.Prefab, Item.HorsePalominoBook.Prefab, Effect.HorseMountSFXEffect, Effect.HorseMountFXEffect, "attachpoint", "Palomino Horse Summon", "Summon a palomino horse!", 1f, "Horses");
            var Horse_Cosmic = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_horse_cosmic_mount", Item.HorseCosmicSummon.Prefab, Item.HorseCosmicBook.Prefab, Effect.HorseMountSFXEffect, Effect.HorseMountFXEffect, "attachpoint", "Cosmic Horse Summon", "Summon a cosmic horse!", 1f, "Horses");
            // Unicorns and pegasi also go in the "Horses" category with the horse effects, and the
            // pegasi are registered with MountType.Land like the rest of this group.
            var Unicorn_White = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_unicorn_white_mount", Item.UnicornWhiteSummon.Prefab, Item.UnicornWhiteBook.Prefab, Effect.HorseMountSFXEffect, Effect.HorseMountFXEffect, "attachpoint", "White Unicorn Summon", "Summon a white unicorn!", 1f, "Horses");
            var Unicorn_Black = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_unicorn_black_mount", Item.UnicornBlackSummon.Prefab, Item.UnicornBlackBook.Prefab, Effect.HorseMountSFXEffect, Effect.HorseMountFXEffect, "attachpoint", "Black Unicorn Summon", "Summon a black unicorn!", 1f, "Horses");
            var Pegasus_White = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_pegasus_white_mount", Item.PegasusWhiteSummon.Prefab, Item.PegasusWhiteBook.Prefab, Effect.HorseMountSFXEffect, Effect.HorseMountFXEffect, "attachpoint", "White Pegasus Summon", "Summon a white pegasus!", 1f, "Horses");
            var Pegasus_Black = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_pegasus_black_mount", Item.PegasusBlackSummon.Prefab, Item.PegasusBlackBook.Prefab, Effect.HorseMountSFXEffect, Effect.HorseMountFXEffect, "attachpoint", "Black Pegasus Summon", "Summon a black pegasus!", 1f, "Horses");
            // The undead mounts form the "Undead" category and switch to the undead SFX/FX pair.
            var Undead_Fire = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_undead_fire_mount", Item.UndeadFireSummon.Prefab, Item.UndeadFireBook.Prefab, Effect.UndeadMountSFXEffect, Effect.UndeadMountFXEffect, "attachpoint", "Fire Undead Summon", "Summon a fire undead horse!", 1f, "Undead");
            var Undead_Ice = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_undead_ice_mount", Item.UndeadIceSummon.Prefab, Item.UndeadIceBook.Prefab, Effect.UndeadMountSFXEffect, Effect.UndeadMountFXEffect, "attachpoint", "Ice Undead Summon", "Summon a ice undead horse!", 1f, "Undead");
            var Undead_Toxic = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_undead_toxic_mount", Item.UndeadToxicSummon.Prefab, Item.UndeadToxicBook.Prefab, Effect.UndeadMountSFXEffect, Effect.UndeadMountFXEffect, "attachpoint", "Toxic Undead Summon", "Summon a toxic undead horse!", 1f, "Undead");
            var Undead_Rotten = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_undead_rotten_mount", Item.UndeadRottenSummon.Prefab, Item.UndeadRottenBook.Prefab, Effect.UndeadMountSFXEffect, Effect.UndeadMountFXEffect, "attachpoint", "Rotten Undead Summon", "Summon a rotten undead horse!", 1f, "Undead");
            var Undead_Cosmic = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_undead_cosmic_mount", Item.UndeadCosmicSummon.Prefab, Item.UndeadCosmicBook.Prefab, Effect.UndeadMountSFXEffect, Effect.UndeadMountFXEffect, "attachpoint", "Cosmic Undead Summon", "Summon a cosmic undead horse!", 1f, "Undead");
            // All deer, including the three magic variants and the cosmic one, share the deer
            // effects and the "Deers" category.
            var Deer_White = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_deer_white_mount", Item.DeerWhiteSummon.Prefab, Item.DeerWhiteBook.Prefab, Effect.DeerMountSFXEffect, Effect.DeerMountFXEffect, "attachpoint", "White Deer Summon", "Summon a white deer!", 1f, "Deers");
            var Deer_Black = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_deer_black_mount", Item.DeerBlackSummon.Prefab, Item.DeerBlackBook.Prefab, Effect.DeerMountSFXEffect, Effect.DeerMountFXEffect, "attachpoint", "Black Deer Summon", "Summon a black deer!", 1f, "Deers");
            var Deer_Red = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_deer_red_mount", Item.DeerRedSummon.Prefab, Item.DeerRedBook.Prefab, Effect.DeerMountSFXEffect, Effect.DeerMountFXEffect, "attachpoint", "Red Deer Summon", "Summon a red deer!", 1f, "Deers");
            var Deer_Brown = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_deer_brown_mount", Item.DeerBrownSummon.Prefab, Item.DeerBrownBook.Prefab, Effect.DeerMountSFXEffect, Effect.DeerMountFXEffect, "attachpoint", "Brown Deer Summon", "Summon a brown deer!", 1f, "Deers");
            var DeerMagic_White = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_deer_white_magic_mount", Item.DeerWhiteMagicSummon.Prefab, Item.DeerWhiteMagicBook.Prefab, Effect.DeerMountSFXEffect, Effect.DeerMountFXEffect, "attachpoint", "White Magic Deer Summon", "Summon a white magic deer!", 1f, "Deers");
            var DeerMagic_Black = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_deer_black_magic_mount", Item.DeerBlackMagicSummon.Prefab, Item.DeerBlackMagicBook.Prefab, Effect.DeerMountSFXEffect, Effect.DeerMountFXEffect, "attachpoint", "Black Magic Deer Summon", "Summon a black magic deer!", 1f, "Deers");
            var DeerMagic_Red = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_deer_red_magic_mount", Item.DeerRedMagicSummon.Prefab, Item.DeerRedMagicBook.Prefab, Effect.DeerMountSFXEffect, Effect.DeerMountFXEffect, "attachpoint", "Red Magic Deer Summon", "Summon a red magic deer!", 1f, "Deers");
            var Deer_Cosmic = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_deer_cosmic_mount", Item.DeerCosmicSummon.Prefab, Item.DeerCosmicBook.Prefab, Effect.DeerMountSFXEffect, Effect.DeerMountFXEffect, "attachpoint", "Cosmic Deer Summon", "Summon a cosmic deer!", 1f, "Deers");
            // Wolves share the wolf effect pair and the "Wolves" category, all as Land mounts.
            var Wolf_White = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_wolf_white_mount", Item.WolfWhiteSummon.Prefab, Item.WolfWhiteBook.Prefab, Effect.WolfMountSFXEffect, Effect.WolfMountFXEffect, "attachpoint", "White Wolf Summon", "Summon a white wolf!", 1f, "Wolves");
            var Wolf_Black = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_wolf_black_mount", Item.WolfBlackSummon.Prefab, Item.WolfBlackBook.Prefab, Effect.WolfMountSFXEffect, Effect.WolfMountFXEffect, "attachpoint", "Black Wolf Summon", "Summon a black wolf!", 1f, "Wolves");
            var Wolf_Gray = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_wolf_gray_mount", Item.WolfGraySummon.Prefab, Item.WolfGrayBook.Prefab, Effect.WolfMountSFXEffect, Effect.WolfMountFXEffect, "attachpoint", "Gray Wolf Summon", "Summon a gray wolf!", 1f, "Wolves");
            var Wolf_Timber = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_wolf_timber_mount", Item.WolfTimberSummon.Prefab, Item.WolfTimberBook.Prefab, Effect.WolfMountSFXEffect, Effect.WolfMountFXEffect, "attachpoint", "Timber Wolf Summon", "Summon a timber wolf!", 1f, "Wolves");
            var Wolf_Star = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_wolf_star_mount", Item.WolfStarSummon.Prefab, Item.WolfStarBook.Prefab, Effect.WolfMountSFXEffect, Effect.WolfMountFXEffect, "attachpoint", "Star Wolf Summon", "Summon a star wolf!", 1f, "Wolves");
            var Wolf_Cosmic = RegisterPrefabForFly(bundleName, MountManager.MountType.Land, "mm_wolf_cosmic_mount", Item.WolfCosmicSummon.Prefab, Item.WolfCosmicBook.Prefab, Effect.WolfMountSFXEffect, Effect.WolfMountFXEffect, "attachpoint", "Cosmic Wolf Summon", "Summon a cosmic wolf!", 1f, "Wolves");
            // The ravens, and the dragons after them, are the only mounts in this method
            // registered with MountType.Flying. The names of their prefab objects are what
            // ExtractMountConfig later passes to Flight.GetConfig.
            var Raven_White = RegisterPrefabForFly(bundleName, MountManager.MountType.Flying, "mm_raven_white_mount", Item.RavenWhiteSummon.Prefab, Item.RavenWhiteBook.Prefab, Effect.RavenMountSFXEffect, Effect.RavenMountFXEffect, "attachpoint", "White Raven Summon", "Summon a white raven!", 1f, "Ravens");
            var Raven_Black = RegisterPrefabForFly(bundleName, MountManager.MountType.Flying, "mm_raven_black_mount", Item.RavenBlackSummon.Prefab, Item.RavenBlackBook.Prefab, Effect.RavenMountSFXEffect, Effect.RavenMountFXEffect, "attachpoint", "Black Raven Summon", "Summon a black raven!", 1f, "Ravens");
            var Raven_Gray = RegisterPrefabForFly(bundleName, MountManager.MountType.Flying, "mm_raven_gray_mount", Item.RavenGraySummon.Prefab, Item.RavenGrayBook.Prefab, Effect.RavenMountSFXEffect, Effect.RavenMountFXEffect, "attachpoint", "Gray Raven Summon", "Summon a gray raven!", 1f, "Ravens");
            var Raven_BlackWhite = RegisterPrefabForFly(bundleName, MountManager.MountType.Flying, "mm_raven_blackwhite_mount", Item.RavenBlackWhiteSummon.Prefab, Item.RavenBlackWhiteBook.Prefab, Effect.RavenMountSFXEffect, Effect.RavenMountFXEffect, "attachpoint", "BlackWhite Raven Summon", "Summon a blackwhite raven!", 1f, "Ravens");
            var Raven_BlackYellow = RegisterPrefabForFly(bundleName, MountManager.MountType.Flying, "mm_raven_blackyellow_mount", Item.RavenBlackYellowSummon.Prefab, Item.RavenBlackYellowBook.Prefab, Effect.RavenMountSFXEffect, Effect.RavenMountFXEffect, "attachpoint", "BlackYellow Raven Summon", "Summon a blackyellow raven!", 1f, "Ravens");
            var Raven_Cosmic = RegisterPrefabForFly(bundleName, MountManager.MountType.Flying, "mm_raven_cosmic_mount", Item.RavenCosmicSummon.Prefab, Item.RavenCosmicBook.Prefab, Effect.RavenMountSFXEffect, Effect.RavenMountFXEffect, "attachpoint", "Cosmic Raven Summon", "Summon a cosmic raven!", 1f, "Ravens");
            // Dragons use the dragon effects and the "Dragons" category. Dragon_Cosmic is the last
            // of the forty mounts.
            var Dragon_Red = RegisterPrefabForFly(bundleName, MountManager.MountType.Flying, "mm_dragon_red_mount", Item.DragonRedSummon.Prefab, Item.DragonRedBook.Prefab, Effect.DragonMountSFXEffect, Effect.DragonMountFXEffect, "attachpoint", "Red Dragon Summon", "Summon a red dragon!", 1f, "Dragons");
            var Dragon_Black = RegisterPrefabForFly(bundleName, MountManager.MountType.Flying, "mm_dragon_black_mount", Item.DragonBlackSummon.Prefab, Item.DragonBlackBook.Prefab, Effect.DragonMountSFXEffect, Effect.DragonMountFXEffect, "attachpoint", "Black Dragon Summon", "Summon a black dragon!", 1f, "Dragons");
            var Dragon_Green = RegisterPrefabForFly(bundleName, MountManager.MountType.Flying, "mm_dragon_green_mount", Item.DragonGreenSummon.Prefab, Item.DragonGreenBook.Prefab, Effect.DragonMountSFXEffect, Effect.DragonMountFXEffect, "attachpoint", "Green Dragon Summon", "Summon a green dragon!", 1f, "Dragons");
            var Dragon_Brown = RegisterPrefabForFly(bundleName, MountManager.MountType.Flying, "mm_dragon_brown_mount", Item.DragonBrownSummon.Prefab, Item.DragonBrownBook.Prefab, Effect.DragonMountSFXEffect, Effect.DragonMountFXEffect, "attachpoint", "Brown Dragon Summon", "Summon a brown dragon!", 1f, "Dragons");
            var Dragon_Cosmic = RegisterPrefabForFly(bundleName, MountManager.MountType.Flying, "mm_dragon_cosmic_mount", Item.DragonCosmicSummon.Prefab, Item.DragonCosmicBook.Prefab, Effect.DragonMountSFXEffect, Effect.DragonMountFXEffect, "attachpoint", "Cosmic Dragon Summon", "Summon a cosmic dragon!", 1f, "Dragons");

            // The argument order matches the registration order above, and RegisterMountsWithYaml
            // handles the mounts in that order. A mount registered above but left out of this list
            // gets lookup entries but no YAML config.
            RegisterMountsWithYaml(
                Horse_White, Horse_Black, Horse_Gray, Horse_Brown, Horse_Palomino, Horse_Cosmic,
                Unicorn_White, Unicorn_Black,
                Pegasus_White, Pegasus_Black,
                Undead_Fire, Undead_Ice, Undead_Toxic, Undead_Rotten, Undead_Cosmic,
                Deer_White, Deer_Black, Deer_Red, Deer_Brown, DeerMagic_White, DeerMagic_Black, DeerMagic_Red, Deer_Cosmic,
                Wolf_White, Wolf_Black, Wolf_Gray, Wolf_Timber, Wolf_Star, Wolf_Cosmic,
                Raven_White, Raven_Black, Raven_Gray, Raven_BlackWhite, Raven_BlackYellow, Raven_Cosmic,
                Dragon_Red, Dragon_Black, Dragon_Green, Dragon_Brown, Dragon_Cosmic
            );
        }

        /// <summary>
        /// Turns each mount into a YAML config keyed by the name of its prefab object, not by the
        /// prefab string given at registration. Mounts whose Prefab is null are still extracted,
        /// but they are not registered.
        /// </summary>
        private static void RegisterMountsWithYaml(params MountManager.Mount[] mounts)
        {
            foreach (var mount in mounts)
            {
                // ExtractMountConfig handles a null Prefab through its null-conditional lookups,
                // so this call runs for every mount, including those the next check skips.
                var config = ExtractMountConfig(mount);
                // The prefab object's name is the registration key, so a mount without a prefab
                // gets lookup entries from RegisterPrefabForFly but no YAML config.
                if (mount.Prefab != null)
                    YAML.Mount.RegisterMount(mount.Prefab.name, config);
            }
        }

        /// <summary>
        /// Reads a MountConfig from the mount's prefab components and from the flight table, then
        /// stamps fixed defaults. Each stat group is copied only when its source component exists,
        /// so a missing component leaves those fields null. There are two exceptions: the four
        /// tolerate flags fall back to false, and DamageModifiers is always a dictionary, possibly
        /// empty. RegisterMountsWithYaml uses the result as the initial config, while
        /// RefreshConfigsFromPrefabs uses it only to fill gaps.
        /// </summary>
        private static YAML.MountConfig ExtractMountConfig(MountManager.Mount mount)
        {
            var config = new YAML.MountConfig();
            // With a null Prefab all three lookups yield null, and every component-guarded block
            // below is skipped.
            var humanoid = mount.Prefab?.GetComponent<Humanoid>();
            var character = mount.Prefab?.GetComponent<Character>();
            // Passing true includes inactive children, so a saddle object that is disabled in the
            // prefab is still found.
            var sadle = mount.Prefab?.GetComponentInChildren<Sadle>(true);

            if (humanoid != null)
            {
                // Health is read through the Humanoid component. A prefab with only a Character
                // therefore leaves Health null here, even though the Character block below fills
                // its movement stats.
                config.Health = humanoid.m_health;
            }
            if (sadle != null)
            {
                // Stamina and both regeneration rates come only from the saddle and stay null
                // without one. RegisterVanillaMount, by contrast, derives them from health.
                config.Stamina = sadle.m_maxStamina;
                config.StaminaRegen = sadle.m_staminaRegen;
                config.StaminaRegenHungry = sadle.m_staminaRegenHungry;
            }
            if (character != null)
            {
                // Movement, jump, swim and fly values are copied exactly as stored on the prefab's
                // Character, with no rescaling.
                config.Speed = character.m_speed;
                config.WalkSpeed = character.m_walkSpeed;
                config.RunSpeed = character.m_runSpeed;
                config.CrouchSpeed = character.m_crouchSpeed;
                config.TurnSpeed = character.m_turnSpeed;
                config.RunTurnSpeed = character.m_runTurnSpeed;
                config.Acceleration = character.m_acceleration;
                config.JumpForce = character.m_jumpForce;
                config.JumpForceForward = character.m_jumpForceForward;
                config.JumpForceTiredFactor = character.m_jumpForceTiredFactor;
                config.JumpStaminaUsage = character.m_jumpStaminaUsage;
                config.AirControl = character.m_airControl;
                config.CanSwim = character.m_canSwim;
                config.SwimDepth = character.m_swimDepth;
                config.SwimSpeed = character.m_swimSpeed;
                config.SwimTurnSpeed = character.m_swimTurnSpeed;
                config.SwimAcceleration = character.m_swimAcceleration;
                config.FlySlowSpeed = character.m_flySlowSpeed;
                config.FlyFastSpeed = character.m_flyFastSpeed;
                config.FlyTurnSpeed = character.m_flyTurnSpeed;
            }
            // These four are never null in the result. With no Character the ?? fallback stores
            // false, which MergeConfigs then treats as a set value.
            config.TolerateFire = character?.m_tolerateFire ?? false;
            config.TolerateWater = character?.m_tolerateWater ?? false;
            config.TolerateSmoke = character?.m_tolerateSmoke ?? false;
            config.TolerateTar = character?.m_tolerateTar ?? false;
            // A fresh dictionary is always assigned, and only resistances that differ from Normal
            // are added. Each is keyed by a capitalized damage type with the enum member's name as
            // value. A prefab whose only non-Normal entry is fire yields one entry, Fire, holding
            // that modifier's name.
            config.DamageModifiers = new Dictionary<string, string>();
            // This test fails whenever character is null, because the null-conditional access then
            // yields null and the block is skipped.
            if (character?.m_damageModifiers != null)
            {
                // All ten damage types follow the same pattern: compare against Normal, then store
                // ToString() of the enum value under a fixed key.
                if (character.m_damageModifiers.m_blunt != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Blunt"] = character.m_damageModifiers.m_blunt.ToString();
                if (character.m_damageModifiers.m_slash != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Slash"] = character.m_damageModifiers.m_slash.ToString();
                if (character.m_damageModifiers.m_pierce != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Pierce"] = character.m_damageModifiers.m_pierce.ToString();
                if (character.m_damageModifiers.m_chop != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Chop"] = character.m_damageModifiers.m_chop.ToString();
                if (character.m_damageModifiers.m_pickaxe != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Pickaxe"] = character.m_damageModifiers.m_pickaxe.ToString();
                if (character.m_damageModifiers.m_fire != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Fire"] = character.m_damageModifiers.m_fire.ToString();
                if (character.m_damageModifiers.m_frost != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Frost"] = character.m_damageModifiers.m_frost.ToString();
                if (character.m_damageModifiers.m_lightning != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Lightning"] = character.m_damageModifiers.m_lightning.ToString();
                if (character.m_damageModifiers.m_poison != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Poison"] = character.m_damageModifiers.m_poison.ToString();
                if (character.m_damageModifiers.m_spirit != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Spirit"] = character.m_damageModifiers.m_spirit.ToString();
            }

            // AI perception and fire/water avoidance are copied only when the root object carries
            // a BaseAI; otherwise those fields stay null.
            var baseAI = mount.Prefab?.GetComponent<BaseAI>();
            if (baseAI != null)
            {
                config.ViewRange = baseAI.m_viewRange;
                config.ViewAngle = baseAI.m_viewAngle;
                config.HearRange = baseAI.m_hearRange;
                // The config holds mist vision as a number, 1 for true and 0 for false.
                // RegisterVanillaMount uses the same encoding.
                config.MistVision = baseAI.m_mistVision ? 1f : 0f;
                config.AvoidFire = baseAI.m_avoidFire;
                config.AfraidOfFire = baseAI.m_afraidOfFire;
                config.AvoidWater = baseAI.m_avoidWater;
            }

            // flight config, if one exists for this prefab
            string prefabName = mount.Prefab?.name ?? "";
            // The lookup uses the prefab object's name, or an empty string when there is no
            // prefab. All flight fields stay null unless a flight config is returned.
            var flightConfig = Flight.GetConfig(prefabName);
            if (flightConfig != null)
            {
                // Flight values are copied one for one. TiltReturnSmoothTime is the only one whose
                // config name lacks the Flight prefix.
                config.FlightMinAltitude = flightConfig.MinAltitude;
                config.FlightGroundClearance = flightConfig.GroundClearance;
                config.FlightAltitudeDrift = flightConfig.AltitudeDrift;
                config.FlightAltitudeLift = flightConfig.AltitudeLift;
                config.FlightAscendSpeed = flightConfig.AscendSpeed;
                config.FlightDescendSpeed = flightConfig.DescendSpeed;
                config.FlightSprintMultiplier = flightConfig.SprintMultiplier;
                config.FlightSkyPiercerMultiplier = flightConfig.SkyPiercerMultiplier;
                config.FlightPowerDiveMultiplier = flightConfig.PowerDiveMultiplier;
                config.FlightMaxSpeed = flightConfig.MaxSpeed;
                config.FlightMinSpeed = flightConfig.MinSpeed;
                config.FlightTurnSpeed = flightConfig.TurnSpeed;
                config.FlightAcceleration = flightConfig.Acceleration;
                config.FlightDeceleration = flightConfig.Deceleration;
                config.FlightAirDrag = flightConfig.AirDrag;
                config.FlightBankAngleMax = flightConfig.BankAngleMax;
                config.FlightBankSpeed = flightConfig.BankSpeed;
                config.FlightPitchAngleMax = flightConfig.PitchAngleMax;
                config.FlightPitchSpeed = flightConfig.PitchSpeed;
                config.FlightYawSpeed = flightConfig.YawSpeed;
                config.FlightSkyPiercerPitch = flightConfig.SkyPiercerPitch;
                config.FlightPowerDivePitch = flightConfig.PowerDivePitch;
                config.TiltReturnSmoothTime = flightConfig.TiltReturnSmoothTime;
            }

            // mount-specific settings that come from MagicalMounts, not prefab
            config.AdminOnly = "Disabled";
            // These fixed values are set for every mount regardless of its prefab: BiomeBlocker
            // "None", a cooldown of 30, the dungeon blocker on, and combat and void use "Enabled",
            // with AdminOnly "Disabled" above. RegisterVanillaMount uses different defaults (null
            // biome blocker, cooldown 10, void use disabled). That difference matters when
            // MergeConfigs later fills gaps from this method's output.
            config.BiomeBlocker = "None";
            config.Cooldown = 30;
            config.DungeonBlocker = true;
            // Enum ToString yields the member name, so for the three types used in this file Type
            // is "Land", "Flying" or "Water". These are the same strings RegisterVanillaMount's
            // switch produces.
            config.Type = mount.Type.ToString();
            config.UseInCombat = "Enabled";
            config.UseInVoid = "Enabled";

            // Category is never assigned in this method, so the returned config carries whatever
            // MountConfig itself initializes it to.
            return config;
        }
        /// <summary>
        /// Turns game creatures already present in ZNetScene into transformation mounts, each
        /// summoned and added to the book by the same item. It then finalizes, saves and reloads
        /// the YAML store. It returns early, writing nothing, while ZNetScene has no instance or
        /// once the Hen marker shows this list has already been registered.
        /// </summary>
        public static void RegisterVanillaCreatures()
        {
            // RegisterVanillaMount calls GetPrefab on ZNetScene.instance, so proceeding without an
            // instance would dereference null on the very first call.
            if (ZNetScene.instance == null)
            {
                // ZNetScene not ready yet
                return;
            }

            // already registered by another flow, don't duplicate
            if (MountManager.Mount.AttachmentPointNames.ContainsKey("Hen"))
            {
                // The marker is written only by the Hen call below, and only when GetPrefab finds
                // the Hen prefab. RegisterVanillaMount returns before touching
                // AttachmentPointNames when a prefab is missing.
                return;
            }

            // passive land creatures (attachpoint)
            RegisterVanillaMount(MountManager.MountType.Land, "Hen", Item.HenTransform.Prefab, Item.HenTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Hen", "Become a Hen!", 1f, "Passive Creatures");
            // Every call passes the same item prefab twice, as summon item and as book item, along
            // with the shared TransformVanillaSFX/FX pair. Only the creature name is used for
            // lookup; the display name is shown text. Boar and the next two go to "Meadows" while
            // Hen uses "Passive Creatures", and each config stores "Vanilla - " plus that
            // category.
            RegisterVanillaMount(MountManager.MountType.Land, "Boar", Item.BoarTransform.Prefab, Item.BoarTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Boar", "Become a Boar!", 1f, "Meadows");
            RegisterVanillaMount(MountManager.MountType.Land, "Neck", Item.NeckTransform.Prefab, Item.NeckTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Neck", "Become a Neck!", 1f, "Meadows");
            RegisterVanillaMount(MountManager.MountType.Land, "Greyling", Item.GreylingTransform.Prefab, Item.GreylingTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Greyling", "Become a Greyling!", 1f, "Meadows");

            // black forest land creatures (attachpoint)
            RegisterVanillaMount(MountManager.MountType.Land, "Greydwarf", Item.GreydwarfTransform.Prefab, Item.GreydwarfTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Greydwarf", "Become a Greydwarf!", 1f, "Black Forest");
            // Prefab names and display names differ for several creatures, as with Greydwarf_Elite
            // shown as Greydwarf Brute. Configs and lookups are keyed by the prefab name.
            RegisterVanillaMount(MountManager.MountType.Land, "Greydwarf_Elite", Item.GreydwarfBruteTransform.Prefab, Item.GreydwarfBruteTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Greydwarf Brute", "Become a Greydwarf Brute!", 1f, "Black Forest");
            RegisterVanillaMount(MountManager.MountType.Land, "Greydwarf_Shaman", Item.GreydwarfShamanTransform.Prefab, Item.GreydwarfShamanTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Greydwarf Shaman", "Become a Greydwarf Shaman!", 1f, "Black Forest");
            RegisterVanillaMount(MountManager.MountType.Land, "Troll", Item.TrollTransform.Prefab, Item.TrollTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Troll", "Become a Troll!", 1f, "Black Forest");
            RegisterVanillaMount(MountManager.MountType.Land, "Skeleton", Item.SkeletonTransform.Prefab, Item.SkeletonTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Skeleton", "Become a Skeleton!", 1f, "Black Forest");
            // Skeleton_Poison gets its own transform item and is shown as Rancid Remains, separate
            // from the plain Skeleton above it.
            RegisterVanillaMount(MountManager.MountType.Land, "Skeleton_Poison", Item.RancidRemainsTransform.Prefab, Item.RancidRemainsTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Rancid Remains", "Become Rancid Remains!", 1f, "Black Forest");
            RegisterVanillaMount(MountManager.MountType.Land, "Ghost", Item.GhostTransform.Prefab, Item.GhostTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Ghost", "Become a Ghost!", 1f, "Black Forest");
            RegisterVanillaMount(MountManager.MountType.Land, "TentaRoot", Item.RootTransform.Prefab, Item.RootTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Root", "Become a Root!", 1f, "Black Forest");
            RegisterVanillaMount(MountManager.MountType.Land, "Bjorn", Item.BearTransform.Prefab, Item.BearTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Bear", "Become a Bear!", 1f, "Black Forest");

            // swamp land creatures (attachpoint)
            RegisterVanillaMount(MountManager.MountType.Land, "Abomination", Item.AbominationTransform.Prefab, Item.AbominationTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Abomination", "Become an Abomination!", 1f, "Swamp");
            RegisterVanillaMount(MountManager.MountType.Land, "Blob", Item.BlobTransform.Prefab, Item.BlobTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Blob", "Become a Blob!", 1f, "Swamp");
            RegisterVanillaMount(MountManager.MountType.Land, "BlobElite", Item.OozerTransform.Prefab, Item.OozerTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Oozer", "Become an Oozer!", 1f, "Swamp");
            RegisterVanillaMount(MountManager.MountType.Land, "Draugr", Item.DraugrTransform.Prefab, Item.DraugrTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Draugr", "Become a Draugr!", 1f, "Swamp");
            RegisterVanillaMount(MountManager.MountType.Land, "Draugr_Elite", Item.DraugrEliteTransform.Prefab, Item.DraugrEliteTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Draugr Elite", "Become a Draugr Elite!", 1f, "Swamp");
            RegisterVanillaMount(MountManager.MountType.Land, "Leech", Item.LeechTransform.Prefab, Item.LeechTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Leech", "Become a Leech!", 1f, "Swamp");
            RegisterVanillaMount(MountManager.MountType.Land, "Surtling", Item.SurtlingTransform.Prefab, Item.SurtlingTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Surtling", "Become a Surtling!", 1f, "Swamp");
            RegisterVanillaMount(MountManager.MountType.Land, "Wraith", Item.WraithTransform.Prefab, Item.WraithTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Wraith", "Become a Wraith!", 1f, "Swamp");
            RegisterVanillaMount(MountManager.MountType.Land, "BogWitchKvastur", Item.KvasturTransform.Prefab, Item.KvasturTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Kvastur", "Become Kvastur!", 1f, "Swamp");

            // mountain land creatures (attachpoint)
            RegisterVanillaMount(MountManager.MountType.Land, "Wolf", Item.WolfVanillaTransform.Prefab, Item.WolfVanillaTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Wolf", "Become a Wolf!", 1f, "Mountain");
            // Hatchling is shown as Drake, but every key for it uses "Hatchling".
            RegisterVanillaMount(MountManager.MountType.Land, "Hatchling", Item.DrakeTransform.Prefab, Item.DrakeTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Drake", "Become a Drake!", 1f, "Mountain");
            RegisterVanillaMount(MountManager.MountType.Land, "Fenring", Item.FenringTransform.Prefab, Item.FenringTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Fenring", "Become a Fenring!", 1f, "Mountain");
            RegisterVanillaMount(MountManager.MountType.Land, "StoneGolem", Item.StoneGolemTransform.Prefab, Item.StoneGolemTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Stone Golem", "Become a Stone Golem!", 1f, "Mountain");
            RegisterVanillaMount(MountManager.MountType.Land, "Bat", Item.BatTransform.Prefab, Item.BatTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Bat", "Become a Bat!", 1f, "Mountain");
            RegisterVanillaMount(MountManager.MountType.Land, "Ulv", Item.UlvTransform.Prefab, Item.UlvTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Ulv", "Become an Ulv!", 1f, "Mountain");
            RegisterVanillaMount(MountManager.MountType.Land, "Fenring_Cultist", Item.CultistTransform.Prefab, Item.CultistTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Cultist", "Become a Cultist!", 1f, "Mountain");

            // plains land creatures (attachpoint)
            RegisterVanillaMount(MountManager.MountType.Land, "Deathsquito", Item.DeathsquitoTransform.Prefab, Item.DeathsquitoTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Deathsquito", "Become a Deathsquito!", 1f, "Plains");
            RegisterVanillaMount(MountManager.MountType.Land, "Goblin", Item.FulingTransform.Prefab, Item.FulingTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Fuling", "Become a Fuling!", 1f, "Plains");
            RegisterVanillaMount(MountManager.MountType.Land, "GoblinBrute", Item.FulingBerserkerTransform.Prefab, Item.FulingBerserkerTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Fuling Berserker", "Become a Fuling Berserker!", 1f, "Plains");
            RegisterVanillaMount(MountManager.MountType.Land, "GoblinShaman", Item.FulingShamanTransform.Prefab, Item.FulingShamanTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Fuling Shaman", "Become a Fuling Shaman!", 1f, "Plains");
            RegisterVanillaMount(MountManager.MountType.Land, "BlobTar", Item.GrowthTransform.Prefab, Item.GrowthTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Growth", "Become a Growth!", 1f, "Plains");
            RegisterVanillaMount(MountManager.MountType.Land, "Lox", Item.LoxTransform.Prefab, Item.LoxTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Lox", "Become a Lox!", 1f, "Plains");

            // mistlands land creatures (attachpoint)
            RegisterVanillaMount(MountManager.MountType.Land, "Seeker", Item.SeekerTransform.Prefab, Item.SeekerTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Seeker", "Become a Seeker!", 1f, "Mistlands");
            RegisterVanillaMount(MountManager.MountType.Land, "SeekerBrood", Item.SeekerBroodTransform.Prefab, Item.SeekerBroodTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Seeker Brood", "Become a Seeker Brood!", 1f, "Mistlands");
            RegisterVanillaMount(MountManager.MountType.Land, "SeekerBrute", Item.SeekerSoldierTransform.Prefab, Item.SeekerSoldierTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Seeker Soldier", "Become a Seeker Soldier!", 1f, "Mistlands");
            RegisterVanillaMount(MountManager.MountType.Land, "Tick", Item.TickTransform.Prefab, Item.TickTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Tick", "Become a Tick!", 1f, "Mistlands");
            RegisterVanillaMount(MountManager.MountType.Land, "Gjall", Item.GjallTransform.Prefab, Item.GjallTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Gjall", "Become a Gjall!", 1f, "Mistlands");
            RegisterVanillaMount(MountManager.MountType.Land, "Dverger", Item.DvergrTransform.Prefab, Item.DvergrTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Dvergr", "Become a Dvergr!", 1f, "Mistlands");
            RegisterVanillaMount(MountManager.MountType.Land, "DvergerMage", Item.DvergrMageTransform.Prefab, Item.DvergrMageTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Dvergr Mage", "Become a Dvergr Mage!", 1f, "Mistlands");
            RegisterVanillaMount(MountManager.MountType.Land, "DvergerMageFire", Item.DvergrMageFireTransform.Prefab, Item.DvergrMageFireTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Dvergr Mage Fire", "Become a Dvergr Mage Fire!", 1f, "Mistlands");
            RegisterVanillaMount(MountManager.MountType.Land, "DvergerMageIce", Item.DvergrMageIceTransform.Prefab, Item.DvergrMageIceTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Dvergr Mage Ice", "Become a Dvergr Mage Ice!", 1f, "Mistlands");
            RegisterVanillaMount(MountManager.MountType.Land, "DvergerMageSupport", Item.DvergrMageSupportTransform.Prefab, Item.DvergrMageSupportTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Dvergr Mage Support", "Become a Dvergr Mage Support!", 1f, "Mistlands");

            // ashlands land creatures (attachpoint)
            RegisterVanillaMount(MountManager.MountType.Land, "Charred_Archer", Item.CharredMarksmanTransform.Prefab, Item.CharredMarksmanTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Charred Marksman", "Become a Charred Marksman!", 1f, "Ashlands");
            RegisterVanillaMount(MountManager.MountType.Land, "Charred_Twitcher", Item.CharredTwitcherTransform.Prefab, Item.CharredTwitcherTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Charred Twitcher", "Become a Charred Twitcher!", 1f, "Ashlands");
            RegisterVanillaMount(MountManager.MountType.Land, "Charred_Mage", Item.CharredWarlockTransform.Prefab, Item.CharredWarlockTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Charred Warlock", "Become a Charred Warlock!", 1f, "Ashlands");
            RegisterVanillaMount(MountManager.MountType.Land, "Charred_Melee", Item.CharredWarriorTransform.Prefab, Item.CharredWarriorTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Charred Warrior", "Become a Charred Warrior!", 1f, "Ashlands");
            RegisterVanillaMount(MountManager.MountType.Land, "FallenValkyrie", Item.FallenValkyrieTransform.Prefab, Item.FallenValkyrieTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Fallen Valkyrie", "Become a Fallen Valkyrie!", 1f, "Ashlands");

            // ashlands water creatures (attachpoint)
            RegisterVanillaMount(MountManager.MountType.Water, "BonemawSerpent", Item.BonemawTransform.Prefab, Item.BonemawTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Bonemaw", "Become a Bonemaw!", 1f, "Ashlands");

            // ashlands flying/other creatures (attachpoint)
            RegisterVanillaMount(MountManager.MountType.Land, "Volture", Item.VoltureTransform.Prefab, Item.VoltureTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Volture", "Become a Volture!", 1f, "Ashlands");
            // This group, Volture included, uses MountType.Land, so its config Type becomes
            // "Land". In this method only Serpent and BonemawSerpent pass MountType.Water, and no
            // call passes Flying.
            RegisterVanillaMount(MountManager.MountType.Land, "Morgen", Item.MorgenTransform.Prefab, Item.MorgenTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Morgen", "Become a Morgen!", 1f, "Ashlands");
            RegisterVanillaMount(MountManager.MountType.Land, "BlobLava", Item.LavaBlobTransform.Prefab, Item.LavaBlobTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Lava Blob", "Become a Lava Blob!", 1f, "Ashlands");
            RegisterVanillaMount(MountManager.MountType.Land, "Asksvin", Item.AsksvinTransform.Prefab, Item.AsksvinTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Asksvin", "Become an Asksvin!", 1f, "Ashlands");

            // ocean water creatures (attachpoint)
            RegisterVanillaMount(MountManager.MountType.Water, "Serpent", Item.SerpentTransform.Prefab, Item.SerpentTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Serpent", "Become a Serpent!", 1f, "Ocean");

            // mini bosses (attachpoint)
            RegisterVanillaMount(MountManager.MountType.Land, "Skeleton_Hildir", Item.BrennaTransform.Prefab, Item.BrennaTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Brenna", "Become Brenna!", 1f, "Mini Bosses");
            RegisterVanillaMount(MountManager.MountType.Land, "Fenring_Cultist_Hildir", Item.GeirrhafaTransform.Prefab, Item.GeirrhafaTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Geirrhafa", "Become Geirrhafa!", 1f, "Mini Bosses");
            // GoblinBruteBros, GoblinShaman_Hildir and GoblinBrute_Hildir are separate prefab
            // names with separate transform items, each registered as its own mount.
            RegisterVanillaMount(MountManager.MountType.Land, "GoblinBruteBros", Item.ZilThungrTransform.Prefab, Item.ZilThungrTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Zil & Thungr", "Become Zil & Thungr!", 1f, "Mini Bosses");
            RegisterVanillaMount(MountManager.MountType.Land, "GoblinShaman_Hildir", Item.ZilTransform.Prefab, Item.ZilTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Zil", "Become Zil!", 1f, "Mini Bosses");
            RegisterVanillaMount(MountManager.MountType.Land, "GoblinBrute_Hildir", Item.ThungrTransform.Prefab, Item.ThungrTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Thungr", "Become Thungr!", 1f, "Mini Bosses");
            RegisterVanillaMount(MountManager.MountType.Land, "Charred_Melee_Dyrnwyn", Item.LordRetoTransform.Prefab, Item.LordRetoTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Lord Reto", "Become Lord Reto!", 1f, "Mini Bosses");

            // bosses (attachpoint)
            RegisterVanillaMount(MountManager.MountType.Land, "Eikthyr", Item.EikthyrTransform.Prefab, Item.EikthyrTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Eikthyr", "Become Eikthyr!", 1f, "Bosses");
            // Boss prefab names such as gd_king, Dragon and GoblinKing key the configs, while The
            // Elder, Moder and Yagluth are only display names.
            RegisterVanillaMount(MountManager.MountType.Land, "gd_king", Item.TheElderTransform.Prefab, Item.TheElderTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "The Elder", "Become The Elder!", 1f, "Bosses");
            RegisterVanillaMount(MountManager.MountType.Land, "Bonemass", Item.BonemassTransform.Prefab, Item.BonemassTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Bonemass", "Become Bonemass!", 1f, "Bosses");
            RegisterVanillaMount(MountManager.MountType.Land, "Dragon", Item.ModerTransform.Prefab, Item.ModerTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Moder", "Become Moder!", 1f, "Bosses");
            RegisterVanillaMount(MountManager.MountType.Land, "GoblinKing", Item.YagluthTransform.Prefab, Item.YagluthTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Yagluth", "Become Yagluth!", 1f, "Bosses");
            RegisterVanillaMount(MountManager.MountType.Land, "SeekerQueen", Item.TheQueenTransform.Prefab, Item.TheQueenTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "The Queen", "Become The Queen!", 1f, "Bosses");
            RegisterVanillaMount(MountManager.MountType.Land, "Fader", Item.FaderTransform.Prefab, Item.FaderTransform.Prefab, Effect.TransformVanillaSFX, Effect.TransformVanillaFX, "attachpoint", "Fader", "Become Fader!", 1f, "Bosses");

            // Called once, after all RegisterMount calls of this pass and before ReloadAndApply. A
            // creature whose prefab was missing contributes nothing, because RegisterVanillaMount
            // returned before reaching RegisterMount.
            YAML.Mount.FinalizeAndSave();
            YAML.Mount.ReloadAndApply();
        }

        /// <summary>
        /// Registers one ZNetScene creature prefab as a mount and builds its YAML config from the
        /// prefab's components plus derived stamina values. It returns null and registers nothing
        /// when ZNetScene lacks the prefab; otherwise it returns the new mount, which the caller
        /// here ignores. The optional parameters override prefab values or defaults. No call in
        /// this file passes them, so every vanilla mount gets cooldown 10, admin-only off, combat
        /// on, void off, the dungeon blocker on and no biome blocker.
        /// </summary>
        private static MountManager.Mount RegisterVanillaMount(
            MountManager.MountType type,
            string creatureName,
            GameObject itemToSpawn,
            GameObject itemForBook,
            GameObject sfxEffect,
            GameObject fxEffect,
            string attachPoint,
            string displayName,
            string description,
            float iconMultiplier,
            string category,
            string ridingAnimation = "attach_lox",
            float? health = null,
            float? runSpeed = null,
            float? stamina = null,
            float? staminaRegen = null,
            int cooldown = 10,
            bool adminOnly = false,
            bool useInCombat = true,
            bool useInVoid = false,
            bool dungeonBlocker = true,
            string biomeBlocker = null)
        {
            // ZNetScene.instance must be non-null here; RegisterVanillaCreatures checks this
            // before its first call.
            var prefab = ZNetScene.instance.GetPrefab(creatureName);
            if (prefab == null)
            {
                return null;
            }

            // Unlike the item and effect lookups below, this entry is guarded, so a creature
            // already present keeps the attachment point it was first given.
            if (!MountManager.Mount.AttachmentPointNames.ContainsKey(creatureName))
            {
                MountManager.Mount.AttachmentPointNames.Add(creatureName, attachPoint);
            }

            // Casting null to AssetBundle selects the constructor overload that takes a bundle
            // object rather than a bundle name string. No bundle is used, because the prefab
            // already exists in the scene.
            var mount = new MountManager.Mount((AssetBundle)null, creatureName, displayName, description, iconMultiplier, category, itemForBook.name)
            {
                Type = type,
                SummonItem = itemToSpawn.name,
                AddToBookItem = itemForBook.name,
                FXEffect = fxEffect,
                SFXEffect = sfxEffect,
                AttachmentPoint = attachPoint,
                RidingAnimation = ridingAnimation,
                UseInCombat = useInCombat,
                UseInVoid = useInVoid
            };

            // Prefab is assigned by reflection on a public field named Prefab. If no such public
            // field exists, for instance because Prefab is a property, GetField returns null. The
            // mount then keeps no prefab, and RefreshConfigsFromPrefabs skips it.
            var prefabField = typeof(MountManager.Mount).GetField("Prefab");
            if (prefabField != null)
            {
                prefabField.SetValue(mount, prefab);
            }

            // The mount is added to RegisteredMounts explicitly, and that is the list
            // RefreshConfigsFromPrefabs walks. The MountPrefabs write is guarded, so each prefab
            // object is listed only once.
            MountManager.Mount.RegisteredMounts.Add(mount);
            if (!MountManager.Mount.MountPrefabs.Contains(prefab))
            {
                MountManager.Mount.MountPrefabs.Add(prefab);
            }
            // These lookups use the creature name as key: "Troll", for example, maps to the troll
            // transform item's name in both item lookups, since summon and book item are the same
            // prefab in every call here. They are unguarded, so the Hen marker in
            // RegisterVanillaCreatures is what keeps a second pass from reaching them.
            MountManager.Mount.MountItems.Add(creatureName, itemForBook.name);
            MountManager.Mount.MountItems_UseDirectly.Add(creatureName, itemToSpawn.name);
            MountManager.Mount.AllRegisteredMountFXEffects.Add(creatureName, fxEffect);
            if (sfxEffect != null)
            {
                MountManager.Mount.AllRegisteredMountSFXEffects.Add(creatureName, sfxEffect);
            }

            // Character, Humanoid and BaseAI are read from the root object only, while the saddle
            // below is searched for among the children.
            var character = prefab.GetComponent<Character>();
            var humanoid = prefab.GetComponent<Humanoid>();
            var baseAI = prefab.GetComponent<BaseAI>();

            // A caller-supplied health wins; otherwise the Character's m_health is used. With no
            // Character, health stays null, which later forces the 200 stamina default.
            if (character != null)
            {
                health ??= character.m_health;
            }

            // Every copied stat starts as null, so a missing component leaves its fields null in
            // the config rather than zero. MergeConfigs later treats those nulls as unset.
            float? speed = null;
            float? walkSpeed = null;
            float? crouchSpeed = null;
            float? turnSpeed = null;
            float? runTurnSpeed = null;
            float? acceleration = null;
            float? jumpForce = null;
            float? jumpForceForward = null;
            float? jumpForceTiredFactor = null;
            float? jumpStaminaUsage = null;
            float? airControl = null;
            bool? canSwim = null;
            float? swimDepth = null;
            float? swimSpeed = null;
            float? swimTurnSpeed = null;
            float? swimAcceleration = null;
            float? flySlowSpeed = null;
            float? flyFastSpeed = null;
            float? flyTurnSpeed = null;
            float? viewRange = null;
            float? viewAngle = null;
            float? hearRange = null;
            float? mistVision = null;
            bool? tolerateFire = null;
            bool? tolerateWater = null;
            bool? tolerateSmoke = null;
            bool? tolerateTar = null;
            bool? avoidFire = null;
            bool? afraidOfFire = null;
            bool? avoidWater = null;

            // Movement and tolerance values come only from a Humanoid component. A creature with a
            // Character but no Humanoid keeps all of them null, whereas ExtractMountConfig reads
            // them from Character and stores false for missing tolerances.
            if (humanoid != null)
            {
                // Only runSpeed honours a caller override, through ??=; every other value here is
                // taken from the prefab unconditionally.
                runSpeed ??= humanoid.m_runSpeed;
                speed = humanoid.m_speed;
                walkSpeed = humanoid.m_walkSpeed;
                crouchSpeed = humanoid.m_crouchSpeed;
                turnSpeed = humanoid.m_turnSpeed;
                runTurnSpeed = humanoid.m_runTurnSpeed;
                acceleration = humanoid.m_acceleration;
                jumpForce = humanoid.m_jumpForce;
                jumpForceForward = humanoid.m_jumpForceForward;
                jumpForceTiredFactor = humanoid.m_jumpForceTiredFactor;
                jumpStaminaUsage = humanoid.m_jumpStaminaUsage;
                airControl = humanoid.m_airControl;
                canSwim = humanoid.m_canSwim;
                swimDepth = humanoid.m_swimDepth;
                swimSpeed = humanoid.m_swimSpeed;
                swimTurnSpeed = humanoid.m_swimTurnSpeed;
                swimAcceleration = humanoid.m_swimAcceleration;
                flySlowSpeed = humanoid.m_flySlowSpeed;
                flyFastSpeed = humanoid.m_flyFastSpeed;
                flyTurnSpeed = humanoid.m_flyTurnSpeed;
                tolerateFire = humanoid.m_tolerateFire;
                tolerateWater = humanoid.m_tolerateWater;
                tolerateSmoke = humanoid.m_tolerateSmoke;
                tolerateTar = humanoid.m_tolerateTar;
            }

            // Perception and avoidance settings are copied from BaseAI when it is present and left
            // null otherwise.
            if (baseAI != null)
            {
                viewRange = baseAI.m_viewRange;
                viewAngle = baseAI.m_viewAngle;
                hearRange = baseAI.m_hearRange;
                // Mist vision uses the same 1/0 float encoding as in ExtractMountConfig.
                mistVision = baseAI.m_mistVision ? 1f : 0f;
                avoidFire = baseAI.m_avoidFire;
                afraidOfFire = baseAI.m_afraidOfFire;
                avoidWater = baseAI.m_avoidWater;
            }



            // Unlike ExtractMountConfig, this writes all ten damage types, Normal ones included,
            // so a vanilla config lists every entry. With no Character the dictionary stays null,
            // leaving a gap that MergeConfigs can later fill.
            Dictionary<string, string> damageModifiers = null;
            if (character?.m_damageModifiers != null)
            {
                damageModifiers = new Dictionary<string, string>
                {
                    ["Blunt"] = character.m_damageModifiers.m_blunt.ToString(),
                    ["Slash"] = character.m_damageModifiers.m_slash.ToString(),
                    ["Pierce"] = character.m_damageModifiers.m_pierce.ToString(),
                    ["Chop"] = character.m_damageModifiers.m_chop.ToString(),
                    ["Pickaxe"] = character.m_damageModifiers.m_pickaxe.ToString(),
                    ["Fire"] = character.m_damageModifiers.m_fire.ToString(),
                    ["Frost"] = character.m_damageModifiers.m_frost.ToString(),
                    ["Lightning"] = character.m_damageModifiers.m_lightning.ToString(),
                    ["Poison"] = character.m_damageModifiers.m_poison.ToString(),
                    ["Spirit"] = character.m_damageModifiers.m_spirit.ToString()
                };
            }

            float? staminaRegenHungry = null;
            // Only the hungry regeneration rate is taken from a saddle. Stamina and regeneration
            // themselves come from the parameters or from the derivation below.
            Sadle sadle = prefab.GetComponentInChildren<Sadle>(true);
            if (sadle != null)
            {
                staminaRegenHungry = sadle.m_staminaRegenHungry;
            }
            // Stamina is half the health, clamped to 100..500: health 1000 gives 500, health 400
            // gives 200, and health 60 gives 30, raised to 100. This must run before staminaRegen
            // below, which is derived from the final stamina.
            if (!stamina.HasValue && health.HasValue)
            {
                stamina = Mathf.Clamp(health.Value * 0.5f, 100f, 500f);
            }
            else if (!stamina.HasValue)
            {
                // With neither stamina nor health known, stamina is fixed at 200, which yields a
                // regeneration of 10 below.
                stamina = 200f;
            }
            if (!staminaRegen.HasValue)
            {
                // Regeneration is five percent of stamina, clamped to 5..25: stamina 200 gives 10,
                // stamina 500 gives 25, and stamina 100 gives 5.
                staminaRegen = Mathf.Clamp(stamina.Value * 0.05f, 5f, 25f);
            }

            // Maps the mount type to the same text that enum ToString gives in ExtractMountConfig.
            // Any member other than Flying or Water is written as "Land".
            string mountTypeString = type switch
            {
                MagicalMounts.Core.MountManager.MountType.Flying => "Flying",
                MagicalMounts.Core.MountManager.MountType.Water => "Water",
                _ => "Land"
            };

            // Flight fields are not set here, so vanilla configs start without them. The boolean
            // options become "Enabled"/"Disabled" strings, and Category gains a "Vanilla - "
            // prefix, so "Bosses" becomes "Vanilla - Bosses".
            var config = new MagicalMounts.YAML.MountConfig
            {
                Health = health,
                Stamina = stamina,
                StaminaRegen = staminaRegen,
                StaminaRegenHungry = staminaRegenHungry,
                DamageModifiers = damageModifiers,
                Speed = speed,
                WalkSpeed = walkSpeed,
                RunSpeed = runSpeed,
                CrouchSpeed = crouchSpeed,
                TurnSpeed = turnSpeed,
                RunTurnSpeed = runTurnSpeed,
                Acceleration = acceleration,
                JumpForce = jumpForce,
                JumpForceForward = jumpForceForward,
                JumpForceTiredFactor = jumpForceTiredFactor,
                JumpStaminaUsage = jumpStaminaUsage,
                AirControl = airControl,
                CanSwim = canSwim,
                SwimDepth = swimDepth,
                SwimSpeed = swimSpeed,
                SwimTurnSpeed = swimTurnSpeed,
                SwimAcceleration = swimAcceleration,
                FlySlowSpeed = flySlowSpeed,
                FlyFastSpeed = flyFastSpeed,
                FlyTurnSpeed = flyTurnSpeed,
                ViewRange = viewRange,
                ViewAngle = viewAngle,
                HearRange = hearRange,
                MistVision = mistVision,
                TolerateFire = tolerateFire,
                TolerateWater = tolerateWater,
                TolerateSmoke = tolerateSmoke,
                TolerateTar = tolerateTar,
                AvoidFire = avoidFire,
                AfraidOfFire = afraidOfFire,
                AvoidWater = avoidWater,
                Type = mountTypeString,
                AdminOnly = adminOnly ? "Enabled" : "Disabled",
                UseInCombat = useInCombat ? "Enabled" : "Disabled",
                UseInVoid = useInVoid ? "Enabled" : "Disabled",
                DungeonBlocker = dungeonBlocker,
                BiomeBlocker = biomeBlocker,
                Cooldown = cooldown,
                Category = "Vanilla - " + category
            };

            // Keyed by the creature name passed in, which is also the name given to GetPrefab
            // above. A missing prefab never reaches this call, because of the early return.
            MagicalMounts.YAML.Mount.RegisterMount(creatureName, config);

            return mount;
        }
        /// <summary>
        /// Walks every mount in RegisteredMounts, fills the null fields of its existing YAML config
        /// from current prefab values, and saves once at the end. Mounts without a prefab, or
        /// without a config under the prefab's name, are skipped. This therefore never creates
        /// configs; it only completes those already registered.
        /// </summary>
        public static void RefreshConfigsFromPrefabs()
        {
            foreach (var mount in MagicalMounts.Core.MountManager.Mount.RegisteredMounts)
            {
                // Skips mounts with no prefab, such as a vanilla mount whose reflective Prefab
                // assignment found no field.
                if (mount.Prefab == null)
                {
                    continue;
                }

                string prefabName = mount.Prefab.name;
                var existingConfig = MagicalMounts.YAML.Mount.GetConfig(prefabName);
                // A missing config is left missing rather than built from the prefab.
                if (existingConfig == null)
                {
                    continue;
                }

                // get current prefab values
                var prefabConfig = ExtractMountConfig(mount);

                // merge: fill in null fields from prefab
                MergeConfigs(existingConfig, prefabConfig);
            }

            // Runs once after the loop, even when no config changed. MergeConfigs writes into the
            // objects GetConfig returned, and nothing is stored back inside the loop.
            MagicalMounts.YAML.Mount.FinalizeAndSave();
        }

        /// <summary>
        /// Copies each field of prefab into existing only where existing holds null, so any value
        /// already present is kept, including 0, false or an empty dictionary. A vanilla config's
        /// null BiomeBlocker therefore picks up "None" from ExtractMountConfig, while its Cooldown
        /// of 10 stays 10 rather than becoming 30. Category is not among the merged fields.
        /// </summary>
        private static void MergeConfigs(YAML.MountConfig existing, YAML.MountConfig prefab)
        {
            // only fill in values that are null in existing config
            if (existing.Health == null) existing.Health = prefab.Health;
            // ExtractMountConfig produces stamina values only when the prefab has a saddle, so a
            // null here can remain null after the merge.
            if (existing.Stamina == null) existing.Stamina = prefab.Stamina;
            if (existing.StaminaRegen == null) existing.StaminaRegen = prefab.StaminaRegen;
            if (existing.StaminaRegenHungry == null) existing.StaminaRegenHungry = prefab.StaminaRegenHungry;
            // DamageModifiers is taken only as a whole dictionary. When existing already has one,
            // even an empty one, no individual entries from the prefab are added.
            if (existing.DamageModifiers == null && prefab.DamageModifiers != null)
                existing.DamageModifiers = prefab.DamageModifiers;
            if (existing.Speed == null) existing.Speed = prefab.Speed;
            if (existing.WalkSpeed == null) existing.WalkSpeed = prefab.WalkSpeed;
            if (existing.RunSpeed == null) existing.RunSpeed = prefab.RunSpeed;
            if (existing.CrouchSpeed == null) existing.CrouchSpeed = prefab.CrouchSpeed;
            if (existing.TurnSpeed == null) existing.TurnSpeed = prefab.TurnSpeed;
            if (existing.RunTurnSpeed == null) existing.RunTurnSpeed = prefab.RunTurnSpeed;
            if (existing.Acceleration == null) existing.Acceleration = prefab.Acceleration;
            if (existing.JumpForce == null) existing.JumpForce = prefab.JumpForce;
            if (existing.JumpForceForward == null) existing.JumpForceForward = prefab.JumpForceForward;
            if (existing.JumpForceTiredFactor == null) existing.JumpForceTiredFactor = prefab.JumpForceTiredFactor;
            if (existing.JumpStaminaUsage == null) existing.JumpStaminaUsage = prefab.JumpStaminaUsage;
            if (existing.AirControl == null) existing.AirControl = prefab.AirControl;
            if (existing.CanSwim == null) existing.CanSwim = prefab.CanSwim;
            if (existing.SwimDepth == null) existing.SwimDepth = prefab.SwimDepth;
            if (existing.SwimSpeed == null) existing.SwimSpeed = prefab.SwimSpeed;
            if (existing.SwimTurnSpeed == null) existing.SwimTurnSpeed = prefab.SwimTurnSpeed;
            if (existing.SwimAcceleration == null) existing.SwimAcceleration = prefab.SwimAcceleration;
            if (existing.FlySlowSpeed == null) existing.FlySlowSpeed = prefab.FlySlowSpeed;
            if (existing.FlyFastSpeed == null) existing.FlyFastSpeed = prefab.FlyFastSpeed;
            if (existing.FlyTurnSpeed == null) existing.FlyTurnSpeed = prefab.FlyTurnSpeed;
            // Flight fields come from the flight table, so a vanilla mount gains them here only if
            // Flight.GetConfig returned a config for its prefab name; otherwise they stay null.
            if (existing.FlightMinAltitude == null) existing.FlightMinAltitude = prefab.FlightMinAltitude;
            if (existing.FlightGroundClearance == null) existing.FlightGroundClearance = prefab.FlightGroundClearance;
            if (existing.FlightAltitudeDrift == null) existing.FlightAltitudeDrift = prefab.FlightAltitudeDrift;
            if (existing.FlightAltitudeLift == null) existing.FlightAltitudeLift = prefab.FlightAltitudeLift;
            if (existing.FlightAscendSpeed == null) existing.FlightAscendSpeed = prefab.FlightAscendSpeed;
            if (existing.FlightDescendSpeed == null) existing.FlightDescendSpeed = prefab.FlightDescendSpeed;
            if (existing.FlightSprintMultiplier == null) existing.FlightSprintMultiplier = prefab.FlightSprintMultiplier;
            if (existing.FlightSkyPiercerMultiplier == null) existing.FlightSkyPiercerMultiplier = prefab.FlightSkyPiercerMultiplier;
            if (existing.FlightPowerDiveMultiplier == null) existing.FlightPowerDiveMultiplier = prefab.FlightPowerDiveMultiplier;
            if (existing.FlightMaxSpeed == null) existing.FlightMaxSpeed = prefab.FlightMaxSpeed;
            if (existing.FlightMinSpeed == null) existing.FlightMinSpeed = prefab.FlightMinSpeed;
            if (existing.FlightTurnSpeed == null) existing.FlightTurnSpeed = prefab.FlightTurnSpeed;
            if (existing.FlightAcceleration == null) existing.FlightAcceleration = prefab.FlightAcceleration;
            if (existing.FlightDeceleration == null) existing.FlightDeceleration = prefab.FlightDeceleration;
            if (existing.FlightAirDrag == null) existing.FlightAirDrag = prefab.FlightAirDrag;
            if (existing.FlightBankAngleMax == null) existing.FlightBankAngleMax = prefab.FlightBankAngleMax;
            if (existing.FlightBankSpeed == null) existing.FlightBankSpeed = prefab.FlightBankSpeed;
            if (existing.FlightPitchAngleMax == null) existing.FlightPitchAngleMax = prefab.FlightPitchAngleMax;
            if (existing.FlightPitchSpeed == null) existing.FlightPitchSpeed = prefab.FlightPitchSpeed;
            if (existing.FlightYawSpeed == null) existing.FlightYawSpeed = prefab.FlightYawSpeed;
            if (existing.FlightSkyPiercerPitch == null) existing.FlightSkyPiercerPitch = prefab.FlightSkyPiercerPitch;
            if (existing.FlightPowerDivePitch == null) existing.FlightPowerDivePitch = prefab.FlightPowerDivePitch;
            if (existing.TiltReturnSmoothTime == null) existing.TiltReturnSmoothTime = prefab.TiltReturnSmoothTime;
            if (existing.ViewRange == null) existing.ViewRange = prefab.ViewRange;
            if (existing.ViewAngle == null) existing.ViewAngle = prefab.ViewAngle;
            if (existing.HearRange == null) existing.HearRange = prefab.HearRange;
            if (existing.MistVision == null) existing.MistVision = prefab.MistVision;
            // ExtractMountConfig never leaves the tolerance flags null, so after this merge they
            // are always set, to false when the prefab has no Character.
            if (existing.TolerateFire == null) existing.TolerateFire = prefab.TolerateFire;
            if (existing.TolerateWater == null) existing.TolerateWater = prefab.TolerateWater;
            if (existing.TolerateSmoke == null) existing.TolerateSmoke = prefab.TolerateSmoke;
            if (existing.TolerateTar == null) existing.TolerateTar = prefab.TolerateTar;
            if (existing.AvoidFire == null) existing.AvoidFire = prefab.AvoidFire;
            if (existing.AfraidOfFire == null) existing.AfraidOfFire = prefab.AfraidOfFire;
            if (existing.AvoidWater == null) existing.AvoidWater = prefab.AvoidWater;
            // The fixed options from ExtractMountConfig are never null either, so each missing
            // option ends up with that method's default: AdminOnly "Disabled", BiomeBlocker
            // "None", Cooldown 30, DungeonBlocker true, and UseInCombat and UseInVoid "Enabled".
            if (existing.AdminOnly == null) existing.AdminOnly = prefab.AdminOnly;
            if (existing.BiomeBlocker == null) existing.BiomeBlocker = prefab.BiomeBlocker;
            if (existing.Cooldown == null) existing.Cooldown = prefab.Cooldown;
            if (existing.DungeonBlocker == null) existing.DungeonBlocker = prefab.DungeonBlocker;
            // A missing Type is filled with the mount's enum member name, the same text the
            // vanilla switch produces.
            if (existing.Type == null) existing.Type = prefab.Type;
            if (existing.UseInCombat == null) existing.UseInCombat = prefab.UseInCombat;
            if (existing.UseInVoid == null) existing.UseInVoid = prefab.UseInVoid;
        }
    }
}

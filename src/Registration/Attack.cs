/*
 * Builds an ItemManager item for each creature attack prefab in an asset bundle, keeps each in a
 * static property, and records each one's combat stats in the YAML attack registry. RegisterAll
 * runs the construction passes that fill the properties, then hands every property to
 * RegisterAttacksWithYaml. That method turns off ItemManager's configurability, snapshots the
 * prefab's ItemDrop shared data through ExtractAttackStats and registers it under the prefab name;
 * the registry is then saved and applied. RefreshConfigsFromPrefabs scans ObjectDB for attack-like
 * mm_ prefabs, fills gaps in configs that already exist, registers new ones and saves.
 */
using ItemManager;
using MagicalMounts.YAML;
using System.Collections.Generic;

namespace MagicalMounts.Registration
{
    /// <summary>
    /// Holds no instance state. Every attack lives in a static property with a private setter, so
    /// only the Register* methods of this class can assign it, and it stays null until the pass
    /// that creates it has run. RegisterAll is the entry point for loading from a bundle.
    /// RefreshConfigsFromPrefabs is the entry point for rebuilding configs from prefabs already
    /// loaded into ObjectDB; it works without the static properties.
    /// </summary>
    public static class Attack
    {
        /// <summary>ItemManager's Item under the name this file uses, which Registration.Item would take otherwise.</summary>
        public class Item : ItemManager.Item
        {
            /// <summary>
            /// Used by every registration pass below, always with the folder name "assets" and a
            /// prefab name such as mm_horse_white_wild_kick. All three arguments go straight to the
            /// ItemManager base constructor, so the prefab name has to match the asset in the
            /// bundle exactly.
            /// </summary>
            public Item(string bundleName, string prefabName, string folderName) : base(bundleName, prefabName, folderName) { }
            /// <summary>
            /// Wraps a prefab that is already loaded instead of reading one from a bundle.
            /// RefreshConfigsFromPrefabs uses this form, with skipRegistering set to true, for
            /// prefabs it finds in ObjectDB.
            /// </summary>
            public Item(UnityEngine.GameObject prefab, bool skipRegistering) : base(prefab, skipRegistering) { }
        }

        //Tame Kick - Wild Kick
        public static Item HorseWhiteWildKick { get; private set; }
        /// <summary>
        /// Paired with the Kick above. Each horse, unicorn, pegasus, undead and deer variant has a
        /// Wild Kick and a Wild Stomp, assigned in the matching Register*WildAttacks method from
        /// prefabs named mm_&lt;creature&gt;_&lt;variant&gt;_wild_kick and _wild_stomp.
        /// </summary>
        public static Item HorseWhiteWildStomp { get; private set; }
        public static Item HorseBlackWildKick { get; private set; }
        public static Item HorseBlackWildStomp { get; private set; }
        public static Item HorseGrayWildKick { get; private set; }
        public static Item HorseGrayWildStomp { get; private set; }
        public static Item HorseBrownWildKick { get; private set; }
        public static Item HorseBrownWildStomp { get; private set; }
        public static Item HorsePalominoWildKick { get; private set; }
        public static Item HorsePalominoWildStomp { get; private set; }
        public static Item HorseCosmicWildKick { get; private set; }
        public static Item HorseCosmicWildStomp { get; private set; }
        public static Item UnicornWhiteWildKick { get; private set; }
        public static Item UnicornWhiteWildStomp { get; private set; }
        public static Item UnicornBlackWildKick { get; private set; }
        public static Item UnicornBlackWildStomp { get; private set; }
        public static Item PegasusWhiteWildKick { get; private set; }
        public static Item PegasusWhiteWildStomp { get; private set; }
        public static Item PegasusBlackWildKick { get; private set; }
        public static Item PegasusBlackWildStomp { get; private set; }
        public static Item UndeadFireWildKick { get; private set; }
        public static Item UndeadFireWildStomp { get; private set; }
        public static Item UndeadIceWildKick { get; private set; }
        public static Item UndeadIceWildStomp { get; private set; }
        public static Item UndeadToxicWildKick { get; private set; }
        public static Item UndeadToxicWildStomp { get; private set; }
        public static Item UndeadRottenWildKick { get; private set; }
        public static Item UndeadRottenWildStomp { get; private set; }
        public static Item UndeadCosmicWildKick { get; private set; }
        public static Item UndeadCosmicWildStomp { get; private set; }
        public static Item DeerWhiteWildKick { get; private set; }
        public static Item DeerWhiteWildStomp { get; private set; }
        public static Item DeerBlackWildKick { get; private set; }
        public static Item DeerBlackWildStomp { get; private set; }
        public static Item DeerRedWildKick { get; private set; }
        public static Item DeerRedWildStomp { get; private set; }
        public static Item DeerBrownWildKick { get; private set; }
        public static Item DeerBrownWildStomp { get; private set; }
        public static Item DeerWhiteMagicWildKick { get; private set; }
        public static Item DeerWhiteMagicWildStomp { get; private set; }
        public static Item DeerBlackMagicWildKick { get; private set; }
        public static Item DeerBlackMagicWildStomp { get; private set; }
        public static Item DeerRedMagicWildKick { get; private set; }
        public static Item DeerRedMagicWildStomp { get; private set; }
        public static Item DeerCosmicWildKick { get; private set; }
        public static Item DeerCosmicWildStomp { get; private set; }
        /// <summary>
        /// Wolves use Bite and Swipe in place of Kick and Stomp, still two attacks per variant. The
        /// prefab names follow the same pattern, e.g. mm_wolf_white_wild_bite.
        /// </summary>
        public static Item WolfWhiteWildBite { get; private set; }
        public static Item WolfWhiteWildSwipe { get; private set; }
        public static Item WolfBlackWildBite { get; private set; }
        public static Item WolfBlackWildSwipe { get; private set; }
        public static Item WolfGrayWildBite { get; private set; }
        public static Item WolfGrayWildSwipe { get; private set; }
        public static Item WolfTimberWildBite { get; private set; }
        public static Item WolfTimberWildSwipe { get; private set; }
        public static Item WolfStarWildBite { get; private set; }
        public static Item WolfStarWildSwipe { get; private set; }
        public static Item WolfCosmicWildBite { get; private set; }
        public static Item WolfCosmicWildSwipe { get; private set; }
        /// <summary>
        /// Dragons have eight wild attacks per color: bite, left and right claw, left and right
        /// wing, slam, tail and roar. These are assigned in RegisterDragonAttacks, not
        /// RegisterWildAttacks.
        /// </summary>
        public static Item DragonRedWildBite { get; private set; }
        public static Item DragonRedWildClawLeft { get; private set; }
        public static Item DragonRedWildClawRight { get; private set; }
        public static Item DragonRedWildWingLeft { get; private set; }
        public static Item DragonRedWildWingRight { get; private set; }
        public static Item DragonRedWildSlam { get; private set; }
        public static Item DragonRedWildTail { get; private set; }
        public static Item DragonRedWildRoar { get; private set; }
        public static Item DragonBlackWildBite { get; private set; }
        public static Item DragonBlackWildClawLeft { get; private set; }
        public static Item DragonBlackWildClawRight { get; private set; }
        public static Item DragonBlackWildWingLeft { get; private set; }
        public static Item DragonBlackWildWingRight { get; private set; }
        public static Item DragonBlackWildSlam { get; private set; }
        public static Item DragonBlackWildTail { get; private set; }
        public static Item DragonBlackWildRoar { get; private set; }
        public static Item DragonGreenWildBite { get; private set; }
        public static Item DragonGreenWildClawLeft { get; private set; }
        public static Item DragonGreenWildClawRight { get; private set; }
        public static Item DragonGreenWildWingLeft { get; private set; }
        public static Item DragonGreenWildWingRight { get; private set; }
        public static Item DragonGreenWildSlam { get; private set; }
        public static Item DragonGreenWildTail { get; private set; }
        public static Item DragonGreenWildRoar { get; private set; }
        public static Item DragonBrownWildBite { get; private set; }
        public static Item DragonBrownWildClawLeft { get; private set; }
        public static Item DragonBrownWildClawRight { get; private set; }
        public static Item DragonBrownWildWingLeft { get; private set; }
        public static Item DragonBrownWildWingRight { get; private set; }
        public static Item DragonBrownWildSlam { get; private set; }
        public static Item DragonBrownWildTail { get; private set; }
        public static Item DragonBrownWildRoar { get; private set; }
        public static Item DragonCosmicWildBite { get; private set; }
        public static Item DragonCosmicWildClawLeft { get; private set; }
        public static Item DragonCosmicWildClawRight { get; private set; }
        public static Item DragonCosmicWildWingLeft { get; private set; }
        public static Item DragonCosmicWildWingRight { get; private set; }
        public static Item DragonCosmicWildSlam { get; private set; }
        public static Item DragonCosmicWildTail { get; private set; }
        public static Item DragonCosmicWildRoar { get; private set; }
        //Pet Kick - Mount Kick
        public static Item HorseWhiteMountKick { get; private set; }
        /// <summary>
        /// Mount counterparts to the wild set above. The property names swap Wild for Mount, and
        /// the prefab names swap _wild_ for _mount_. They are assigned in the Register*MountAttacks
        /// methods, and the dragon entries in RegisterDragonAttacks.
        /// </summary>
        public static Item HorseWhiteMountStomp { get; private set; }
        public static Item HorseBlackMountKick { get; private set; }
        public static Item HorseBlackMountStomp { get; private set; }
        public static Item HorseGrayMountKick { get; private set; }
        public static Item HorseGrayMountStomp { get; private set; }
        public static Item HorseBrownMountKick { get; private set; }
        public static Item HorseBrownMountStomp { get; private set; }
        public static Item HorsePalominoMountKick { get; private set; }
        public static Item HorsePalominoMountStomp { get; private set; }
        public static Item HorseCosmicMountKick { get; private set; }
        public static Item HorseCosmicMountStomp { get; private set; }
        public static Item UnicornWhiteMountKick { get; private set; }
        public static Item UnicornWhiteMountStomp { get; private set; }
        public static Item UnicornBlackMountKick { get; private set; }
        public static Item UnicornBlackMountStomp { get; private set; }
        public static Item PegasusWhiteMountKick { get; private set; }
        public static Item PegasusWhiteMountStomp { get; private set; }
        public static Item PegasusBlackMountKick { get; private set; }
        public static Item PegasusBlackMountStomp { get; private set; }
        public static Item UndeadFireMountKick { get; private set; }
        public static Item UndeadFireMountStomp { get; private set; }
        public static Item UndeadIceMountKick { get; private set; }
        public static Item UndeadIceMountStomp { get; private set; }
        public static Item UndeadToxicMountKick { get; private set; }
        public static Item UndeadToxicMountStomp { get; private set; }
        public static Item UndeadRottenMountKick { get; private set; }
        public static Item UndeadRottenMountStomp { get; private set; }
        public static Item UndeadCosmicMountKick { get; private set; }
        public static Item UndeadCosmicMountStomp { get; private set; }
        public static Item DeerWhiteMountKick { get; private set; }
        public static Item DeerWhiteMountStomp { get; private set; }
        public static Item DeerBlackMountKick { get; private set; }
        public static Item DeerBlackMountStomp { get; private set; }
        public static Item DeerRedMountKick { get; private set; }
        public static Item DeerRedMountStomp { get; private set; }
        public static Item DeerBrownMountKick { get; private set; }
        public static Item DeerBrownMountStomp { get; private set; }
        public static Item DeerWhiteMagicMountKick { get; private set; }
        public static Item DeerWhiteMagicMountStomp { get; private set; }
        public static Item DeerBlackMagicMountKick { get; private set; }
        public static Item DeerBlackMagicMountStomp { get; private set; }
        public static Item DeerRedMagicMountKick { get; private set; }
        public static Item DeerRedMagicMountStomp { get; private set; }
        public static Item DeerCosmicMountKick { get; private set; }
        public static Item DeerCosmicMountStomp { get; private set; }
        public static Item WolfWhiteMountBite { get; private set; }
        public static Item WolfWhiteMountSwipe { get; private set; }
        public static Item WolfBlackMountBite { get; private set; }
        public static Item WolfBlackMountSwipe { get; private set; }
        public static Item WolfGrayMountBite { get; private set; }
        public static Item WolfGrayMountSwipe { get; private set; }
        public static Item WolfTimberMountBite { get; private set; }
        public static Item WolfTimberMountSwipe { get; private set; }
        public static Item WolfStarMountBite { get; private set; }
        public static Item WolfStarMountSwipe { get; private set; }
        public static Item WolfCosmicMountBite { get; private set; }
        public static Item WolfCosmicMountSwipe { get; private set; }
        /// <summary>
        /// Ravens have only these mount-side attacks, a Bite and a Claw per variant, with no wild
        /// counterparts. Their property names carry neither Wild nor Mount, although their prefab
        /// names contain _mount_.
        /// </summary>
        public static Item RavenWhiteBite { get; private set; }
        public static Item RavenWhiteClaw { get; private set; }
        public static Item RavenBlackBite { get; private set; }
        public static Item RavenBlackClaw { get; private set; }
        public static Item RavenGrayBite { get; private set; }
        public static Item RavenGrayClaw { get; private set; }
        public static Item RavenBlackWhiteBite { get; private set; }
        public static Item RavenBlackWhiteClaw { get; private set; }
        public static Item RavenBlackYellowBite { get; private set; }
        public static Item RavenBlackYellowClaw { get; private set; }
        public static Item RavenCosmicBite { get; private set; }
        public static Item RavenCosmicClaw { get; private set; }
        /// <summary>
        /// Mount dragons mirror the wild dragon set, with the same eight attacks per color.
        /// RegisterDragonAttacks assigns them interleaved with their wild counterparts, one color
        /// at a time.
        /// </summary>
        public static Item DragonRedMountBite { get; private set; }
        public static Item DragonRedMountClawLeft { get; private set; }
        public static Item DragonRedMountClawRight { get; private set; }
        public static Item DragonRedMountWingLeft { get; private set; }
        public static Item DragonRedMountWingRight { get; private set; }
        public static Item DragonRedMountSlam { get; private set; }
        public static Item DragonRedMountTail { get; private set; }
        public static Item DragonRedMountRoar { get; private set; }
        public static Item DragonBlackMountBite { get; private set; }
        public static Item DragonBlackMountClawLeft { get; private set; }
        public static Item DragonBlackMountClawRight { get; private set; }
        public static Item DragonBlackMountWingLeft { get; private set; }
        public static Item DragonBlackMountWingRight { get; private set; }
        public static Item DragonBlackMountSlam { get; private set; }
        public static Item DragonBlackMountTail { get; private set; }
        public static Item DragonBlackMountRoar { get; private set; }
        public static Item DragonGreenMountBite { get; private set; }
        public static Item DragonGreenMountClawLeft { get; private set; }
        public static Item DragonGreenMountClawRight { get; private set; }
        public static Item DragonGreenMountWingLeft { get; private set; }
        public static Item DragonGreenMountWingRight { get; private set; }
        public static Item DragonGreenMountSlam { get; private set; }
        public static Item DragonGreenMountTail { get; private set; }
        public static Item DragonGreenMountRoar { get; private set; }
        public static Item DragonBrownMountBite { get; private set; }
        public static Item DragonBrownMountClawLeft { get; private set; }
        public static Item DragonBrownMountClawRight { get; private set; }
        public static Item DragonBrownMountWingLeft { get; private set; }
        public static Item DragonBrownMountWingRight { get; private set; }
        public static Item DragonBrownMountSlam { get; private set; }
        public static Item DragonBrownMountTail { get; private set; }
        public static Item DragonBrownMountRoar { get; private set; }
        public static Item DragonCosmicMountBite { get; private set; }
        public static Item DragonCosmicMountClawLeft { get; private set; }
        public static Item DragonCosmicMountClawRight { get; private set; }
        public static Item DragonCosmicMountWingLeft { get; private set; }
        public static Item DragonCosmicMountWingRight { get; private set; }
        public static Item DragonCosmicMountSlam { get; private set; }
        public static Item DragonCosmicMountTail { get; private set; }
        public static Item DragonCosmicMountRoar { get; private set; }


        /// <summary>
        /// Register all mount attacks (wild and tame versions).
        /// </summary>
        public static void RegisterAll(string bundleName)
        {
            // Order matters. The registration passes must assign the properties before
            // RegisterAllAttacksWithYaml reads them. Any property still null at that point is
            // skipped and gets no YAML entry.
            RegisterWildAttacks(bundleName);
            // The three construction passes assign disjoint sets of properties, so swapping them
            // does not change which properties end up set. It changes only the order in which the
            // items are constructed.
            RegisterMountAttacks(bundleName);
            // Dragons are kept out of the wild and mount passes. This single call assigns both the
            // wild and the mount dragon properties, 80 in all.
            RegisterDragonAttacks(bundleName);
            // Besides registering each item, this call finishes the YAML side: it saves the
            // registry once and then reloads and applies it, so the stats are in effect when
            // RegisterAll returns.
            RegisterAllAttacksWithYaml();
        }

        /// <summary>
        /// Assigns 58 wild properties across six creature families: 12 horse, 4 unicorn, 4 pegasus,
        /// 10 undead, 16 deer and 12 wolf. Dragon wild attacks are not among them.
        /// </summary>
        private static void RegisterWildAttacks(string bundleName)
        {
            RegisterHorseWildAttacks(bundleName);
            RegisterUnicornWildAttacks(bundleName);
            RegisterPegasusWildAttacks(bundleName);
            RegisterUndeadHorseWildAttacks(bundleName);
            RegisterDeerWildAttacks(bundleName);
            RegisterWolfWildAttacks(bundleName);
        }

        /// <summary>
        /// Assigns 70 mount properties across seven families. Ravens appear only here, because they
        /// have no wild attacks. The dragon mount attacks are left to RegisterDragonAttacks.
        /// </summary>
        private static void RegisterMountAttacks(string bundleName)
        {
            RegisterHorseMountAttacks(bundleName);
            RegisterUnicornMountAttacks(bundleName);
            RegisterPegasusMountAttacks(bundleName);
            RegisterUndeadHorseMountAttacks(bundleName);
            RegisterDeerMountAttacks(bundleName);
            RegisterWolfMountAttacks(bundleName);
            RegisterRavenAttacks(bundleName);
        }

        /// <summary>
        /// Prefab names are built as mm_&lt;creature&gt;_&lt;variant&gt;_wild_&lt;attack&gt;; for
        /// HorseGrayWildKick that is mm_horse_gray_wild_kick. The _wild_ part matters beyond
        /// loading, because RefreshConfigsFromPrefabs only picks up prefabs whose names contain
        /// _wild_ or _mount_.
        /// </summary>
        private static void RegisterHorseWildAttacks(string bundleName)
        {
            HorseWhiteWildKick = new Item(bundleName, "mm_horse_white_wild_kick", "assets");
            HorseWhiteWildStomp = new Item(bundleName, "mm_horse_white_wild_stomp", "assets");
            HorseBlackWildKick = new Item(bundleName, "mm_horse_black_wild_kick", "assets");
            HorseBlackWildStomp = new Item(bundleName, "mm_horse_black_wild_stomp", "assets");
            HorseGrayWildKick = new Item(bundleName, "mm_horse_gray_wild_kick", "assets");
            HorseGrayWildStomp = new Item(bundleName, "mm_horse_gray_wild_stomp", "assets");
            HorseBrownWildKick = new Item(bundleName, "mm_horse_brown_wild_kick", "assets");
            HorseBrownWildStomp = new Item(bundleName, "mm_horse_brown_wild_stomp", "assets");
            HorsePalominoWildKick = new Item(bundleName, "mm_horse_palomino_wild_kick", "assets");
            HorsePalominoWildStomp = new Item(bundleName, "mm_horse_palomino_wild_stomp", "assets");
            HorseCosmicWildKick = new Item(bundleName, "mm_horse_cosmic_wild_kick", "assets");
            HorseCosmicWildStomp = new Item(bundleName, "mm_horse_cosmic_wild_stomp", "assets");

        }

        /// <summary>
        /// Mirrors RegisterHorseWildAttacks with _mount_ in each prefab name, e.g.
        /// mm_horse_white_mount_kick for HorseWhiteMountKick. Each horse variant therefore has two
        /// distinct prefabs and, since YAML entries are keyed by prefab name, two distinct entries
        /// that can be tuned separately.
        /// </summary>
        private static void RegisterHorseMountAttacks(string bundleName) 
        {
            HorseWhiteMountKick = new Item(bundleName, "mm_horse_white_mount_kick", "assets");
            HorseWhiteMountStomp = new Item(bundleName, "mm_horse_white_mount_stomp", "assets");
            HorseBlackMountKick = new Item(bundleName, "mm_horse_black_mount_kick", "assets");
            HorseBlackMountStomp = new Item(bundleName, "mm_horse_black_mount_stomp", "assets");
            HorseGrayMountKick = new Item(bundleName, "mm_horse_gray_mount_kick", "assets");
            HorseGrayMountStomp = new Item(bundleName, "mm_horse_gray_mount_stomp", "assets");
            HorseBrownMountKick = new Item(bundleName, "mm_horse_brown_mount_kick", "assets");
            HorseBrownMountStomp = new Item(bundleName, "mm_horse_brown_mount_stomp", "assets");
            HorsePalominoMountKick = new Item(bundleName, "mm_horse_palomino_mount_kick", "assets");
            HorsePalominoMountStomp = new Item(bundleName, "mm_horse_palomino_mount_stomp", "assets");
            HorseCosmicMountKick = new Item(bundleName, "mm_horse_cosmic_mount_kick", "assets");
            HorseCosmicMountStomp = new Item(bundleName, "mm_horse_cosmic_mount_stomp", "assets");
        }

        /// <summary>
        /// Two unicorn variants, white and black, each with a kick and a stomp, make four items.
        /// The prefab names follow mm_unicorn_&lt;color&gt;_wild_&lt;attack&gt;.
        /// </summary>
        private static void RegisterUnicornWildAttacks(string bundleName)
        {
            UnicornWhiteWildKick = new Item(bundleName, "mm_unicorn_white_wild_kick", "assets");
            UnicornWhiteWildStomp = new Item(bundleName, "mm_unicorn_white_wild_stomp", "assets");
            UnicornBlackWildKick = new Item(bundleName, "mm_unicorn_black_wild_kick", "assets");
            UnicornBlackWildStomp = new Item(bundleName, "mm_unicorn_black_wild_stomp", "assets");
        }

        /// <summary>
        /// Mount side of the unicorns: the same four attacks, loaded from the _mount_ prefabs, for
        /// example mm_unicorn_black_mount_stomp.
        /// </summary>
        private static void RegisterUnicornMountAttacks(string bundleName)
        {
            UnicornWhiteMountKick = new Item(bundleName, "mm_unicorn_white_mount_kick", "assets");
            UnicornWhiteMountStomp = new Item(bundleName, "mm_unicorn_white_mount_stomp", "assets");
            UnicornBlackMountKick = new Item(bundleName, "mm_unicorn_black_mount_kick", "assets");
            UnicornBlackMountStomp = new Item(bundleName, "mm_unicorn_black_mount_stomp", "assets");
        }

        /// <summary>
        /// Two pegasus variants with a kick and a stomp each, four items, from prefabs such as
        /// mm_pegasus_white_wild_kick.
        /// </summary>
        private static void RegisterPegasusWildAttacks(string bundleName)
        {
            PegasusWhiteWildKick = new Item(bundleName, "mm_pegasus_white_wild_kick", "assets");
            PegasusWhiteWildStomp = new Item(bundleName, "mm_pegasus_white_wild_stomp", "assets");
            PegasusBlackWildKick = new Item(bundleName, "mm_pegasus_black_wild_kick", "assets");
            PegasusBlackWildStomp = new Item(bundleName, "mm_pegasus_black_wild_stomp", "assets");
        }

        /// <summary>
        /// Mount side of the pegasus variants, loaded from prefab names with _mount_ in place of
        /// _wild_.
        /// </summary>
        private static void RegisterPegasusMountAttacks(string bundleName)
        {
            PegasusWhiteMountKick = new Item(bundleName, "mm_pegasus_white_mount_kick", "assets");
            PegasusWhiteMountStomp = new Item(bundleName, "mm_pegasus_white_mount_stomp", "assets");
            PegasusBlackMountKick = new Item(bundleName, "mm_pegasus_black_mount_kick", "assets");
            PegasusBlackMountStomp = new Item(bundleName, "mm_pegasus_black_mount_stomp", "assets");
        }

        /// <summary>
        /// Undead variants are named by element rather than color: fire, ice, toxic, rotten and
        /// cosmic. That gives ten wild items from prefabs such as mm_undead_ice_wild_stomp. The
        /// property names start with Undead and leave out the Horse that the method name carries.
        /// </summary>
        private static void RegisterUndeadHorseWildAttacks(string bundleName)
        {
            UndeadFireWildKick = new Item(bundleName, "mm_undead_fire_wild_kick", "assets");
            UndeadFireWildStomp = new Item(bundleName, "mm_undead_fire_wild_stomp", "assets");
            UndeadIceWildKick = new Item(bundleName, "mm_undead_ice_wild_kick", "assets");
            UndeadIceWildStomp = new Item(bundleName, "mm_undead_ice_wild_stomp", "assets");
            UndeadToxicWildKick = new Item(bundleName, "mm_undead_toxic_wild_kick", "assets");
            UndeadToxicWildStomp = new Item(bundleName, "mm_undead_toxic_wild_stomp", "assets");
            UndeadRottenWildKick = new Item(bundleName, "mm_undead_rotten_wild_kick", "assets");
            UndeadRottenWildStomp = new Item(bundleName, "mm_undead_rotten_wild_stomp", "assets");
            UndeadCosmicWildKick = new Item(bundleName, "mm_undead_cosmic_wild_kick", "assets");
            UndeadCosmicWildStomp = new Item(bundleName, "mm_undead_cosmic_wild_stomp", "assets");
        }

        /// <summary>
        /// Mount side of the five undead variants, ten items. UndeadToxicMountKick, for example,
        /// loads mm_undead_toxic_mount_kick.
        /// </summary>
        private static void RegisterUndeadHorseMountAttacks(string bundleName)
        {
            UndeadFireMountKick = new Item(bundleName, "mm_undead_fire_mount_kick", "assets");
            UndeadFireMountStomp = new Item(bundleName, "mm_undead_fire_mount_stomp", "assets");
            UndeadIceMountKick = new Item(bundleName, "mm_undead_ice_mount_kick", "assets");
            UndeadIceMountStomp = new Item(bundleName, "mm_undead_ice_mount_stomp", "assets");
            UndeadToxicMountKick = new Item(bundleName, "mm_undead_toxic_mount_kick", "assets");
            UndeadToxicMountStomp = new Item(bundleName, "mm_undead_toxic_mount_stomp", "assets");
            UndeadRottenMountKick = new Item(bundleName, "mm_undead_rotten_mount_kick", "assets");
            UndeadRottenMountStomp = new Item(bundleName, "mm_undead_rotten_mount_stomp", "assets");
            UndeadCosmicMountKick = new Item(bundleName, "mm_undead_cosmic_mount_kick", "assets");
            UndeadCosmicMountStomp = new Item(bundleName, "mm_undead_cosmic_mount_stomp", "assets");
        }

        /// <summary>
        /// Eight deer variants make sixteen items. The magic variants put magic between color and
        /// context in the prefab name, so DeerRedMagicWildKick loads mm_deer_red_magic_wild_kick,
        /// while plain DeerRedWildKick loads mm_deer_red_wild_kick.
        /// </summary>
        private static void RegisterDeerWildAttacks(string bundleName) 
        {
            DeerWhiteWildKick = new Item(bundleName, "mm_deer_white_wild_kick", "assets");
            DeerWhiteWildStomp = new Item(bundleName, "mm_deer_white_wild_stomp", "assets");
            DeerBlackWildKick = new Item(bundleName, "mm_deer_black_wild_kick", "assets");
            DeerBlackWildStomp = new Item(bundleName, "mm_deer_black_wild_stomp", "assets");
            DeerRedWildKick = new Item(bundleName, "mm_deer_red_wild_kick", "assets");
            DeerRedWildStomp = new Item(bundleName, "mm_deer_red_wild_stomp", "assets");
            DeerBrownWildKick = new Item(bundleName, "mm_deer_brown_wild_kick", "assets");
            DeerBrownWildStomp = new Item(bundleName, "mm_deer_brown_wild_stomp", "assets");
            DeerWhiteMagicWildKick = new Item(bundleName, "mm_deer_white_magic_wild_kick", "assets");
            DeerWhiteMagicWildStomp = new Item(bundleName, "mm_deer_white_magic_wild_stomp", "assets");
            DeerBlackMagicWildKick = new Item(bundleName, "mm_deer_black_magic_wild_kick", "assets");
            DeerBlackMagicWildStomp = new Item(bundleName, "mm_deer_black_magic_wild_stomp", "assets");
            DeerRedMagicWildKick = new Item(bundleName, "mm_deer_red_magic_wild_kick", "assets");
            DeerRedMagicWildStomp = new Item(bundleName, "mm_deer_red_magic_wild_stomp", "assets");
            DeerCosmicWildKick = new Item(bundleName, "mm_deer_cosmic_wild_kick", "assets");
            DeerCosmicWildStomp = new Item(bundleName, "mm_deer_cosmic_wild_stomp", "assets");
        }

        /// <summary>
        /// Mount side of all eight deer variants, magic ones included, with _mount_ in each prefab
        /// name, e.g. mm_deer_white_magic_mount_stomp.
        /// </summary>
        private static void RegisterDeerMountAttacks(string bundleName)
        {
            DeerWhiteMountKick = new Item(bundleName, "mm_deer_white_mount_kick", "assets");
            DeerWhiteMountStomp = new Item(bundleName, "mm_deer_white_mount_stomp", "assets");
            DeerBlackMountKick = new Item(bundleName, "mm_deer_black_mount_kick", "assets");
            DeerBlackMountStomp = new Item(bundleName, "mm_deer_black_mount_stomp", "assets");
            DeerRedMountKick = new Item(bundleName, "mm_deer_red_mount_kick", "assets");
            DeerRedMountStomp = new Item(bundleName, "mm_deer_red_mount_stomp", "assets");
            DeerBrownMountKick = new Item(bundleName, "mm_deer_brown_mount_kick", "assets");
            DeerBrownMountStomp = new Item(bundleName, "mm_deer_brown_mount_stomp", "assets");
            DeerWhiteMagicMountKick = new Item(bundleName, "mm_deer_white_magic_mount_kick", "assets");
            DeerWhiteMagicMountStomp = new Item(bundleName, "mm_deer_white_magic_mount_stomp", "assets");
            DeerBlackMagicMountKick = new Item(bundleName, "mm_deer_black_magic_mount_kick", "assets");
            DeerBlackMagicMountStomp = new Item(bundleName, "mm_deer_black_magic_mount_stomp", "assets");
            DeerRedMagicMountKick = new Item(bundleName, "mm_deer_red_magic_mount_kick", "assets");
            DeerRedMagicMountStomp = new Item(bundleName, "mm_deer_red_magic_mount_stomp", "assets");
            DeerCosmicMountKick = new Item(bundleName, "mm_deer_cosmic_mount_kick", "assets");
            DeerCosmicMountStomp = new Item(bundleName, "mm_deer_cosmic_mount_stomp", "assets");
        }

        /// <summary>
        /// Six wolf variants with a bite and a swipe each make twelve items. Timber and star sit in
        /// the variant slot where the other wolves have a color.
        /// </summary>
        private static void RegisterWolfWildAttacks(string bundleName)
        {
            WolfWhiteWildBite = new Item(bundleName, "mm_wolf_white_wild_bite", "assets");
            WolfWhiteWildSwipe = new Item(bundleName, "mm_wolf_white_wild_swipe", "assets");
            WolfBlackWildBite = new Item(bundleName, "mm_wolf_black_wild_bite", "assets");
            WolfBlackWildSwipe = new Item(bundleName, "mm_wolf_black_wild_swipe", "assets");
            WolfGrayWildBite = new Item(bundleName, "mm_wolf_gray_wild_bite", "assets");
            WolfGrayWildSwipe = new Item(bundleName, "mm_wolf_gray_wild_swipe", "assets");
            WolfTimberWildBite = new Item(bundleName, "mm_wolf_timber_wild_bite", "assets");
            WolfTimberWildSwipe = new Item(bundleName, "mm_wolf_timber_wild_swipe", "assets");
            WolfStarWildBite = new Item(bundleName, "mm_wolf_star_wild_bite", "assets");
            WolfStarWildSwipe = new Item(bundleName, "mm_wolf_star_wild_swipe", "assets");
            WolfCosmicWildBite = new Item(bundleName, "mm_wolf_cosmic_wild_bite", "assets");
            WolfCosmicWildSwipe = new Item(bundleName, "mm_wolf_cosmic_wild_swipe", "assets");
        }

        /// <summary>
        /// Mount side of the six wolf variants, twelve items, from prefabs such as
        /// mm_wolf_timber_mount_swipe.
        /// </summary>
        private static void RegisterWolfMountAttacks(string bundleName)
        {
            WolfWhiteMountBite = new Item(bundleName, "mm_wolf_white_mount_bite", "assets");
            WolfWhiteMountSwipe = new Item(bundleName, "mm_wolf_white_mount_swipe", "assets");
            WolfBlackMountBite = new Item(bundleName, "mm_wolf_black_mount_bite", "assets");
            WolfBlackMountSwipe = new Item(bundleName, "mm_wolf_black_mount_swipe", "assets");
            WolfGrayMountBite = new Item(bundleName, "mm_wolf_gray_mount_bite", "assets");
            WolfGrayMountSwipe = new Item(bundleName, "mm_wolf_gray_mount_swipe", "assets");
            WolfTimberMountBite = new Item(bundleName, "mm_wolf_timber_mount_bite", "assets");
            WolfTimberMountSwipe = new Item(bundleName, "mm_wolf_timber_mount_swipe", "assets");
            WolfStarMountBite = new Item(bundleName, "mm_wolf_star_mount_bite", "assets");
            WolfStarMountSwipe = new Item(bundleName, "mm_wolf_star_mount_swipe", "assets");
            WolfCosmicMountBite = new Item(bundleName, "mm_wolf_cosmic_mount_bite", "assets");
            WolfCosmicMountSwipe = new Item(bundleName, "mm_wolf_cosmic_mount_swipe", "assets");
        }

        /// <summary>
        /// Raven prefab names do contain _mount_, e.g. mm_raven_gray_mount_claw for RavenGrayClaw,
        /// even though the property names don't. That substring is what lets
        /// RefreshConfigsFromPrefabs pick them up. Each of the six variants has a bite and a claw,
        /// twelve items in all.
        /// </summary>
        private static void RegisterRavenAttacks(string bundleName)
        {
            RavenWhiteBite = new Item(bundleName, "mm_raven_white_mount_bite", "assets");
            RavenWhiteClaw = new Item(bundleName, "mm_raven_white_mount_claw", "assets");
            RavenBlackBite = new Item(bundleName, "mm_raven_black_mount_bite", "assets");
            RavenBlackClaw = new Item(bundleName, "mm_raven_black_mount_claw", "assets");
            RavenGrayBite = new Item(bundleName, "mm_raven_gray_mount_bite", "assets");
            RavenGrayClaw = new Item(bundleName, "mm_raven_gray_mount_claw", "assets");
            // Two-color variants are written as one word in the prefab name, blackwhite and
            // blackyellow, while the property names split them as BlackWhite and BlackYellow.
            RavenBlackWhiteBite = new Item(bundleName, "mm_raven_blackwhite_mount_bite", "assets");
            RavenBlackWhiteClaw = new Item(bundleName, "mm_raven_blackwhite_mount_claw", "assets");
            RavenBlackYellowBite = new Item(bundleName, "mm_raven_blackyellow_mount_bite", "assets");
            RavenBlackYellowClaw = new Item(bundleName, "mm_raven_blackyellow_mount_claw", "assets");
            RavenCosmicBite = new Item(bundleName, "mm_raven_cosmic_mount_bite", "assets");
            RavenCosmicClaw = new Item(bundleName, "mm_raven_cosmic_mount_claw", "assets");
        }

        /// <summary>
        /// Handles both contexts for each of five colors, alternating a block of eight wild attacks
        /// with a block of eight mount attacks, 80 items in all. Left and right claws and wings are
        /// separate prefabs, e.g. mm_dragon_red_wild_claw_left and mm_dragon_red_wild_claw_right,
        /// so they get separate YAML entries that can be tuned apart.
        /// </summary>
        private static void RegisterDragonAttacks(string bundleName)
        {
            //Tame
            DragonRedWildBite = new Item(bundleName, "mm_dragon_red_wild_bite", "assets");
            DragonRedWildClawLeft = new Item(bundleName, "mm_dragon_red_wild_claw_left", "assets");
            DragonRedWildClawRight = new Item(bundleName, "mm_dragon_red_wild_claw_right", "assets");
            DragonRedWildWingLeft = new Item(bundleName, "mm_dragon_red_wild_wing_left", "assets");
            DragonRedWildWingRight = new Item(bundleName, "mm_dragon_red_wild_wing_right", "assets");
            DragonRedWildSlam = new Item(bundleName, "mm_dragon_red_wild_slam", "assets");
            DragonRedWildTail = new Item(bundleName, "mm_dragon_red_wild_tail", "assets");
            DragonRedWildRoar = new Item(bundleName, "mm_dragon_red_wild_roar", "assets");
            //Pet
            DragonRedMountBite = new Item(bundleName, "mm_dragon_red_mount_bite", "assets");
            DragonRedMountClawLeft = new Item(bundleName, "mm_dragon_red_mount_claw_left", "assets");
            DragonRedMountClawRight = new Item(bundleName, "mm_dragon_red_mount_claw_right", "assets");
            DragonRedMountWingLeft = new Item(bundleName, "mm_dragon_red_mount_wing_left", "assets");
            DragonRedMountWingRight = new Item(bundleName, "mm_dragon_red_mount_wing_right", "assets");
            DragonRedMountSlam = new Item(bundleName, "mm_dragon_red_mount_slam", "assets");
            DragonRedMountTail = new Item(bundleName, "mm_dragon_red_mount_tail", "assets");
            DragonRedMountRoar = new Item(bundleName, "mm_dragon_red_mount_roar", "assets");
            //Tame
            DragonBlackWildBite = new Item(bundleName, "mm_dragon_black_wild_bite", "assets");
            DragonBlackWildClawLeft = new Item(bundleName, "mm_dragon_black_wild_claw_left", "assets");
            DragonBlackWildClawRight = new Item(bundleName, "mm_dragon_black_wild_claw_right", "assets");
            DragonBlackWildWingLeft = new Item(bundleName, "mm_dragon_black_wild_wing_left", "assets");
            DragonBlackWildWingRight = new Item(bundleName, "mm_dragon_black_wild_wing_right", "assets");
            DragonBlackWildSlam = new Item(bundleName, "mm_dragon_black_wild_slam", "assets");
            DragonBlackWildTail = new Item(bundleName, "mm_dragon_black_wild_tail", "assets");
            DragonBlackWildRoar = new Item(bundleName, "mm_dragon_black_wild_roar", "assets");
            //Pet
            DragonBlackMountBite = new Item(bundleName, "mm_dragon_black_mount_bite", "assets");
            DragonBlackMountClawLeft = new Item(bundleName, "mm_dragon_black_mount_claw_left", "assets");
            DragonBlackMountClawRight = new Item(bundleName, "mm_dragon_black_mount_claw_right", "assets");
            DragonBlackMountWingLeft = new Item(bundleName, "mm_dragon_black_mount_wing_left", "assets");
            DragonBlackMountWingRight = new Item(bundleName, "mm_dragon_black_mount_wing_right", "assets");
            DragonBlackMountSlam = new Item(bundleName, "mm_dragon_black_mount_slam", "assets");
            DragonBlackMountTail = new Item(bundleName, "mm_dragon_black_mount_tail", "assets");
            DragonBlackMountRoar = new Item(bundleName, "mm_dragon_black_mount_roar", "assets");
            //Tame
            DragonGreenWildBite = new Item(bundleName, "mm_dragon_green_wild_bite", "assets");
            DragonGreenWildClawLeft = new Item(bundleName, "mm_dragon_green_wild_claw_left", "assets");
            DragonGreenWildClawRight = new Item(bundleName, "mm_dragon_green_wild_claw_right", "assets");
            DragonGreenWildWingLeft = new Item(bundleName, "mm_dragon_green_wild_wing_left", "assets");
            DragonGreenWildWingRight = new Item(bundleName, "mm_dragon_green_wild_wing_right", "assets");
            DragonGreenWildSlam = new Item(bundleName, "mm_dragon_green_wild_slam", "assets");
            DragonGreenWildTail = new Item(bundleName, "mm_dragon_green_wild_tail", "assets");
            DragonGreenWildRoar = new Item(bundleName, "mm_dragon_green_wild_roar", "assets");
            //Pet
            DragonGreenMountBite = new Item(bundleName, "mm_dragon_green_mount_bite", "assets");
            DragonGreenMountClawLeft = new Item(bundleName, "mm_dragon_green_mount_claw_left", "assets");
            DragonGreenMountClawRight = new Item(bundleName, "mm_dragon_green_mount_claw_right", "assets");
            DragonGreenMountWingLeft = new Item(bundleName, "mm_dragon_green_mount_wing_left", "assets");
            DragonGreenMountWingRight = new Item(bundleName, "mm_dragon_green_mount_wing_right", "assets");
            DragonGreenMountSlam = new Item(bundleName, "mm_dragon_green_mount_slam", "assets");
            DragonGreenMountTail = new Item(bundleName, "mm_dragon_green_mount_tail", "assets");
            DragonGreenMountRoar = new Item(bundleName, "mm_dragon_green_mount_roar", "assets");
            //Tame
            DragonBrownWildBite = new Item(bundleName, "mm_dragon_brown_wild_bite", "assets");
            DragonBrownWildClawLeft = new Item(bundleName, "mm_dragon_brown_wild_claw_left", "assets");
            DragonBrownWildClawRight = new Item(bundleName, "mm_dragon_brown_wild_claw_right", "assets");
            DragonBrownWildWingLeft = new Item(bundleName, "mm_dragon_brown_wild_wing_left", "assets");
            DragonBrownWildWingRight = new Item(bundleName, "mm_dragon_brown_wild_wing_right", "assets");
            DragonBrownWildSlam = new Item(bundleName, "mm_dragon_brown_wild_slam", "assets");
            DragonBrownWildTail = new Item(bundleName, "mm_dragon_brown_wild_tail", "assets");
            DragonBrownWildRoar = new Item(bundleName, "mm_dragon_brown_wild_roar", "assets");
            //Pet
            DragonBrownMountBite = new Item(bundleName, "mm_dragon_brown_mount_bite", "assets");
            DragonBrownMountClawLeft = new Item(bundleName, "mm_dragon_brown_mount_claw_left", "assets");
            DragonBrownMountClawRight = new Item(bundleName, "mm_dragon_brown_mount_claw_right", "assets");
            DragonBrownMountWingLeft = new Item(bundleName, "mm_dragon_brown_mount_wing_left", "assets");
            DragonBrownMountWingRight = new Item(bundleName, "mm_dragon_brown_mount_wing_right", "assets");
            DragonBrownMountSlam = new Item(bundleName, "mm_dragon_brown_mount_slam", "assets");
            DragonBrownMountTail = new Item(bundleName, "mm_dragon_brown_mount_tail", "assets");
            DragonBrownMountRoar = new Item(bundleName, "mm_dragon_brown_mount_roar", "assets");
            //Tame
            DragonCosmicWildBite = new Item(bundleName, "mm_dragon_cosmic_wild_bite", "assets");
            DragonCosmicWildClawLeft = new Item(bundleName, "mm_dragon_cosmic_wild_claw_left", "assets");
            DragonCosmicWildClawRight = new Item(bundleName, "mm_dragon_cosmic_wild_claw_right", "assets");
            DragonCosmicWildWingLeft = new Item(bundleName, "mm_dragon_cosmic_wild_wing_left", "assets");
            DragonCosmicWildWingRight = new Item(bundleName, "mm_dragon_cosmic_wild_wing_right", "assets");
            DragonCosmicWildSlam = new Item(bundleName, "mm_dragon_cosmic_wild_slam", "assets");
            DragonCosmicWildTail = new Item(bundleName, "mm_dragon_cosmic_wild_tail", "assets");
            DragonCosmicWildRoar = new Item(bundleName, "mm_dragon_cosmic_wild_roar", "assets");
            //Pet
            DragonCosmicMountBite = new Item(bundleName, "mm_dragon_cosmic_mount_bite", "assets");
            DragonCosmicMountClawLeft = new Item(bundleName, "mm_dragon_cosmic_mount_claw_left", "assets");
            DragonCosmicMountClawRight = new Item(bundleName, "mm_dragon_cosmic_mount_claw_right", "assets");
            DragonCosmicMountWingLeft = new Item(bundleName, "mm_dragon_cosmic_mount_wing_left", "assets");
            DragonCosmicMountWingRight = new Item(bundleName, "mm_dragon_cosmic_mount_wing_right", "assets");
            DragonCosmicMountSlam = new Item(bundleName, "mm_dragon_cosmic_mount_slam", "assets");
            DragonCosmicMountTail = new Item(bundleName, "mm_dragon_cosmic_mount_tail", "assets");
            DragonCosmicMountRoar = new Item(bundleName, "mm_dragon_cosmic_mount_roar", "assets");
        }

        /// <summary>
        /// Register all attacks with YAML system.
        /// </summary>
        private static void RegisterAllAttacksWithYaml()
        {
            // Passes all 208 properties in one params array, grouped per creature with wild and
            // mount entries side by side. The grouping only sets the order of the RegisterAttack
            // calls. A property added above must also be listed here, or its item is created but
            // never reaches the YAML registry.
            RegisterAttacksWithYaml(
                // Horses
                HorseWhiteWildKick,   HorseWhiteWildStomp,   HorseWhiteMountKick,   HorseWhiteMountStomp,
                HorseBlackWildKick,   HorseBlackWildStomp,   HorseBlackMountKick,   HorseBlackMountStomp,
                HorseGrayWildKick,    HorseGrayWildStomp,    HorseGrayMountKick,    HorseGrayMountStomp,
                HorseBrownWildKick,   HorseBrownWildStomp,   HorseBrownMountKick,   HorseBrownMountStomp,
                HorsePalominoWildKick,HorsePalominoWildStomp,HorsePalominoMountKick,HorsePalominoMountStomp,
                HorseCosmicWildKick,  HorseCosmicWildStomp,  HorseCosmicMountKick,  HorseCosmicMountStomp,

                // Unicorns (2)
                UnicornWhiteWildKick, UnicornWhiteWildStomp, UnicornWhiteMountKick, UnicornWhiteMountStomp,
                UnicornBlackWildKick, UnicornBlackWildStomp, UnicornBlackMountKick, UnicornBlackMountStomp,

                // Pegasus (2)
                PegasusWhiteWildKick, PegasusWhiteWildStomp, PegasusWhiteMountKick, PegasusWhiteMountStomp,
                PegasusBlackWildKick, PegasusBlackWildStomp, PegasusBlackMountKick, PegasusBlackMountStomp,

                // Undead Horses (5)
                UndeadFireWildKick,   UndeadFireWildStomp,   UndeadFireMountKick,   UndeadFireMountStomp,
                UndeadIceWildKick,    UndeadIceWildStomp,    UndeadIceMountKick,    UndeadIceMountStomp,
                UndeadToxicWildKick,  UndeadToxicWildStomp,  UndeadToxicMountKick,  UndeadToxicMountStomp,
                UndeadRottenWildKick, UndeadRottenWildStomp, UndeadRottenMountKick, UndeadRottenMountStomp,
                UndeadCosmicWildKick, UndeadCosmicWildStomp, UndeadCosmicMountKick, UndeadCosmicMountStomp,

                // Deer Stags (8)
                DeerWhiteWildKick,      DeerWhiteWildStomp,      DeerWhiteMountKick,      DeerWhiteMountStomp,
                DeerBlackWildKick,      DeerBlackWildStomp,      DeerBlackMountKick,      DeerBlackMountStomp,
                DeerRedWildKick,        DeerRedWildStomp,        DeerRedMountKick,        DeerRedMountStomp,
                DeerBrownWildKick,      DeerBrownWildStomp,      DeerBrownMountKick,      DeerBrownMountStomp,
                DeerWhiteMagicWildKick, DeerWhiteMagicWildStomp, DeerWhiteMagicMountKick, DeerWhiteMagicMountStomp,
                DeerBlackMagicWildKick, DeerBlackMagicWildStomp, DeerBlackMagicMountKick, DeerBlackMagicMountStomp,
                DeerRedMagicWildKick,   DeerRedMagicWildStomp,   DeerRedMagicMountKick,   DeerRedMagicMountStomp,
                DeerCosmicWildKick,     DeerCosmicWildStomp,     DeerCosmicMountKick,     DeerCosmicMountStomp,

                // Wolves (6)
                WolfWhiteWildBite,  WolfWhiteWildSwipe,  WolfWhiteMountBite,  WolfWhiteMountSwipe,
                WolfBlackWildBite,  WolfBlackWildSwipe,  WolfBlackMountBite,  WolfBlackMountSwipe,
                WolfGrayWildBite,   WolfGrayWildSwipe,   WolfGrayMountBite,   WolfGrayMountSwipe,
                WolfTimberWildBite, WolfTimberWildSwipe, WolfTimberMountBite, WolfTimberMountSwipe,
                WolfStarWildBite,   WolfStarWildSwipe,   WolfStarMountBite,   WolfStarMountSwipe,
                WolfCosmicWildBite, WolfCosmicWildSwipe, WolfCosmicMountBite, WolfCosmicMountSwipe,

                // Ravens
                RavenWhiteBite,      RavenWhiteClaw,
                RavenBlackBite,      RavenBlackClaw,
                RavenGrayBite,       RavenGrayClaw,
                RavenBlackWhiteBite, RavenBlackWhiteClaw,
                RavenBlackYellowBite,RavenBlackYellowClaw,
                RavenCosmicBite,     RavenCosmicClaw,

                // Dragons (lots of them)
                DragonRedWildBite, DragonRedWildClawLeft, DragonRedWildClawRight, DragonRedWildWingLeft, DragonRedWildWingRight, DragonRedWildSlam, DragonRedWildTail, DragonRedWildRoar,
                DragonRedMountBite, DragonRedMountClawLeft, DragonRedMountClawRight, DragonRedMountWingLeft, DragonRedMountWingRight, DragonRedMountSlam, DragonRedMountTail, DragonRedMountRoar,

                DragonBlackWildBite, DragonBlackWildClawLeft, DragonBlackWildClawRight, DragonBlackWildWingLeft, DragonBlackWildWingRight, DragonBlackWildSlam, DragonBlackWildTail, DragonBlackWildRoar,
                DragonBlackMountBite, DragonBlackMountClawLeft, DragonBlackMountClawRight, DragonBlackMountWingLeft, DragonBlackMountWingRight, DragonBlackMountSlam, DragonBlackMountTail, DragonBlackMountRoar,

                DragonGreenWildBite, DragonGreenWildClawLeft, DragonGreenWildClawRight, DragonGreenWildWingLeft, DragonGreenWildWingRight, DragonGreenWildSlam, DragonGreenWildTail, DragonGreenWildRoar,
                DragonGreenMountBite, DragonGreenMountClawLeft, DragonGreenMountClawRight, DragonGreenMountWingLeft, DragonGreenMountWingRight, DragonGreenMountSlam, DragonGreenMountTail, DragonGreenMountRoar,

                DragonBrownWildBite, DragonBrownWildClawLeft, DragonBrownWildClawRight, DragonBrownWildWingLeft, DragonBrownWildWingRight, DragonBrownWildSlam, DragonBrownWildTail, DragonBrownWildRoar,
                DragonBrownMountBite, DragonBrownMountClawLeft, DragonBrownMountClawRight, DragonBrownMountWingLeft, DragonBrownMountWingRight, DragonBrownMountSlam, DragonBrownMountTail, DragonBrownMountRoar,

                DragonCosmicWildBite, DragonCosmicWildClawLeft, DragonCosmicWildClawRight, DragonCosmicWildWingLeft, DragonCosmicWildWingRight, DragonCosmicWildSlam, DragonCosmicWildTail, DragonCosmicWildRoar,
                DragonCosmicMountBite, DragonCosmicMountClawLeft, DragonCosmicMountClawRight, DragonCosmicMountWingLeft, DragonCosmicMountWingRight, DragonCosmicMountSlam, DragonCosmicMountTail, DragonCosmicMountRoar
            );

            // Called once, after every RegisterAttack call in the loop has finished, not once per
            // item.
            MagicalMounts.YAML.Attack.FinalizeAndSave();
            // Follows the save. This path reloads and applies the registry; RefreshAttackConfigs,
            // which also ends in FinalizeAndSave, does not call ReloadAndApply.
            MagicalMounts.YAML.Attack.ReloadAndApply();
        }

        /// <summary>
        /// Shared step for every item: it turns off ItemManager's configuration for the item,
        /// snapshots the prefab's stats and registers them. The registry key is item.Prefab.name,
        /// which for items built in this class is the prefab name passed to the constructor, e.g.
        /// mm_wolf_star_mount_bite.
        /// </summary>
        private static void RegisterAttacksWithYaml(params Item[] items)
        {
            // Only an explicit null array returns here. An empty array simply makes the loop run
            // zero times.
            if (items == null) return;
            foreach (var item in items)
            {
                if (item == null) continue;
                // Disabled tells ItemManager not to offer its own configuration for this item. The
                // stats are handled through the YAML registry below instead.
                item.Configurable = Configurability.Disabled;
                // Stats are read before registering, so the new YAML entry starts from the
                // prefab's own values rather than from empty fields.
                var stats = ExtractAttackStats(item);
                // Registered under the prefab's name. RefreshAttackConfigs later looks configs up
                // by that same name, which is how the two paths find each other's entries.
                MagicalMounts.YAML.Attack.RegisterAttack(item.Prefab.name, stats);
            }
        }

        /// <summary>
        /// Copies combat values from the prefab's ItemDrop into a fresh AttackStats. Every copied
        /// value is a float, an int or a string, so later changes to the prefab don't show up in
        /// the snapshot. Every numeric field is given a value; only AttackStatusEffect can be left
        /// unassigned.
        /// </summary>
        private static AttackStats ExtractAttackStats(Item item)
        {
            // m_shared holds the item data common to all instances, which is where the attack
            // tuning sits. Reading it from the prefab gives the values the prefab holds at the
            // moment of the call.
            var sharedData = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
            var stats = new AttackStats();

            // Each damage type is copied one to one. A prefab with 30 slash and 10 fire yields
            // Slash 30 and Fire 10, and the other nine types take whatever the prefab holds,
            // usually 0.
            stats.Damage = new DamageValues
            {
                True = sharedData.m_damages.m_damage,
                Slash = sharedData.m_damages.m_slash,
                Pierce = sharedData.m_damages.m_pierce,
                Blunt = sharedData.m_damages.m_blunt,
                Chop = sharedData.m_damages.m_chop,
                Pickaxe = sharedData.m_damages.m_pickaxe,
                Fire = sharedData.m_damages.m_fire,
                Poison = sharedData.m_damages.m_poison,
                Frost = sharedData.m_damages.m_frost,
                Lightning = sharedData.m_damages.m_lightning,
                Spirit = sharedData.m_damages.m_spirit
            };

            // Knockback comes from the shared data's m_attackForce, while AttackStamina and the
            // three multipliers below come from the nested m_attack block. The two sources sit at
            // different levels of the shared data.
            stats.Knockback = sharedData.m_attackForce;
            stats.BackstabBonus = sharedData.m_backstabBonus;
            stats.AttackStamina = sharedData.m_attack.m_attackStamina;
            stats.DamageMultiplier = sharedData.m_attack.m_damageMultiplier;
            stats.ForceMultiplier = sharedData.m_attack.m_forceMultiplier;
            stats.StaggerMultiplier = sharedData.m_attack.m_staggerMultiplier;

            // Only the status effect's name is stored, as a string. When the prefab has no effect,
            // this method leaves AttackStatusEffect at whatever AttackStats gives it by default.
            if (sharedData.m_attackStatusEffect != null)
                stats.AttackStatusEffect = sharedData.m_attackStatusEffect.name;
            // The chance is copied whether or not a status effect exists, so a prefab without an
            // effect still gets a chance value in its snapshot.
            stats.AttackStatusEffectChance = sharedData.m_attackStatusEffectChance;
            stats.AttackRange = sharedData.m_attack.m_attackRange;
            stats.AttackAngle = sharedData.m_attack.m_attackAngle;
            stats.AttackHeight = sharedData.m_attack.m_attackHeight;
            stats.AttackRayWidth = sharedData.m_attack.m_attackRayWidth;
            // The AI fields are read from the shared data itself, not from m_attack, unlike the
            // range, angle, height and ray width just above.
            stats.AIAttackRange = sharedData.m_aiAttackRange;
            stats.AIAttackRangeMin = sharedData.m_aiAttackRangeMin;
            stats.AIAttackInterval = sharedData.m_aiAttackInterval;
            stats.AIAttackMaxAngle = sharedData.m_aiAttackMaxAngle;
            stats.SpeedFactor = sharedData.m_attack.m_speedFactor;
            stats.ToolTier = sharedData.m_toolTier;
            // Stamina and Cooldown are not read from the prefab: every snapshot sets them to 0.
            // This is separate from AttackStamina, which does come from m_attack.
            stats.Stamina = 0f;
            stats.Cooldown = 0f;

            return stats;
        }

        /// <summary>
        /// Rebuilds attack configs from the prefabs ObjectDB currently holds. Unlike RegisterAll,
        /// it takes no bundle name and does not read or set the static properties; it works only
        /// from what ObjectDB contains at the time of the call.
        /// </summary>
        public static void RefreshConfigsFromPrefabs()
        {
            // Without an ObjectDB there are no prefabs to read. The method returns before anything
            // is merged or saved, so not even FinalizeAndSave runs.
            if (ObjectDB.instance == null) return;

            var allAttackItems = new List<Item>();

            foreach (var prefab in ObjectDB.instance.m_items)
            {
                // A null entry in m_items is skipped rather than read. The prefix test is
                // case-sensitive, so a name starting with MM_ is passed over.
                if (prefab == null || !prefab.name.StartsWith("mm_")) continue;

                // Only process prefabs that look like attacks (contain _wild_ or _mount_ in name)
                if (!prefab.name.Contains("_wild_") && !prefab.name.Contains("_mount_")) continue;

                // Wraps the loaded prefab through the GameObject constructor rather than the
                // bundle one. These items live only in the local list and are never stored in the
                // static properties.
                var item = new Item(prefab, true);
                allAttackItems.Add(item);
            }

            // The array may be empty if no prefab passed the name tests. In that case no config is
            // touched, but RefreshAttackConfigs still reaches FinalizeAndSave.
            RefreshAttackConfigs(allAttackItems.ToArray());
        }
        /// <summary>
        /// For each item, either fills the gaps of its existing config from the prefab or registers
        /// a new config, then saves once after the loop. Existing values always win: a setting
        /// already present in a config is never replaced by the prefab's.
        /// </summary>
        private static void RefreshAttackConfigs(params Item[] items)
        {
            foreach (var item in items)
            {
                if (item == null) continue;

                // Looked up by prefab name, the same key RegisterAttacksWithYaml uses, so configs
                // written by RegisterAll are found here and merged rather than registered twice.
                var existing = YAML.Attack.GetConfig(item.Prefab.name);
                // Read even when a config exists, because MergeConfigs needs the prefab's values
                // to fill whatever fields the config lacks.
                var prefabStats = ExtractAttackStats(item);

                // The merge changes the object GetConfig returned, in place. Nothing here
                // registers it again.
                if (existing != null)
                {
                    // Merge: keep existing configured values, fill missing with prefab defaults
                    MergeConfigs(existing, prefabStats);
                }
                else
                {
                    // Register new attack config
                    YAML.Attack.RegisterAttack(item.Prefab.name, prefabStats);
                }
            }
            // Runs even when no item was found or changed, so calling RefreshConfigsFromPrefabs
            // with an empty ObjectDB item list still ends in a save.
            YAML.Attack.FinalizeAndSave();
        }

        /// <summary>
        /// Fills every null field of existing from prefab, in place, and leaves every non-null
        /// field alone. For example, a config with Slash 12 and no Fire, merged with a snapshot of
        /// Slash 20 and Fire 5, ends with Slash 12 and Fire 5. Stamina and Cooldown are not part of
        /// the merge, so they stay as the config has them.
        /// </summary>
        private static void MergeConfigs(AttackStats existing, AttackStats prefab)
        {
            // For each field: if existing is null, use prefab value
            // If existing has value, keep it

            // Damage
            if (existing.Damage == null && prefab.Damage != null)
            {
                // The whole Damage object is taken from prefab itself, not copied. That object was
                // built by ExtractAttackStats inside RefreshAttackConfigs and is used nowhere
                // else, so sharing it affects nothing else.
                existing.Damage = prefab.Damage; // copy entire damage block
            }
            else if (existing.Damage != null && prefab.Damage != null)
            {
                // Merge individual damage fields
                if (!existing.Damage.True.HasValue) existing.Damage.True = prefab.Damage.True;
                // A damage field the config sets to 0 counts as set and is kept. Only a missing
                // field is filled from the prefab, so writing 0 is how a config turns a damage
                // type off.
                if (!existing.Damage.Slash.HasValue) existing.Damage.Slash = prefab.Damage.Slash;
                if (!existing.Damage.Pierce.HasValue) existing.Damage.Pierce = prefab.Damage.Pierce;
                if (!existing.Damage.Blunt.HasValue) existing.Damage.Blunt = prefab.Damage.Blunt;
                if (!existing.Damage.Chop.HasValue) existing.Damage.Chop = prefab.Damage.Chop;
                if (!existing.Damage.Pickaxe.HasValue) existing.Damage.Pickaxe = prefab.Damage.Pickaxe;
                if (!existing.Damage.Fire.HasValue) existing.Damage.Fire = prefab.Damage.Fire;
                if (!existing.Damage.Poison.HasValue) existing.Damage.Poison = prefab.Damage.Poison;
                if (!existing.Damage.Frost.HasValue) existing.Damage.Frost = prefab.Damage.Frost;
                if (!existing.Damage.Lightning.HasValue) existing.Damage.Lightning = prefab.Damage.Lightning;
                if (!existing.Damage.Spirit.HasValue) existing.Damage.Spirit = prefab.Damage.Spirit;
            }

            // Simple fields
            if (!existing.Knockback.HasValue) existing.Knockback = prefab.Knockback;
            // Each simple field follows the same rule as the damage fields. A config with
            // Knockback 40 keeps 40; one without Knockback takes the prefab's m_attackForce value.
            if (!existing.BackstabBonus.HasValue) existing.BackstabBonus = prefab.BackstabBonus;
            if (!existing.AttackStamina.HasValue) existing.AttackStamina = prefab.AttackStamina;
            if (!existing.ToolTier.HasValue) existing.ToolTier = prefab.ToolTier;
            if (!existing.DamageMultiplier.HasValue) existing.DamageMultiplier = prefab.DamageMultiplier;
            if (!existing.ForceMultiplier.HasValue) existing.ForceMultiplier = prefab.ForceMultiplier;
            if (!existing.StaggerMultiplier.HasValue) existing.StaggerMultiplier = prefab.StaggerMultiplier;
            // The status effect is a string, so it is tested against null instead of HasValue. A
            // config that names an effect keeps it even if the prefab uses a different one.
            if (existing.AttackStatusEffect == null) existing.AttackStatusEffect = prefab.AttackStatusEffect;
            if (!existing.AttackStatusEffectChance.HasValue) existing.AttackStatusEffectChance = prefab.AttackStatusEffectChance;
            if (!existing.AttackRange.HasValue) existing.AttackRange = prefab.AttackRange;
            if (!existing.AttackAngle.HasValue) existing.AttackAngle = prefab.AttackAngle;
            if (!existing.AttackHeight.HasValue) existing.AttackHeight = prefab.AttackHeight;
            if (!existing.AttackRayWidth.HasValue) existing.AttackRayWidth = prefab.AttackRayWidth;
            if (!existing.AIAttackRange.HasValue) existing.AIAttackRange = prefab.AIAttackRange;
            if (!existing.AIAttackRangeMin.HasValue) existing.AIAttackRangeMin = prefab.AIAttackRangeMin;
            if (!existing.AIAttackInterval.HasValue) existing.AIAttackInterval = prefab.AIAttackInterval;
            if (!existing.AIAttackMaxAngle.HasValue) existing.AIAttackMaxAngle = prefab.AIAttackMaxAngle;
            // Last merged field. Each field is handled on its own, so a config can hold a mix of
            // user-set values and prefab values after a merge.
            if (!existing.SpeedFactor.HasValue) existing.SpeedFactor = prefab.SpeedFactor;
        }

    }
}

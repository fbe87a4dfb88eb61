/*
 * Loads the mod's items from an asset bundle, keeps a static handle to each, and sets up one YAML
 * settings file per item group. RegisterAll drives it. Four register methods call Create for every
 * prefab name, and Create builds an ItemManager item, turns off its ItemManager config and appends
 * it to one of four private lists: Named, Summons, Books or Transforms. RegisterAll then attaches
 * empty collector data to the cosmic cell, hands each list's items to that group's YAML handler,
 * saves the four files and reloads them. RefreshConfigsFromPrefabs later reads the same four lists
 * to refresh those files from the prefab names once ObjectDB exists.
 */
using ItemDataManager;
using System.Collections.Generic;
using System.Linq;

namespace MagicalMounts.Registration
{
    /// <summary>
    /// Holds one ItemManager Item for each summon, book and transform potion of the mounts, and for
    /// the items the code uses by name. RegisterAll assigns them, and the private setters keep other
    /// code from replacing them.
    /// </summary>
    public static class Item
    {
        //Named - taming food, capture cell, berry, Fader drops
        public static ItemManager.Item CosmicTreat { get; private set; }
        /// <summary>
        /// Read by RegisterAll right after RegisterNamedItems assigns it, to attach collector data
        /// to its prefab. Like every property here it is null until RegisterAll runs, so reading
        /// Prefab through it before then throws a NullReferenceException.
        /// </summary>
        public static ItemManager.Item CosmicCell { get; private set; }
        public static ItemManager.Item CosmicBerry { get; private set; }
        public static ItemManager.Item CosmicPotion { get; private set; }
        public static ItemManager.Item UnicornRainbow { get; private set; }
        //Summon - used directly, gives the mount
        public static ItemManager.Item HorseWhiteSummon { get; private set; }
        /// <summary>
        /// There are forty summon properties: six horses, two unicorns, two pegasus, five undead,
        /// eight deer, six wolves, six ravens and five dragons. RegisterSummons assigns them in
        /// this same order, and that is also the order in which their entries reach
        /// SummonYaml.Register.
        /// </summary>
        public static ItemManager.Item HorseBlackSummon { get; private set; }
        public static ItemManager.Item HorseGraySummon { get; private set; }
        public static ItemManager.Item HorseBrownSummon { get; private set; }
        public static ItemManager.Item HorsePalominoSummon { get; private set; }
        public static ItemManager.Item HorseCosmicSummon { get; private set; }
        public static ItemManager.Item UnicornWhiteSummon { get; private set; }
        public static ItemManager.Item UnicornBlackSummon { get; private set; }
        public static ItemManager.Item PegasusWhiteSummon { get; private set; }
        public static ItemManager.Item PegasusBlackSummon { get; private set; }
        public static ItemManager.Item UndeadFireSummon { get; private set; }
        public static ItemManager.Item UndeadIceSummon { get; private set; }
        public static ItemManager.Item UndeadToxicSummon { get; private set; }
        public static ItemManager.Item UndeadRottenSummon { get; private set; }
        public static ItemManager.Item UndeadCosmicSummon { get; private set; }
        public static ItemManager.Item DeerWhiteSummon { get; private set; }
        public static ItemManager.Item DeerBlackSummon { get; private set; }
        public static ItemManager.Item DeerRedSummon { get; private set; }
        public static ItemManager.Item DeerBrownSummon { get; private set; }
        public static ItemManager.Item DeerWhiteMagicSummon { get; private set; }
        public static ItemManager.Item DeerBlackMagicSummon { get; private set; }
        public static ItemManager.Item DeerRedMagicSummon { get; private set; }
        public static ItemManager.Item DeerCosmicSummon { get; private set; }
        public static ItemManager.Item WolfWhiteSummon { get; private set; }
        public static ItemManager.Item WolfBlackSummon { get; private set; }
        public static ItemManager.Item WolfGraySummon { get; private set; }
        public static ItemManager.Item WolfTimberSummon { get; private set; }
        public static ItemManager.Item WolfStarSummon { get; private set; }
        public static ItemManager.Item WolfCosmicSummon { get; private set; }
        public static ItemManager.Item RavenWhiteSummon { get; private set; }
        public static ItemManager.Item RavenBlackSummon { get; private set; }
        public static ItemManager.Item RavenGraySummon { get; private set; }
        public static ItemManager.Item RavenBlackWhiteSummon { get; private set; }
        public static ItemManager.Item RavenBlackYellowSummon { get; private set; }
        public static ItemManager.Item RavenCosmicSummon { get; private set; }
        public static ItemManager.Item DragonRedSummon { get; private set; }
        public static ItemManager.Item DragonBlackSummon { get; private set; }
        public static ItemManager.Item DragonGreenSummon { get; private set; }
        public static ItemManager.Item DragonBrownSummon { get; private set; }
        public static ItemManager.Item DragonCosmicSummon { get; private set; }
        //Book - adds the mount to the player's book
        public static ItemManager.Item HorseWhiteBook { get; private set; }
        /// <summary>
        /// The forty book properties match the summons one to one, with the same kind, colour and
        /// order. Keep the two groups in step when adding or removing a mount, or a summon ends up
        /// without its book or the reverse.
        /// </summary>
        public static ItemManager.Item HorseBlackBook { get; private set; }
        public static ItemManager.Item HorseGrayBook { get; private set; }
        public static ItemManager.Item HorseBrownBook { get; private set; }
        public static ItemManager.Item HorsePalominoBook { get; private set; }
        public static ItemManager.Item HorseCosmicBook { get; private set; }
        public static ItemManager.Item UnicornWhiteBook { get; private set; }
        public static ItemManager.Item UnicornBlackBook { get; private set; }
        public static ItemManager.Item PegasusWhiteBook { get; private set; }
        public static ItemManager.Item PegasusBlackBook { get; private set; }
        public static ItemManager.Item UndeadFireBook { get; private set; }
        public static ItemManager.Item UndeadIceBook { get; private set; }
        public static ItemManager.Item UndeadToxicBook { get; private set; }
        public static ItemManager.Item UndeadRottenBook { get; private set; }
        public static ItemManager.Item UndeadCosmicBook { get; private set; }
        public static ItemManager.Item DeerWhiteBook { get; private set; }
        public static ItemManager.Item DeerBlackBook { get; private set; }
        public static ItemManager.Item DeerRedBook { get; private set; }
        public static ItemManager.Item DeerBrownBook { get; private set; }
        public static ItemManager.Item DeerWhiteMagicBook { get; private set; }
        public static ItemManager.Item DeerBlackMagicBook { get; private set; }
        public static ItemManager.Item DeerRedMagicBook { get; private set; }
        public static ItemManager.Item DeerCosmicBook { get; private set; }
        public static ItemManager.Item WolfWhiteBook { get; private set; }
        public static ItemManager.Item WolfBlackBook { get; private set; }
        public static ItemManager.Item WolfGrayBook { get; private set; }
        public static ItemManager.Item WolfTimberBook { get; private set; }
        public static ItemManager.Item WolfStarBook { get; private set; }
        public static ItemManager.Item WolfCosmicBook { get; private set; }
        public static ItemManager.Item RavenWhiteBook { get; private set; }
        public static ItemManager.Item RavenBlackBook { get; private set; }
        public static ItemManager.Item RavenGrayBook { get; private set; }
        public static ItemManager.Item RavenBlackWhiteBook { get; private set; }
        public static ItemManager.Item RavenBlackYellowBook { get; private set; }
        public static ItemManager.Item RavenCosmicBook { get; private set; }
        public static ItemManager.Item DragonRedBook { get; private set; }
        public static ItemManager.Item DragonBlackBook { get; private set; }
        public static ItemManager.Item DragonGreenBook { get; private set; }
        public static ItemManager.Item DragonBrownBook { get; private set; }
        public static ItemManager.Item DragonCosmicBook { get; private set; }
        //Transform - the player becomes the game's creature; Mount.cs uses it as summon and book item
        public static ItemManager.Item HenTransform { get; private set; }
        /// <summary>
        /// There are sixty-nine transform properties. Their names and the prefab suffixes given in
        /// RegisterTransforms often differ: BearTransform loads potion_vanilla_Bjorn and
        /// DrakeTransform loads potion_vanilla_Hatchling. Search by the prefab string, not by the
        /// property name, when matching an entry in the transform YAML file.
        /// </summary>
        public static ItemManager.Item BoarTransform { get; private set; }
        public static ItemManager.Item NeckTransform { get; private set; }
        public static ItemManager.Item GreylingTransform { get; private set; }
        public static ItemManager.Item GreydwarfTransform { get; private set; }
        public static ItemManager.Item GreydwarfBruteTransform { get; private set; }
        public static ItemManager.Item GreydwarfShamanTransform { get; private set; }
        public static ItemManager.Item TrollTransform { get; private set; }
        public static ItemManager.Item SkeletonTransform { get; private set; }
        public static ItemManager.Item RancidRemainsTransform { get; private set; }
        public static ItemManager.Item GhostTransform { get; private set; }
        public static ItemManager.Item RootTransform { get; private set; }
        public static ItemManager.Item BearTransform { get; private set; }
        public static ItemManager.Item AbominationTransform { get; private set; }
        public static ItemManager.Item BlobTransform { get; private set; }
        public static ItemManager.Item OozerTransform { get; private set; }
        public static ItemManager.Item DraugrTransform { get; private set; }
        public static ItemManager.Item DraugrEliteTransform { get; private set; }
        public static ItemManager.Item LeechTransform { get; private set; }
        public static ItemManager.Item SurtlingTransform { get; private set; }
        public static ItemManager.Item WraithTransform { get; private set; }
        public static ItemManager.Item KvasturTransform { get; private set; }
        /// <summary>
        /// This loads potion_vanilla_Wolf, a transform into the game's wolf. It is a separate item
        /// from the six wolf summons and six wolf books above and is stored in a different list and
        /// file.
        /// </summary>
        public static ItemManager.Item WolfVanillaTransform { get; private set; }
        public static ItemManager.Item DrakeTransform { get; private set; }
        public static ItemManager.Item FenringTransform { get; private set; }
        public static ItemManager.Item StoneGolemTransform { get; private set; }
        public static ItemManager.Item BatTransform { get; private set; }
        public static ItemManager.Item UlvTransform { get; private set; }
        public static ItemManager.Item CultistTransform { get; private set; }
        public static ItemManager.Item DeathsquitoTransform { get; private set; }
        public static ItemManager.Item FulingTransform { get; private set; }
        public static ItemManager.Item FulingBerserkerTransform { get; private set; }
        public static ItemManager.Item FulingShamanTransform { get; private set; }
        public static ItemManager.Item GrowthTransform { get; private set; }
        public static ItemManager.Item LoxTransform { get; private set; }
        public static ItemManager.Item SeekerTransform { get; private set; }
        public static ItemManager.Item SeekerBroodTransform { get; private set; }
        public static ItemManager.Item SeekerSoldierTransform { get; private set; }
        public static ItemManager.Item TickTransform { get; private set; }
        public static ItemManager.Item GjallTransform { get; private set; }
        public static ItemManager.Item DvergrTransform { get; private set; }
        public static ItemManager.Item DvergrMageTransform { get; private set; }
        public static ItemManager.Item DvergrMageFireTransform { get; private set; }
        public static ItemManager.Item DvergrMageIceTransform { get; private set; }
        public static ItemManager.Item DvergrMageSupportTransform { get; private set; }
        public static ItemManager.Item CharredMarksmanTransform { get; private set; }
        public static ItemManager.Item CharredTwitcherTransform { get; private set; }
        public static ItemManager.Item CharredWarlockTransform { get; private set; }
        public static ItemManager.Item CharredWarriorTransform { get; private set; }
        public static ItemManager.Item FallenValkyrieTransform { get; private set; }
        public static ItemManager.Item BonemawTransform { get; private set; }
        public static ItemManager.Item VoltureTransform { get; private set; }
        public static ItemManager.Item MorgenTransform { get; private set; }
        public static ItemManager.Item LavaBlobTransform { get; private set; }
        public static ItemManager.Item AsksvinTransform { get; private set; }
        public static ItemManager.Item SerpentTransform { get; private set; }
        public static ItemManager.Item BrennaTransform { get; private set; }
        public static ItemManager.Item GeirrhafaTransform { get; private set; }
        public static ItemManager.Item ZilThungrTransform { get; private set; }
        public static ItemManager.Item ZilTransform { get; private set; }
        public static ItemManager.Item ThungrTransform { get; private set; }
        public static ItemManager.Item LordRetoTransform { get; private set; }
        public static ItemManager.Item EikthyrTransform { get; private set; }
        public static ItemManager.Item TheElderTransform { get; private set; }
        public static ItemManager.Item BonemassTransform { get; private set; }
        public static ItemManager.Item ModerTransform { get; private set; }
        public static ItemManager.Item YagluthTransform { get; private set; }
        public static ItemManager.Item TheQueenTransform { get; private set; }
        public static ItemManager.Item FaderTransform { get; private set; }

        // Each group has its own YAML file.
        private static readonly List<ItemManager.Item> Named = new(), Summons = new(), Books = new(), Transforms = new();

        /// <summary>
        /// Loads every item, then registers each group with its YAML handler. Register keeps the
        /// first entry per prefab name; the save runs after the whole group, the reload after the save.
        /// </summary>
        public static void RegisterAll(string bundleName)
        {
            // RegisterNamedItems has to run before the collector data is attached below, because
            // that step reads CosmicCell, which stays null until this call assigns it. Moving this
            // call later would throw there.
            RegisterNamedItems(bundleName);
            // Each register method both sets its properties and appends to its list. The YAML
            // loops below read only the lists, so an item that a register method does not pass
            // through Create never reaches any YAML file, even if a property holds it.
            RegisterSummons(bundleName);
            RegisterBooks(bundleName);
            // RegisterTransforms runs last. When it returns, all 154 properties are set: five
            // named items, forty summons, forty books and sixty-nine transforms. Each of the four
            // lists holds its group.
            RegisterTransforms(bundleName);
            // Every cosmic cell carries collector data from the start, empty until Collect captures a
            // creature into it. Items cloned from the prefab's item data copy it.
            CosmicCell.Prefab.GetComponent<ItemDrop>().m_itemData.Data().Add<Patches.Creature.Systems.Collect.CollectorItem>();

            // Each entry's key is the name of the prefab ItemManager loaded, and its value is
            // built from that prefab by YAML.Items.FromPrefab. The ! only silences the nullable
            // warning and adds no check at run time, so whatever FromPrefab returns is passed to
            // Register unchanged.
            foreach (var item in Named) MagicalMountsPlugin.ItemYaml.Register(item.Prefab.name, YAML.Items.FromPrefab(item.Prefab)!);
            // Summons go to SummonYaml, Books to BookYaml and Transforms to TransformYaml.
            // RefreshConfigsFromPrefabs uses the same pairing, so moving an item to another group
            // also moves its settings to another file under the same key.
            foreach (var item in Summons) MagicalMountsPlugin.SummonYaml.Register(item.Prefab.name, YAML.Items.FromPrefab(item.Prefab)!);
            foreach (var item in Books) MagicalMountsPlugin.BookYaml.Register(item.Prefab.name, YAML.Items.FromPrefab(item.Prefab)!);
            foreach (var item in Transforms) MagicalMountsPlugin.TransformYaml.Register(item.Prefab.name, YAML.Items.FromPrefab(item.Prefab)!);
            // All four handlers are saved before any of them is reloaded. Each group's reload
            // therefore follows its own save and also the saves of every other group. Splitting
            // these calls into per-group register, save and reload blocks would change that order.
            MagicalMountsPlugin.ItemYaml.FinalizeAndSave();
            MagicalMountsPlugin.SummonYaml.FinalizeAndSave();
            MagicalMountsPlugin.BookYaml.FinalizeAndSave();
            MagicalMountsPlugin.TransformYaml.FinalizeAndSave();
            // The reloads keep the same Item, Summon, Book, Transform order as the registration
            // and save phases above. Keep the three phases in matching order when adding a fifth
            // group.
            MagicalMountsPlugin.ItemYaml.ReloadAndApply();
            MagicalMountsPlugin.SummonYaml.ReloadAndApply();
            MagicalMountsPlugin.BookYaml.ReloadAndApply();
            MagicalMountsPlugin.TransformYaml.ReloadAndApply();
        }

        /// <summary>
        /// Loads one item from the bundle into its group. Its own ItemManager config entries are
        /// turned off, so it is edited only through its group's YAML file.
        /// </summary>
        private static ItemManager.Item Create(List<ItemManager.Item> group, string bundleName, string prefabName)
        {
            // Every item is built with the same bundleName and the same fixed "assets" argument,
            // so only prefabName tells items apart. The object initializer sets Configurable right
            // after construction, before the item reaches any list or property.
            var item = new ItemManager.Item(bundleName, prefabName, "assets") { Configurable = ItemManager.Configurability.Disabled };
            // Appending here is what makes the item visible to RegisterAll's YAML loops and to
            // RefreshConfigsFromPrefabs. Nothing ever removes an entry, so calling Create twice
            // with one prefab name puts that name in the group twice, once per ItemManager item.
            group.Add(item);
            // The same instance is stored in the list and returned for the caller's property, so a
            // property and its list entry always refer to one object. A change made through either
            // is seen through both.
            return item;
        }

        /// <summary>
        /// Each string is both the prefab name looked up in the bundle and the key of the item's YAML
        /// entry. Renaming one means settings saved under the old name are no longer matched.
        /// </summary>
        private static void RegisterNamedItems(string bundleName)
        {
            // These five items all go into Named and so into ItemYaml. CosmicCell is the only one
            // that RegisterAll changes after loading, by adding collector data to its prefab's
            // item data.
            CosmicTreat = Create(Named, bundleName, "mm_cosmic_treat");
            CosmicCell = Create(Named, bundleName, "mm_cosmic_cell");
            CosmicBerry = Create(Named, bundleName, "mm_cosmic_berry");
            CosmicPotion = Create(Named, bundleName, "mm_cosmic_potion");
            // UnicornRainbow is the only named item whose prefab name does not begin with
            // mm_cosmic_. It still belongs to Named, not to the unicorn summons or books.
            UnicornRainbow = Create(Named, bundleName, "mm_unicorn_rainbow");
        }

        /// <summary>
        /// mm_&lt;kind&gt;_&lt;colour&gt;_summon, the names the boss pools in Drop.cs hand out.
        /// </summary>
        private static void RegisterSummons(string bundleName)
        {
            // Each line assigns one property and appends to Summons in a single step, so this line
            // order sets the order of the Summons list. Swapping two lines changes the list order
            // but not which property holds which prefab.
            HorseWhiteSummon = Create(Summons, bundleName, "mm_horse_white_summon");
            HorseBlackSummon = Create(Summons, bundleName, "mm_horse_black_summon");
            HorseGraySummon = Create(Summons, bundleName, "mm_horse_gray_summon");
            HorseBrownSummon = Create(Summons, bundleName, "mm_horse_brown_summon");
            HorsePalominoSummon = Create(Summons, bundleName, "mm_horse_palomino_summon");
            HorseCosmicSummon = Create(Summons, bundleName, "mm_horse_cosmic_summon");
            UnicornWhiteSummon = Create(Summons, bundleName, "mm_unicorn_white_summon");
            UnicornBlackSummon = Create(Summons, bundleName, "mm_unicorn_black_summon");
            PegasusWhiteSummon = Create(Summons, bundleName, "mm_pegasus_white_summon");
            PegasusBlackSummon = Create(Summons, bundleName, "mm_pegasus_black_summon");
            UndeadFireSummon = Create(Summons, bundleName, "mm_undead_fire_summon");
            UndeadIceSummon = Create(Summons, bundleName, "mm_undead_ice_summon");
            UndeadToxicSummon = Create(Summons, bundleName, "mm_undead_toxic_summon");
            UndeadRottenSummon = Create(Summons, bundleName, "mm_undead_rotten_summon");
            UndeadCosmicSummon = Create(Summons, bundleName, "mm_undead_cosmic_summon");
            DeerWhiteSummon = Create(Summons, bundleName, "mm_deer_white_summon");
            DeerBlackSummon = Create(Summons, bundleName, "mm_deer_black_summon");
            DeerRedSummon = Create(Summons, bundleName, "mm_deer_red_summon");
            DeerBrownSummon = Create(Summons, bundleName, "mm_deer_brown_summon");
            // The magic deer add a _magic_ segment after the colour, giving four parts after mm_
            // instead of three, as in mm_deer_white_magic_summon compared with
            // mm_deer_white_summon.
            DeerWhiteMagicSummon = Create(Summons, bundleName, "mm_deer_white_magic_summon");
            DeerBlackMagicSummon = Create(Summons, bundleName, "mm_deer_black_magic_summon");
            DeerRedMagicSummon = Create(Summons, bundleName, "mm_deer_red_magic_summon");
            DeerCosmicSummon = Create(Summons, bundleName, "mm_deer_cosmic_summon");
            WolfWhiteSummon = Create(Summons, bundleName, "mm_wolf_white_summon");
            WolfBlackSummon = Create(Summons, bundleName, "mm_wolf_black_summon");
            WolfGraySummon = Create(Summons, bundleName, "mm_wolf_gray_summon");
            WolfTimberSummon = Create(Summons, bundleName, "mm_wolf_timber_summon");
            WolfStarSummon = Create(Summons, bundleName, "mm_wolf_star_summon");
            WolfCosmicSummon = Create(Summons, bundleName, "mm_wolf_cosmic_summon");
            RavenWhiteSummon = Create(Summons, bundleName, "mm_raven_white_summon");
            RavenBlackSummon = Create(Summons, bundleName, "mm_raven_black_summon");
            RavenGraySummon = Create(Summons, bundleName, "mm_raven_gray_summon");
            // Two-colour ravens join both colours into one word, blackwhite and blackyellow, so
            // the name keeps a single colour segment between the kind and the _summon suffix.
            RavenBlackWhiteSummon = Create(Summons, bundleName, "mm_raven_blackwhite_summon");
            RavenBlackYellowSummon = Create(Summons, bundleName, "mm_raven_blackyellow_summon");
            RavenCosmicSummon = Create(Summons, bundleName, "mm_raven_cosmic_summon");
            DragonRedSummon = Create(Summons, bundleName, "mm_dragon_red_summon");
            DragonBlackSummon = Create(Summons, bundleName, "mm_dragon_black_summon");
            DragonGreenSummon = Create(Summons, bundleName, "mm_dragon_green_summon");
            DragonBrownSummon = Create(Summons, bundleName, "mm_dragon_brown_summon");
            DragonCosmicSummon = Create(Summons, bundleName, "mm_dragon_cosmic_summon");
        }

        /// <summary>
        /// mm_&lt;kind&gt;_&lt;colour&gt;_book, named like the summons.
        /// </summary>
        private static void RegisterBooks(string bundleName)
        {
            // The order matches RegisterSummons line for line, so the Books and Summons lists line
            // up by index. Each book's prefab name differs from its summon's only in ending with
            // _book instead of _summon.
            HorseWhiteBook = Create(Books, bundleName, "mm_horse_white_book");
            HorseBlackBook = Create(Books, bundleName, "mm_horse_black_book");
            HorseGrayBook = Create(Books, bundleName, "mm_horse_gray_book");
            HorseBrownBook = Create(Books, bundleName, "mm_horse_brown_book");
            HorsePalominoBook = Create(Books, bundleName, "mm_horse_palomino_book");
            HorseCosmicBook = Create(Books, bundleName, "mm_horse_cosmic_book");
            UnicornWhiteBook = Create(Books, bundleName, "mm_unicorn_white_book");
            UnicornBlackBook = Create(Books, bundleName, "mm_unicorn_black_book");
            PegasusWhiteBook = Create(Books, bundleName, "mm_pegasus_white_book");
            PegasusBlackBook = Create(Books, bundleName, "mm_pegasus_black_book");
            UndeadFireBook = Create(Books, bundleName, "mm_undead_fire_book");
            UndeadIceBook = Create(Books, bundleName, "mm_undead_ice_book");
            UndeadToxicBook = Create(Books, bundleName, "mm_undead_toxic_book");
            UndeadRottenBook = Create(Books, bundleName, "mm_undead_rotten_book");
            UndeadCosmicBook = Create(Books, bundleName, "mm_undead_cosmic_book");
            DeerWhiteBook = Create(Books, bundleName, "mm_deer_white_book");
            DeerBlackBook = Create(Books, bundleName, "mm_deer_black_book");
            DeerRedBook = Create(Books, bundleName, "mm_deer_red_book");
            DeerBrownBook = Create(Books, bundleName, "mm_deer_brown_book");
            // The magic deer books carry the same extra _magic_ segment as their summons, for
            // example mm_deer_white_magic_book.
            DeerWhiteMagicBook = Create(Books, bundleName, "mm_deer_white_magic_book");
            DeerBlackMagicBook = Create(Books, bundleName, "mm_deer_black_magic_book");
            DeerRedMagicBook = Create(Books, bundleName, "mm_deer_red_magic_book");
            DeerCosmicBook = Create(Books, bundleName, "mm_deer_cosmic_book");
            WolfWhiteBook = Create(Books, bundleName, "mm_wolf_white_book");
            WolfBlackBook = Create(Books, bundleName, "mm_wolf_black_book");
            WolfGrayBook = Create(Books, bundleName, "mm_wolf_gray_book");
            WolfTimberBook = Create(Books, bundleName, "mm_wolf_timber_book");
            WolfStarBook = Create(Books, bundleName, "mm_wolf_star_book");
            WolfCosmicBook = Create(Books, bundleName, "mm_wolf_cosmic_book");
            RavenWhiteBook = Create(Books, bundleName, "mm_raven_white_book");
            RavenBlackBook = Create(Books, bundleName, "mm_raven_black_book");
            RavenGrayBook = Create(Books, bundleName, "mm_raven_gray_book");
            RavenBlackWhiteBook = Create(Books, bundleName, "mm_raven_blackwhite_book");
            RavenBlackYellowBook = Create(Books, bundleName, "mm_raven_blackyellow_book");
            RavenCosmicBook = Create(Books, bundleName, "mm_raven_cosmic_book");
            DragonRedBook = Create(Books, bundleName, "mm_dragon_red_book");
            DragonBlackBook = Create(Books, bundleName, "mm_dragon_black_book");
            DragonGreenBook = Create(Books, bundleName, "mm_dragon_green_book");
            DragonBrownBook = Create(Books, bundleName, "mm_dragon_brown_book");
            DragonCosmicBook = Create(Books, bundleName, "mm_dragon_cosmic_book");
        }

        /// <summary>
        /// potion_vanilla_&lt;creature&gt;, the names PrefabVanilla gives a creature model to and
        /// TransformPotions turns into a creature name.
        /// </summary>
        private static void RegisterTransforms(string bundleName)
        {
            // The part after potion_vanilla_ keeps the exact spelling and case shown here. That
            // includes underscores inside it, as in Greydwarf_Elite, and lower case, as in
            // gd_king. This string is also the item's YAML key, so edits to it affect both
            // lookups.
            HenTransform = Create(Transforms, bundleName, "potion_vanilla_Hen");
            BoarTransform = Create(Transforms, bundleName, "potion_vanilla_Boar");
            NeckTransform = Create(Transforms, bundleName, "potion_vanilla_Neck");
            GreylingTransform = Create(Transforms, bundleName, "potion_vanilla_Greyling");
            GreydwarfTransform = Create(Transforms, bundleName, "potion_vanilla_Greydwarf");
            GreydwarfBruteTransform = Create(Transforms, bundleName, "potion_vanilla_Greydwarf_Elite");
            GreydwarfShamanTransform = Create(Transforms, bundleName, "potion_vanilla_Greydwarf_Shaman");
            TrollTransform = Create(Transforms, bundleName, "potion_vanilla_Troll");
            SkeletonTransform = Create(Transforms, bundleName, "potion_vanilla_Skeleton");
            // RancidRemainsTransform loads Skeleton_Poison, a different prefab from the plain
            // Skeleton loaded on the line before. The two are separate items with separate YAML
            // entries.
            RancidRemainsTransform = Create(Transforms, bundleName, "potion_vanilla_Skeleton_Poison");
            GhostTransform = Create(Transforms, bundleName, "potion_vanilla_Ghost");
            RootTransform = Create(Transforms, bundleName, "potion_vanilla_TentaRoot");
            BearTransform = Create(Transforms, bundleName, "potion_vanilla_Bjorn");
            AbominationTransform = Create(Transforms, bundleName, "potion_vanilla_Abomination");
            BlobTransform = Create(Transforms, bundleName, "potion_vanilla_Blob");
            OozerTransform = Create(Transforms, bundleName, "potion_vanilla_BlobElite");
            DraugrTransform = Create(Transforms, bundleName, "potion_vanilla_Draugr");
            DraugrEliteTransform = Create(Transforms, bundleName, "potion_vanilla_Draugr_Elite");
            LeechTransform = Create(Transforms, bundleName, "potion_vanilla_Leech");
            SurtlingTransform = Create(Transforms, bundleName, "potion_vanilla_Surtling");
            WraithTransform = Create(Transforms, bundleName, "potion_vanilla_Wraith");
            KvasturTransform = Create(Transforms, bundleName, "potion_vanilla_BogWitchKvastur");
            WolfVanillaTransform = Create(Transforms, bundleName, "potion_vanilla_Wolf");
            DrakeTransform = Create(Transforms, bundleName, "potion_vanilla_Hatchling");
            FenringTransform = Create(Transforms, bundleName, "potion_vanilla_Fenring");
            StoneGolemTransform = Create(Transforms, bundleName, "potion_vanilla_StoneGolem");
            BatTransform = Create(Transforms, bundleName, "potion_vanilla_Bat");
            UlvTransform = Create(Transforms, bundleName, "potion_vanilla_Ulv");
            CultistTransform = Create(Transforms, bundleName, "potion_vanilla_Fenring_Cultist");
            DeathsquitoTransform = Create(Transforms, bundleName, "potion_vanilla_Deathsquito");
            // The three Fuling transforms load the Goblin, GoblinBrute and GoblinShaman prefabs.
            // The Fuling wording appears only in the property names.
            FulingTransform = Create(Transforms, bundleName, "potion_vanilla_Goblin");
            FulingBerserkerTransform = Create(Transforms, bundleName, "potion_vanilla_GoblinBrute");
            FulingShamanTransform = Create(Transforms, bundleName, "potion_vanilla_GoblinShaman");
            GrowthTransform = Create(Transforms, bundleName, "potion_vanilla_BlobTar");
            LoxTransform = Create(Transforms, bundleName, "potion_vanilla_Lox");
            SeekerTransform = Create(Transforms, bundleName, "potion_vanilla_Seeker");
            SeekerBroodTransform = Create(Transforms, bundleName, "potion_vanilla_SeekerBrood");
            SeekerSoldierTransform = Create(Transforms, bundleName, "potion_vanilla_SeekerBrute");
            TickTransform = Create(Transforms, bundleName, "potion_vanilla_Tick");
            GjallTransform = Create(Transforms, bundleName, "potion_vanilla_Gjall");
            DvergrTransform = Create(Transforms, bundleName, "potion_vanilla_Dverger");
            DvergrMageTransform = Create(Transforms, bundleName, "potion_vanilla_DvergerMage");
            DvergrMageFireTransform = Create(Transforms, bundleName, "potion_vanilla_DvergerMageFire");
            DvergrMageIceTransform = Create(Transforms, bundleName, "potion_vanilla_DvergerMageIce");
            DvergrMageSupportTransform = Create(Transforms, bundleName, "potion_vanilla_DvergerMageSupport");
            CharredMarksmanTransform = Create(Transforms, bundleName, "potion_vanilla_Charred_Archer");
            CharredTwitcherTransform = Create(Transforms, bundleName, "potion_vanilla_Charred_Twitcher");
            CharredWarlockTransform = Create(Transforms, bundleName, "potion_vanilla_Charred_Mage");
            CharredWarriorTransform = Create(Transforms, bundleName, "potion_vanilla_Charred_Melee");
            FallenValkyrieTransform = Create(Transforms, bundleName, "potion_vanilla_FallenValkyrie");
            BonemawTransform = Create(Transforms, bundleName, "potion_vanilla_BonemawSerpent");
            VoltureTransform = Create(Transforms, bundleName, "potion_vanilla_Volture");
            MorgenTransform = Create(Transforms, bundleName, "potion_vanilla_Morgen");
            LavaBlobTransform = Create(Transforms, bundleName, "potion_vanilla_BlobLava");
            AsksvinTransform = Create(Transforms, bundleName, "potion_vanilla_Asksvin");
            SerpentTransform = Create(Transforms, bundleName, "potion_vanilla_Serpent");
            // The six transforms from here through LordRetoTransform add _Hildir, _Dyrnwyn or Bros
            // to a base prefab name already used above, such as Skeleton or GoblinBrute. Each is
            // therefore its own item, distinct from the base creature's potion.
            BrennaTransform = Create(Transforms, bundleName, "potion_vanilla_Skeleton_Hildir");
            GeirrhafaTransform = Create(Transforms, bundleName, "potion_vanilla_Fenring_Cultist_Hildir");
            ZilThungrTransform = Create(Transforms, bundleName, "potion_vanilla_GoblinBruteBros");
            ZilTransform = Create(Transforms, bundleName, "potion_vanilla_GoblinShaman_Hildir");
            ThungrTransform = Create(Transforms, bundleName, "potion_vanilla_GoblinBrute_Hildir");
            LordRetoTransform = Create(Transforms, bundleName, "potion_vanilla_Charred_Melee_Dyrnwyn");
            // In the last seven lines the property names and the prefab names differ most.
            // TheElderTransform loads gd_king, ModerTransform loads Dragon, YagluthTransform loads
            // GoblinKing and TheQueenTransform loads SeekerQueen, while Eikthyr, Bonemass and
            // Fader match their property names.
            EikthyrTransform = Create(Transforms, bundleName, "potion_vanilla_Eikthyr");
            TheElderTransform = Create(Transforms, bundleName, "potion_vanilla_gd_king");
            BonemassTransform = Create(Transforms, bundleName, "potion_vanilla_Bonemass");
            ModerTransform = Create(Transforms, bundleName, "potion_vanilla_Dragon");
            YagluthTransform = Create(Transforms, bundleName, "potion_vanilla_GoblinKing");
            TheQueenTransform = Create(Transforms, bundleName, "potion_vanilla_SeekerQueen");
            // FaderTransform is the last Create call in RegisterAll's sequence. After it, the
            // Transforms list has one entry for each of the sixty-nine calls in this method.
            FaderTransform = Create(Transforms, bundleName, "potion_vanilla_Fader");
        }

        /// <summary>
        /// Fills the missing entries of the four item files from the items now in ObjectDB; a value
        /// already set is never replaced. It returns without doing anything if ObjectDB has not been
        /// created yet. Each file is saved once, after its whole group.
        /// </summary>
        public static void RefreshConfigsFromPrefabs()
        {
            // The check covers only ObjectDB. If RegisterAll has not run yet, the four lists are
            // still empty, so each handler below receives an empty sequence of names rather than
            // being skipped.
            if (ObjectDB.instance == null) return;

            // Select is lazy, so Prefab.name is read only when RefreshFromPrefabs enumerates the
            // sequence, and it reads the list as it stands at that moment. A handler that
            // enumerates the sequence more than once reads the names again each time.
            MagicalMountsPlugin.ItemYaml.RefreshFromPrefabs(Named.Select(i => i.Prefab.name));
            MagicalMountsPlugin.SummonYaml.RefreshFromPrefabs(Summons.Select(i => i.Prefab.name));
            MagicalMountsPlugin.BookYaml.RefreshFromPrefabs(Books.Select(i => i.Prefab.name));
            // Each handler receives only its own group's names, so a prefab is refreshed in the
            // same file it was registered with in RegisterAll.
            MagicalMountsPlugin.TransformYaml.RefreshFromPrefabs(Transforms.Select(i => i.Prefab.name));
        }
    }
}

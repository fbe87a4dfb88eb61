/*
 * Checks that the plug-in's statue pieces are registered on the hammer with their cost, bench and
 * custom category, and that edits to Pieces.yml reach the live prefabs and can be undone. It also
 * checks that the HUD rebuilds its category tabs with the custom one included. Boss kills are
 * tested for the rewards the Eikthyr drop pool gives under each mode, with player scaling and with
 * inventory placement. On-screen messages are tested for fading, dropped repeats and the layout
 * settings. Each test changes shared world state, such as the settings file, the pool, config
 * values, `Hud.instance` and the player's build table, so it restores that state in a `finally`
 * block for the tests that run after it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MagicalMounts.YAML;
using TMPro;
using UnityEngine;
using Xunit;

namespace MagicalMounts.Tests;

public class PieceDropTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the shared game world is checked for, and set
    /// up if needed, before every test.
    /// </summary>
    public PieceDropTests() => TestHost.Ensure();

    /// <summary>
    /// Read through `ObjectDB` on each use, so it is always the live build table of the hammer
    /// item's shared data rather than a copy taken earlier.
    /// </summary>
    private static PieceTable Hammer => ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;

    [Fact]
    public void EveryStatueIsAHammerPieceAndTakesPiecesYmlEdits()
    {
        // Every public static property of `Registration.Piece` is taken as a statue; a property of
        // another type would throw on the cast.
        var statues = typeof(Registration.Piece).GetProperties(BindingFlags.Public | BindingFlags.Static)
            .Select(p => (PieceManager.BuildPiece)p.GetValue(null)!).ToArray();
        // `Distinct` makes sure there are 40 separate prefabs, so two properties cannot share one
        // prefab and still pass the count.
        Assert.Equal(40, statues.Select(s => s.Prefab).Distinct().Count());
        var bench = ZNetScene.instance.GetPrefab("piece_workbench").GetComponent<CraftingStation>();
        var category = PieceManager.PiecePrefabManager.GetCategory("Statues");
        var text = File.ReadAllText(ItemTests.SettingsPath("Pieces.yml"));
        foreach (var statue in statues)
        {
            var piece = statue.Prefab.GetComponent<Piece>();
            Assert.Contains(statue.Prefab, Hammer.m_pieces);
            // The network scene must resolve the prefab's name to the very same object, or pieces
            // placed in the world could not be recreated from their name.
            Assert.Same(statue.Prefab, ZNetScene.instance.GetPrefab(statue.Prefab.name));
            var cost = Assert.Single(piece.m_resources);
            Assert.Equal(("DeerMeat", 5), (cost.m_resItem.name, cost.m_amount));
            Assert.Same(bench, piece.m_craftingStation);
            Assert.Equal(category, piece.m_category);
            // The newlines on both sides match only a top-level key with a nested block under it,
            // so a name that appears inside another entry does not count.
            Assert.Contains($"\n{statue.Prefab.name}:\n", text);
        }

        var horse = Registration.Piece.HorseWhiteStatue;
        var prefab = horse.Prefab;
        // The pattern covers the key line and every following line that is blank or indented by
        // two spaces, so the whole old entry is swapped for the new block, which ends in a blank
        // line.
        ItemTests.Edit("Pieces.yml", @"^mm_horse_white_statue:\n(?:(?:  .*)?\n)*", "mm_horse_white_statue:\n  admin_only: true\n  comfort: 2\n" +
            "  health: 500\n  damage_modifiers:\n    Fire: Resistant\n  category: Furniture\n  crafting_station: None\n  required_items:\n    Wood: 3\n\n");
        var player = Player.m_localPlayer;
        // The player is given the hammer's table so the test can check that an admin-only piece
        // stays in the active build menu; the original table goes back in `finally`.
        var held = player.m_buildPieces;
        player.m_buildPieces = Hammer;
        try
        {
            YAML.Piece.ReloadAndApply();
            var piece = prefab.GetComponent<Piece>();
            var cost = Assert.Single(piece.m_resources);
            Assert.Equal(("Wood", 3), (cost.m_resItem.name, cost.m_amount));
            // `crafting_station: None` leaves no station at all, rather than falling back to the
            // workbench.
            Assert.Null(piece.m_craftingStation);
            Assert.Equal(2, piece.m_comfort);
            Assert.Equal(500f, prefab.GetComponent<WearNTear>().m_health);
            Assert.Equal(HitData.DamageModifier.Resistant, prefab.GetComponent<WearNTear>().m_damages.m_fire);
            Assert.Equal(Piece.PieceCategory.Furniture, piece.m_category);
            Assert.True(horse.SpecialProperties.AdminOnly);
            // The host may build admin pieces: the build menu still offers it, under its new tab.
            Assert.Same(Hammer, player.m_buildPieces);
            Assert.Contains(prefab, Hammer.m_pieces);
            // Tabs are indexed by the category's enum value, so the tab at Furniture's index must
            // carry that name.
            Assert.Equal("Furniture", Hud.instance.m_pieceCategoryTabs[(int)piece.m_category].name);

            // Costs left out of the file keep the piece's, also after the next start has saved the file.
            ItemTests.Edit("Pieces.yml", @"^  required_items:\n    Wood: 3\n", "");
            // Saving runs before the reload, so the reload reads whatever the save wrote back for
            // the entry that now has no required_items.
            YAML.Piece.FinalizeAndSave();
            YAML.Piece.ReloadAndApply();
            // The cost is still the edited Wood, not the registered DeerMeat: leaving the key out
            // did not bring back the default.
            Assert.Equal("Wood", Assert.Single(piece.m_resources).m_resItem.name);
        }
        finally
        {
            // Settings left out of the file keep the piece's values, so these are put back through it first.
            File.WriteAllText(ItemTests.SettingsPath("Pieces.yml"), text.Replace("\nmm_horse_white_statue:\n",
                "\nmm_horse_white_statue:\n  comfort: 0\n  damage_modifiers:\n    Fire: Normal\n"));
            // This first reload overwrites the edited comfort and fire modifier with the
            // registration values.
            YAML.Piece.ReloadAndApply();
            // The untouched text goes back afterwards, so the file on disk is exactly the one read
            // at the start of the test.
            File.WriteAllText(ItemTests.SettingsPath("Pieces.yml"), text);
            YAML.Piece.ReloadAndApply();
            player.m_buildPieces = held;
        }
        Assert.Equal(0, prefab.GetComponent<Piece>().m_comfort);
        Assert.Equal(HitData.DamageModifier.Normal, prefab.GetComponent<WearNTear>().m_damages.m_fire);
        Assert.Equal(category, prefab.GetComponent<Piece>().m_category);
        // The DeerMeat cost returns from the original file's required_items entry.
        Assert.Equal("DeerMeat", prefab.GetComponent<Piece>().m_resources[0].m_resItem.name);
        Assert.False(horse.SpecialProperties.AdminOnly);
    }

    [Fact]
    public void HudAwakeRebuildsTheCategoryTabsWithTheCustomCategory()
    {
        var hud = Hud.instance;
        var go = new GameObject("_Hud");
        try
        {
            // Adding the component runs its `Awake`, which builds a fresh set of tabs and takes
            // over `Hud.instance`.
            var fresh = go.AddComponent<Hud>();
            var statues = (int)PieceManager.PiecePrefabManager.GetCategory("Statues");
            // One tab per category index up to and including the custom one means the custom
            // category is the last tab.
            Assert.Equal(statues + 1, fresh.m_pieceCategoryTabs.Length);
            Assert.Equal("Statues", fresh.m_pieceCategoryTabs[statues].name);
            Assert.Equal("Misc", fresh.m_pieceCategoryTabs[0].name);
            // The added tab must sit under the category root, or it would not be laid out with the
            // game's own tabs.
            Assert.Same(fresh.m_pieceCategoryRoot.transform, fresh.m_pieceCategoryTabs[statues].transform.parent);
        }
        finally
        {
            // `Hud.instance` is put back before the object is destroyed, so later tests do not
            // reach a destroyed HUD.
            Hud.instance = hud;
            Object.DestroyImmediate(go);
        }
    }

    /// <summary>
    /// Every pool setting the tests change is read from, and written back to, the object returned
    /// here.
    /// </summary>
    private static DropPoolConfig Pool => Core.Drop.GetDropPoolConfig("Eikthyr");

    /// <summary>The on-screen message's text (the bundle's mm_message, made on the first message).</summary>
    private static TextMeshProUGUI MessageText => GameObject.Find("mm_message(Clone)").GetComponentInChildren<TextMeshProUGUI>(true);

    /// <summary>Destroys the scene's objects of that name; returns how many there were.</summary>
    private static int Sweep(string name)
    {
        var count = 0;
        // `GameObject.Find` returns one active match at a time, and `DestroyImmediate` removes it
        // at once, so the loop ends only when no object of that name is left.
        for (GameObject found; (found = GameObject.Find(name)) != null; count++) Object.DestroyImmediate(found);
        return count;
    }

    /// <summary>Kills a boss beside the player; returns the items the player got (taken back out).</summary>
    private static List<ItemDrop.ItemData> KillBoss(string prefab = "Eikthyr")
    {
        var inventory = Player.m_localPlayer.GetInventory();
        // The items held before the kill are snapshotted, so that only the new ones count as the
        // reward.
        var before = inventory.GetAllItems().ToList();
        // The boss spawns 3 m to the player's right; the world-drop test relies on this spot.
        var boss = TestWorld.Spawn(prefab, Player.m_localPlayer.transform.position + Vector3.right * 3f).GetComponent<Character>();
        // The flag is set by hand so the kill goes through the boss reward path even for a prefab
        // such as Boar.
        boss.m_boss = true;
        // One frame lets the spawned creature initialise before it is hit.
        EngineLoop.Step();
        var hit = new HitData();
        // A single hit of 1e6 damage kills the creature outright.
        hit.m_damage.m_damage = 1e6f;
        boss.Damage(hit);
        EngineLoop.Step();
        // Unity's overloaded bool is false once the object has been destroyed, so this confirms
        // the kill went through.
        Assert.False(boss);
        var got = inventory.GetAllItems().Except(before).ToList();
        // Rewards are taken back out so the inventory is as it was for the next kill in the same
        // test.
        got.ForEach(item => inventory.RemoveItem(item));
        return got;
    }

    /// <summary>Runs the test on the Eikthyr pool, then puts the pool's settings back.</summary>
    private static void WithPool(System.Action<DropPoolConfig> test)
    {
        var pool = Pool;
        // The tests assign a new dictionary to `Items` rather than change the old one, so
        // restoring the reference is enough to put the original items back.
        var saved = (pool.Enabled, pool.DropMode, pool.DropChance, pool.MinDrops, pool.MaxDrops, pool.ScaleWithPlayers,
            pool.PlayerScaleMultiplier, pool.AddToInventory, pool.Items, pool.DropPerPlayer);
        try
        {
            test(pool);
        }
        finally
        {
            (pool.Enabled, pool.DropMode, pool.DropChance, pool.MinDrops, pool.MaxDrops, pool.ScaleWithPlayers,
                pool.PlayerScaleMultiplier, pool.AddToInventory, pool.Items, pool.DropPerPlayer) = saved;
            // Leftover sound and effect clones are swept, so the next test's counts start from
            // zero.
            Sweep("sfx_mm_horse_idle(Clone)");
            Sweep("vfx_MeadTamer(Clone)");
        }
    }

    [Fact]
    public void EikthyrsRewardGoesIntoTheInventoryWithItsMessageSoundAndEffect() => WithPool(pool =>
    {
        // A message shown less than a second ago is not shown again: let earlier rewards' go by.
        EngineLoop.RunFor(1f);
        // A chance of 1 makes the reward certain.
        pool.DropChance = 1f;
        var got = Assert.Single(KillBoss());
        // An item's display name is its pool key prefixed with `$`.
        Assert.Contains(got.m_shared.m_name, pool.Items.Keys.Select(k => "$" + k));
        Assert.Equal($"<color=#90EE90>Eikthyr's Blessing</color>\n<color=white>You received: </color><color=#00FF88>{got.m_shared.m_name}</color>",
            MessageText.text);
        // Each reward makes exactly one sound clone and one effect clone.
        Assert.Equal(1, Sweep("sfx_mm_horse_idle(Clone)"));
        Assert.Equal(1, Sweep("vfx_MeadTamer(Clone)"));
    });

    [Fact]
    public void EachPoolModeHandsOutItsShareAndADisabledOrMissingPoolNothing() => WithPool(pool =>
    {
        // All three items have weight 1, and Min and Max are both 2, so each mode's count can be
        // predicted exactly.
        pool.Items = new Dictionary<string, float> { ["mm_horse_white_summon"] = 1f, ["mm_horse_black_summon"] = 1f, ["mm_horse_gray_summon"] = 1f };
        pool.MinDrops = pool.MaxDrops = 2;
        int Drops(string mode, float chance)
        {
            pool.DropMode = mode;
            pool.DropChance = chance;
            return KillBoss().Count;
        }
        // Traced below: chance 0 gives 0; "one" gives 1 whatever the chance; "multiple" gives
        // MinDrops, which is 2; "all" gives every item, which is 3; "chancemultiple" gives all 3
        // at chance 1 and none at chance 0.
        Assert.Equal(0, Drops("chance", 0f));
        Assert.Equal(1, Drops("one", 0f));
        Assert.Equal(2, Drops("multiple", 0f));
        Assert.Equal(3, Drops("all", 0f));
        Assert.Equal(3, Drops("chancemultiple", 1f));
        Assert.Equal(0, Drops("chancemultiple", 0f));
        // Boar has no pool, so a boss kill of it gives nothing.
        Assert.Empty(KillBoss("Boar"));
        pool.Enabled = false;
        // With the pool disabled, even mode "one" at chance 1 gives nothing.
        Assert.Equal(0, Drops("one", 1f));
    });

    [Fact]
    public void ScalingWithPlayersRaisesTheChanceForEachOtherPlayer() => WithPool(pool =>
    {
        pool.DropMode = "chance";
        pool.DropChance = 0f;
        pool.PlayerScaleMultiplier = 1f;
        // The second player stands 2 m to the left, so it is near enough to count as present at
        // the kill.
        var other = TestWorld.Spawn("Player", Player.m_localPlayer.transform.position + Vector3.left * 2f);
        try
        {
            // Each player near gets one; the other player's share is sent to its owner, here this machine.
            Assert.Equal(2, KillBoss().Count);
            pool.ScaleWithPlayers = false;
            Assert.Empty(KillBoss());

            // Dropped per player into the inventories, it is still one each.
            pool.DropMode = "one";
            // With per-player drops in mode "one", each of the two players still gets one item,
            // giving a count of 2.
            pool.DropPerPlayer = true;
            Assert.Equal(2, KillBoss().Count);

            // In the session's next world, made with its own ZNet and Game, the other player's share still arrives.
            var main = Game.instance.gameObject;
            var playerPrefab = Game.instance.m_playerPrefab;
            // The old `Game` and `ZNet` are logged out and destroyed, then new ones are added on
            // the same object with the same player prefab, as the next world in a session would
            // be.
            Game.instance.Logout();
            Object.DestroyImmediate(Game.instance);
            Object.DestroyImmediate(ZNet.instance);
            main.AddComponent<ZNet>();
            main.AddComponent<Game>().m_playerPrefab = playerPrefab;
            // The wait lets the new `Game` and `ZNet` start up before the next kill.
            EngineLoop.RunFor(5.1f);
            Assert.Equal(2, KillBoss().Count);
        }
        finally
        {
            // The second player is removed even on failure, so later kills see one player.
            Object.DestroyImmediate(other);
        }
    });

    [Fact]
    public void ARewardThatDoesNotFitOrIsNotForTheInventoryIsDroppedAndAWorldDropAnnounced() => WithPool(pool =>
    {
        // The wait lets an earlier reward's message expire, so this test's message is not dropped.
        EngineLoop.RunFor(1f);
        pool.DropMode = "one";
        pool.Items = new Dictionary<string, float> { ["mm_horse_white_summon"] = 1f };
        var player = Player.m_localPlayer;
        var inventory = player.GetInventory();
        var filler = new List<ItemDrop.ItemData>();
        while (inventory.HaveEmptySlot()) filler.Add(inventory.AddItem("Wood", 50, 1, 0, 0L, ""));
        try
        {
            // The reward is missing from the inventory but lies within 1 m of the player instead.
            Assert.Empty(KillBoss());
            var dropped = GameObject.Find("mm_horse_white_summon(Clone)");
            Assert.True(Vector3.Distance(player.transform.position, dropped.transform.position) < 1f);
            Assert.Equal(1, Sweep("mm_horse_white_summon(Clone)"));
        }
        finally
        {
            filler.ForEach(item => inventory.RemoveItem(item));
        }

        // With inventory placement off, the reward spawns where the boss died, 3 m to the player's
        // right, and the message still announces it.
        pool.AddToInventory = false;
        Assert.Empty(KillBoss());
        var spawned = GameObject.Find("mm_horse_white_summon(Clone)");
        Assert.True(Vector3.Distance(player.transform.position + Vector3.right * 3f, spawned.transform.position) < 1f);
        Assert.EndsWith("You received: </color><color=#00FF88>$mm_horse_white_summon</color>", MessageText.text);
        Assert.Equal(1, Sweep("mm_horse_white_summon(Clone)"));
    });

    [Fact]
    public void MessagesShowOneAtATimeWithFadesDropRepeatsAndFollowTheLayoutSettings()
    {
        Core.Message.ShowMessage("first");
        var text = MessageText;
        Assert.Equal("first", text.text);
        // A new message starts faded in part, with alpha between 0.01 and 0.5, and reaches 1
        // within 0.3 s.
        Assert.InRange(text.alpha, 0.01f, 0.5f);
        EngineLoop.RunFor(0.3f);
        Assert.Equal(1f, text.alpha);
        Core.Message.ShowMessage("second");
        Assert.Equal("second", text.text);
        Assert.InRange(text.alpha, 0.01f, 0.5f);
        // "first" was shown about 0.3 s ago, which is under a second, so it is dropped and
        // "second" stays.
        Core.Message.ShowMessage("first");
        Assert.Equal("second", text.text);
        // At about 3.85 s the message is part way through its fade-out, and 0.3 s later it is
        // gone.
        EngineLoop.RunFor(3.55f);
        Assert.InRange(text.alpha, 0.1f, 0.9f);
        EngineLoop.RunFor(0.3f);
        Assert.Equal(0f, text.alpha);
        // More than a second has passed since "first" was last shown, so it appears again.
        Core.Message.ShowMessage("first");
        Assert.Equal("first", text.text);

        // Scale and position are applied to the panel that holds the text, not to the text itself.
        var panel = (RectTransform)text.transform.parent;
        var config = (Registration.Config.MessageScale.Value, Registration.Config.MessagePositionX.Value, Registration.Config.MessagePositionY.Value);
        Assert.Equal(new Vector3(config.Item1, config.Item1, 1f), panel.localScale);
        Assert.Equal(new Vector2(config.Item2, config.Item3), panel.anchoredPosition);
        try
        {
            Registration.Config.MessageScale.Value = 2f;
            Registration.Config.MessagePositionX.Value = 10f;
            Registration.Config.MessagePositionY.Value = -20f;
            // The new layout is applied to the existing panel without a new message.
            Core.Message.RefreshUILayout();
            Assert.Equal(new Vector3(2f, 2f, 1f), panel.localScale);
            Assert.Equal(new Vector2(10f, -20f), panel.anchoredPosition);
        }
        finally
        {
            (Registration.Config.MessageScale.Value, Registration.Config.MessagePositionX.Value, Registration.Config.MessagePositionY.Value) = config;
            Core.Message.RefreshUILayout();
        }
    }
}

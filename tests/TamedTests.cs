/*
 * Exercises the plug-in's tamed creatures in a running test world with a local player: follow,
 * sleep and rest commands, resting at a piece at night, mood in the hover text, feeding and
 * self-healing, capture in a cosmic cell, saddlebags, armor, mounting and respawn at a shrine.
 * AddCreatureInput adds the game prefabs these need. Creatures spawn relative to the player and
 * are tamed through Tameable.Tame. Tests that change a creature's YAML config set fields on the
 * object GetConfig returns and reset them in finally. Dispose clears the hover, destroys what was
 * spawned and any loose effect clones, then steps a frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using MagicalMounts.Patches.Creature.AI;
using MagicalMounts.Patches.Creature.Systems;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MagicalMounts.Tests;

public static partial class TestWorld
{
    /// <summary>
    /// The game's pieces a creature rests at or is bound to, its tombstone container, the English word
    /// for $hud_tame, and the animation sync every game creature carries, which Host leaves out.
    /// </summary>
    static partial void AddCreatureInput()
    {
        // Registers the English word, so text built from $hud_tame reads Tame.
        Localization.instance.AddWord("hud_tame", "Tame");
        // bed serves as a rest piece and guard_stone as a respawn shrine in the tests below; each
        // gets a ZNetView and a Piece and joins the game prefabs so it can be spawned by name.
        foreach (var name in new[] { "bed", "guard_stone" })
        {
            var piece = Host.NewPrefab(name);
            piece.AddComponent<ZNetView>();
            piece.AddComponent<Piece>();
            Host.GamePrefabs.Add(piece);
        }
        // It carries a Container, whose inventory the tombstone test reads.
        var tombstone = Host.NewPrefab("Player_tombstone");
        tombstone.AddComponent<ZNetView>();
        tombstone.AddComponent<Container>();
        Host.GamePrefabs.Add(tombstone);
    }
}

/// <summary>Issue 8: what the mod's tamed creatures do.</summary>
public class TamedTests : IDisposable
{
    /// <summary>
    /// Everything a test spawned; Dispose destroys each object that still exists.
    /// </summary>
    private readonly List<GameObject> _spawned = new();
    private static Player Player => global::Player.m_localPlayer;
    /// <summary>
    /// The last HUD message, where the commands' replies are read.
    /// </summary>
    private static string Message => MessageHud.instance.m_messages[^1];

    public TamedTests()
    {
        TestHost.Ensure();
    }

    public void Dispose()
    {
        // Clears the hover so no later test acts on a destroyed creature.
        Player.m_hovering = null;
        // The Unity null check skips objects already gone, such as a captured creature.
        foreach (var go in _spawned)
            if (go) ZNetScene.instance.Destroy(go);
        // Root objects whose names contain fx_ (sfx_ clones included) are left by shouts, whistles
        // and hits. They are removed so that GameObject.Find in later tests sees only new ones.
        foreach (var fx in Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Where(t => !t.parent && t.name.Contains("fx_")))
            Object.Destroy(fx.gameObject);
        // Object.Destroy takes effect at the end of a frame, so one step finishes the removals.
        EngineLoop.Step();
    }

    private GameObject Spawn(string prefab, Vector3 offset)
    {
        // Places the prefab at an offset from the player and records it for Dispose.
        var go = TestWorld.Spawn(prefab, Player.transform.position + offset);
        _spawned.Add(go);
        return go;
    }

    /// <summary>A creature the local player has tamed, as the game tames it.</summary>
    private Character Tamed(string prefab, Vector3 offset)
    {
        var creature = Spawn(prefab, offset).GetComponent<Character>();
        creature.GetComponent<Tameable>().Tame();
        return creature;
    }

    private static void Hit(Character target, float damage, Character? attacker = null)
    {
        // Pure blunt damage; a null attacker gives a hit with no source.
        var hit = new HitData { m_damage = { m_blunt = damage } };
        hit.SetAttacker(attacker);
        target.Damage(hit);
    }

    private static void PressWith(KeyCode held, KeyCode key)
    {
        // Holds the modifier for the one key press only.
        Input.Press(held);
        TestWorld.Press(key);
        Input.Release(held);
    }

    private static GameObject Follower(Character c) => c.GetComponent<MonsterAI>().GetFollowTarget();

    [Fact]
    public void FollowKeyTogglesTheOwnedCreaturesInRange()
    {
        // The wolf at 3 m and the horse at 6 m are near. The pegasus is 80 m ahead and 20 m up,
        // but flying; the deer is 80 m behind on the ground.
        var wolf = Tamed("mm_wolf_gray_wild", Vector3.right * 3f);
        var horse = Tamed("mm_horse_brown_wild", Vector3.left * 6f);
        var pegasus = Tamed("mm_pegasus_black_wild", Vector3.forward * 80f + Vector3.up * 20f);
        pegasus.m_flying = true;
        Tamed("mm_deer_red_wild", Vector3.back * 80f);
        EngineLoop.RunFor(1f);

        TestWorld.Press(KeyCode.V);
        // 3/4 means three of the four tamed creatures are commanded: the ground deer at 80 m is
        // left out, while the flying pegasus at the same distance is taken.
        Assert.Equal("Your creatures will now follow you (3/4)", Message);
        Assert.All(new[] { wolf, horse, pegasus }, c => Assert.Same(Player.gameObject, Follower(c)));
        // The player's whistle must have played; it is destroyed so it does not remain for later
        // Find calls.
        var whistle = GameObject.Find("sfx_mm_player_whistle(Clone)");
        Assert.True(whistle);
        Object.Destroy(whistle);
        // Each creature told to follow shouts, and a flying one comes down to the player.
        Assert.True(GameObject.Find("sfx_mm_wolf_shout(Clone)"));
        Assert.True(GameObject.Find("sfx_mm_horse_shout(Clone)"));
        EngineLoop.Step();
        // After one step, the flying pegasus's ceiling is set 3 m above the player, and within 2 s
        // it has come down to it, with 0.01 m of slack.
        Assert.Equal(Player.transform.position.y + 3f, pegasus.m_maxAirAltitude);
        EngineLoop.RunFor(2f);
        Assert.True(pegasus.transform.position.y <= pegasus.m_maxAirAltitude + 0.01f);

        // A second press turns following off for the same three.
        TestWorld.Press(KeyCode.V);
        Assert.Equal("Your creatures will no longer follow you (3/4)", Message);
        Assert.All(new[] { wolf, horse, pegasus }, c => Assert.Null(Follower(c)));
    }

    [Fact]
    public void ShiftFollowKeyCommandsOnlyTheLastRiddenCreature()
    {
        var ridden = Tamed("mm_horse_black_wild", Vector3.right * 3f);
        var other = Tamed("mm_horse_white_wild", Vector3.left * 3f);
        // Hovering the saddle and pressing E mounts; dismounting right away leaves this horse as
        // the last ridden creature.
        Player.m_hovering = ridden.GetComponent<Tameable>().m_saddle.gameObject;
        TestWorld.Press(KeyCode.E);
        Assert.True(Player.IsRiding());
        Player.AttachStop();
        EngineLoop.RunFor(1f);

        // With Shift held, only that horse is commanded, so the count reads 1/1 and the other
        // horse does not follow.
        PressWith(KeyCode.LeftShift, KeyCode.V);
        Assert.Equal("Your creatures will now follow you (1/1)", Message);
        Assert.Same(Player.gameObject, Follower(ridden));
        Assert.Null(Follower(other));
        EngineLoop.RunFor(1f);
        // Shift with V again releases it.
        PressWith(KeyCode.LeftShift, KeyCode.V);
        Assert.Null(Follower(ridden));
    }

    [Fact]
    public void FollowKeyWithoutOwnedCreaturesSaysSo()
    {
        var stranger = Tamed("mm_wolf_black_wild", Vector3.right * 3f);
        // Records another owner id on the wolf.
        stranger.m_nview.GetZDO().Set(Ownership.OwnerKey, "42");
        var ownership = MagicalMountsPlugin.context.Config[new ConfigDefinition("10 - Tames", "01 - Ownership System")];
        EngineLoop.RunFor(1f);
        // With the ownership system off, the key reports that no creature was found; with it on,
        // the reply speaks of ownership instead. Either way the wolf does not follow.
        TestWorld.Press(KeyCode.V);
        Assert.Equal("No tamed creatures found", Message);
        // Switches the setting by its section and key, and turns it back off in finally.
        ownership.BoxedValue = true;
        try
        {
            TestWorld.Press(KeyCode.V);
            Assert.Equal("You don't own any tamed creatures", Message);
        }
        finally
        {
            ownership.BoxedValue = false;
        }
        Assert.Null(Follower(stranger));
    }

    [Fact]
    public void UseCommandsTheCreatureWhichThenKeepsTheFollowDistance()
    {
        var wolf = Tamed("mm_wolf_white_wild", Vector3.right * 5f);
        var animator = wolf.GetComponentInChildren<Animator>();
        // Resets the follow parameter first, so the check below sees what this command sets.
        animator.ResetTrigger("follow");
        Player.m_hovering = wolf.gameObject;
        TestWorld.Press(KeyCode.E);
        Assert.Same(Player.gameObject, Follower(wolf));
        Assert.True(animator.GetBool("follow"));
        var shout = GameObject.Find("sfx_mm_wolf_shout(Clone)");
        Assert.True(shout);
        Object.Destroy(shout);
        // Follow distance is set to 6 and restored in finally.
        var distance = Registration.Config.FollowDistance.Value;
        Registration.Config.FollowDistance.Value = 6f;
        // Moves the wolf d metres to the player's right and runs one frame so the AI reacts.
        void At(float d)
        {
            wolf.transform.position = Player.transform.position + Vector3.right * d;
            EngineLoop.Step();
        }
        try
        {
            // At 5 m, inside the distance of 6, it stands still; at 11 m it walks toward the
            // player without running; at 14 m it runs.
            At(5f);
            Assert.Equal(Vector3.zero, wolf.m_moveDir);
            At(11f);
            Assert.NotEqual(Vector3.zero, wolf.m_moveDir);
            Assert.False(wolf.m_run);
            At(14f);
            Assert.True(wolf.m_run);
        }
        finally
        {
            Registration.Config.FollowDistance.Value = distance;
        }
        // E on the following wolf stops it following.
        TestWorld.Press(KeyCode.E);
        Assert.Null(Follower(wolf));
    }

    [Fact]
    public void SleepKeyPutsTheHoveredCreatureToSleepUntilPressedAgain()
    {
        var deer = Tamed("mm_deer_brown_wild", Vector3.right * 3f);
        // The deer follows the player before P puts it to sleep.
        deer.GetComponent<MonsterAI>().SetFollowTarget(Player.gameObject);
        Player.m_hovering = deer.gameObject;
        TestWorld.Press(KeyCode.P);
        Assert.Equal(deer.m_name + " is now sleeping", Message);
        // Moved 20 m away, the sleeping deer still does not move after three frames, and E answers
        // that it is sleeping instead of commanding it.
        deer.transform.position = Player.transform.position + Vector3.right * 20f;
        EngineLoop.Step(3);
        Assert.Equal(Vector3.zero, deer.m_moveDir);
        TestWorld.Press(KeyCode.E);
        Assert.Equal(deer.m_name + " is sleeping", Message);

        // P again wakes it, and one frame later it moves to follow.
        TestWorld.Press(KeyCode.P);
        Assert.Equal(deer.m_name + " is now awake", Message);
        EngineLoop.Step();
        Assert.NotEqual(Vector3.zero, deer.m_moveDir);
    }

    [Fact]
    public void RestCommandSleepsAndWakesTheHoveredCreatureAndDamageWakesIt()
    {
        // With nothing hovered, the console reports that no tamed creature is in the crosshair.
        Assert.Equal("No tamed creature in crosshair", CreatureTests.Console("mm.rest sleep"));
        var deer = Tamed("mm_deer_white_wild", Vector3.right * 3f);
        Player.m_hovering = deer.gameObject;
        EngineLoop.Step();
        Assert.Equal(deer.m_name + " is now sleeping", CreatureTests.Console("mm.rest sleep"));
        // Sleep and wakeup each give a different answer when the creature is already in that
        // state.
        Assert.Equal(deer.m_name + " is already asleep", CreatureTests.Console("mm.rest sleep"));
        Assert.Equal(deer.m_name + " is now awake", CreatureTests.Console("mm.rest wakeup"));
        Assert.Equal(deer.m_name + " is already awake", CreatureTests.Console("mm.rest wakeup"));
        CreatureTests.Console("mm.rest sleep");
        // A 1 point hit with no attacker is enough to wake it.
        Hit(deer, 1f);
        Assert.False(Sleep.IsAsleep(deer));
    }

    [Fact]
    public void InTheRestWindowACreatureSleepsAtItsRestPieceAndRegains()
    {
        // The gray horse rests at a bed with a 20 point armor buffer. The 100 s armor delay leaves
        // the ordinary armor regrowth out of the test's few seconds, so only the rest's armor gain
        // shows. Rest regeneration is set to 1 health, 2 stamina and 3 armor.
        var config = YAML.Creature.GetConfig("mm_horse_gray_wild");
        (config.RestEnabled, config.RestPiecePrefab, config.ArmorBufferAmount, config.ArmorRegenDelay) = (true, "bed", 20f, 100f);
        (config.RestHealthRegen, config.RestStaminaRegen, config.RestArmorRegen) = (1f, 2f, 3f);
        // The bed stands 8 m ahead of the player.
        var bed = Spawn("bed", new Vector3(0f, 0f, 8f));
        try
        {
            var horse = Tamed("mm_horse_gray_wild", Vector3.right * 2f);
            var saddle = horse.GetComponent<Tameable>().m_saddle;
            var armor = horse.GetComponent<Armor>();
            horse.GetComponent<MonsterAI>().SetFollowTarget(Player.gameObject);
            // Hurt by 25 and left with 10 stamina, so each kind of regeneration can be seen.
            Hit(horse, 25f);
            saddle.SetStamina(10f);
            // A day fraction of 0.9 lies in the rest window, and 0.5 lies outside it.
            EnvMan.instance.m_dayFraction = 0.9f;
            EngineLoop.RunFor(3f);
            // Within 3 s the horse has gone within 3 m of the bed and sleeps.
            Assert.True(Vector3.Distance(horse.transform.position, bed.transform.position) <= 3f);
            Assert.True(Sleep.IsAsleep(horse));
            var (health, stamina, buffer) = (horse.GetHealth(), saddle.GetStamina(), armor.GetCurrentArmor());
            EngineLoop.RunFor(1f);
            // One more second gives health +1 and armor +3, each compared to one digit of
            // precision.
            Assert.Equal(health + 1f, horse.GetHealth(), 1);
            // The rest's regeneration comes on top of the saddle's own, the hungry one: the horse was never fed.
            Assert.Equal(stamina + 2f + saddle.m_staminaRegenHungry, saddle.GetStamina(), 1);
            Assert.Equal(buffer + 3f, armor.GetCurrentArmor(), 1);

            // Leaving the window wakes it, and it follows the player again.
            EnvMan.instance.m_dayFraction = 0.5f;
            EngineLoop.Step();
            Assert.False(Sleep.IsAsleep(horse));
            Assert.Same(Player.gameObject, Follower(horse));

            // Put to sleep by the key before the window, it rests asleep where it is and follows after.
            Player.m_hovering = horse.gameObject;
            TestWorld.Press(KeyCode.P);
            EnvMan.instance.m_dayFraction = 0.9f;
            EngineLoop.Step(3);
            Assert.True(Sleep.IsAsleep(horse));
            Assert.Same(Player.gameObject, Follower(horse));
            EnvMan.instance.m_dayFraction = 0.5f;
            EngineLoop.Step();
            Assert.False(Sleep.IsAsleep(horse));
            Assert.Same(Player.gameObject, Follower(horse));
        }
        finally
        {
            // Sets the day and the config fields back whether or not the test passed.
            EnvMan.instance.m_dayFraction = 0.5f;
            (config.RestEnabled, config.RestPiecePrefab, config.ArmorBufferAmount, config.ArmorRegenDelay) = (false, "", 0f, 5f);
            (config.RestHealthRegen, config.RestStaminaRegen, config.RestArmorRegen) = (10f, 10f, 10f);
        }
    }

    [Fact]
    public void HoverStatusReadsTheCreaturesMood()
    {
        var wolf = Tamed("mm_wolf_cosmic_wild", Vector3.right * 3f);
        var ai = wolf.GetComponent<MonsterAI>();
        string Status() => wolf.GetComponent<Tameable>().GetHoverText();
        // The crosshair shows the creature's lines.
        Player.m_hovering = wolf.gameObject;
        EngineLoop.Step();
        // After a frame, the HUD's hover name shows the mood line too.
        Assert.Contains("Content", Hud.instance.m_hoverName.text);
        Assert.Contains("Content", Status());
        // Targeting the player gives Suspicious, being alerted gives Angry, and following after E
        // gives Happy. After E again and 10 s it reads Angry again, and a hit of 60% of maximum
        // health shows Hurt.
        ai.m_targetCreature = Player;
        Assert.Contains("Suspicious", Status());
        ai.SetAlerted(true);
        Assert.Contains("Angry", Status());
        TestWorld.Press(KeyCode.E);
        Assert.Contains("Happy", Status());
        TestWorld.Press(KeyCode.E);
        EngineLoop.RunFor(10f);
        Assert.Contains("Angry", Status());
        Hit(wolf, wolf.GetMaxHealth() * 0.6f);
        Assert.Contains("Hurt", Status());
    }

    [Fact]
    public void AFollowingTamedCreatureStaysCalmUntilItIsHurt()
    {
        var wolf = Tamed("mm_wolf_timber_wild", Vector3.right * 3f);
        var ai = wolf.GetComponent<MonsterAI>();
        // A boar 12 m away gives the wolf something to target.
        var boar = Spawn("Boar", Vector3.right * 12f).GetComponent<Character>();
        ai.SetFollowTarget(Player.gameObject);
        EngineLoop.Step(5);
        // While following, it picks no target in five frames, ignores being alerted, and does not
        // move when told to flee.
        Assert.Null(ai.GetTargetCreature());
        ai.SetAlerted(true);
        Assert.False(ai.IsAlerted());
        ai.Flee(0.02f, boar.transform.position);
        Assert.Equal(Vector3.zero, wolf.m_moveDir);

        // A hit from the boar alerts it, and on the next frame it targets the boar.
        Hit(wolf, 1f, boar);
        Assert.True(ai.IsAlerted());
        EngineLoop.Step();
        Assert.Same(boar, ai.GetTargetCreature());
    }

    [Fact]
    public void FeedKeyHealsTheHoveredCreatureWithFoodFromTheHotbar()
    {
        var horse = Tamed("mm_horse_cosmic_wild", Vector3.right * 3f);
        Player.m_hovering = horse.gameObject;
        Hit(horse, 8f);
        TestWorld.Press(KeyCode.F);
        // Without food in the hotbar, the key refuses.
        Assert.Equal("No food in hotbar", Message);
        var meat = Player.GetInventory().AddItem("DeerMeat", 2, 1, 0, 0L, "");
        try
        {
            // The two DeerMeat must sit in the first row at columns 0 to 7, which the test treats
            // as the hotbar.
            Assert.True(meat.m_gridPos.y == 0 && meat.m_gridPos.x < 8);
            TestWorld.Press(KeyCode.F);
            // One meat is worth 20 against the 8 missing, so health ends at its maximum and the
            // stack drops to 1. A second feed right away meets the 10 s cooldown.
            Assert.Equal($"Fed {horse.GetHoverName()} (+20 HP)", Message);
            Assert.Equal(horse.GetMaxHealth(), horse.GetHealth());
            Assert.Equal(1, meat.m_stack);
            Hit(horse, 8f);
            TestWorld.Press(KeyCode.F);
            Assert.Equal("Healing cooldown: 10s", Message);
        }
        finally
        {
            Player.GetInventory().RemoveItem(meat);
        }
    }

    [Fact]
    public void AHurtCreatureEatsFromItsInventoryAndItsSaddlebag()
    {
        var config = YAML.Creature.GetConfig("mm_wolf_star_wild");
        // Only Raspberry heals, 3 points each.
        config.FlatHealItems = new() { ["Raspberry"] = 3f };
        try
        {
            var wolf = (Humanoid)Tamed("mm_wolf_star_wild", Vector3.right * 3f);
            wolf.GetInventory().AddItem("Raspberry", 2, 1, 0, 0L, "");
            var saddlebag = wolf.GetComponentInChildren<Container>().GetInventory();
            saddlebag.AddItem("DeerMeat", 1, 1, 0, 0L, "");
            Hit(wolf, 6f);
            // The hit of 6 is answered at once by one Raspberry, so health reads 7 and one of the
            // two is left. Within 5 s the DeerMeat in the saddlebag is eaten too, and health
            // reaches 10.
            Assert.Equal(7f, wolf.GetHealth());
            Assert.Equal(1, wolf.GetInventory().CountItems("Raspberry"));
            EngineLoop.RunFor(5f);
            Assert.Equal(10f, wolf.GetHealth());
            Assert.Equal(0, saddlebag.NrOfItems());

            // With no whitelist, ordinary food in its inventory counts too, once the cooldown is over.
            config.FlatHealItems = new();
            // Waits out the cooldown first; after another hit of 6, the last Raspberry brings
            // health back to 10.
            EngineLoop.RunFor(6f);
            Hit(wolf, 6f);
            Assert.Equal(10f, wolf.GetHealth());
            Assert.Equal(0, wolf.GetInventory().CountItems("Raspberry"));
        }
        finally
        {
            config.FlatHealItems = new();
        }
    }

    [Fact]
    public void CosmicCellCapturesATamedCreatureAndBringsItBack()
    {
        // At 10 m, too far away for a capture.
        var wolf = Tamed("mm_wolf_timber_wild", Vector3.right * 10f);
        // Name, level, damage and saddlebag wood are set so their return can be checked.
        wolf.m_nview.GetZDO().Set(ZDOVars.s_tamedName, "Fenrir");
        wolf.SetLevel(2);
        Hit(wolf, 3f);
        wolf.GetComponentInChildren<Container>().GetInventory().AddItem("Wood", 5, 1, 0, 0L, "");
        var inventory = Player.GetInventory();
        var slot = inventory.AddItem("mm_cosmic_cell", 1, 1, 0, 0L, "").m_gridPos;
        // The hotbar key for the cell's column: column 0 maps to Alpha1.
        var key = KeyCode.Alpha1 + slot.x;
        try
        {
            Player.m_hovering = wolf.gameObject;
            TestWorld.Press(key);
            Assert.Equal("You are too far away from the creature to capture it", Message);
            wolf.transform.position = Player.transform.position + Vector3.right * 3f;
            TestWorld.Press(key);
            // Once captured, the wolf is destroyed, and both the cell's tooltip and its dropped
            // form carry the wolf's name.
            Assert.Equal($"Creature captured ({wolf.m_name})", Message);
            Assert.False(wolf);
            var cell = inventory.GetItemAt(slot.x, slot.y);
            Assert.Contains("Creature Name: <color=yellow>Fenrir</color>", cell.GetTooltip());
            var dropped = ItemDrop.DropItem(cell, 1, Player.transform.position, Quaternion.identity);
            Assert.EndsWith($"({wolf.m_name})", dropped.GetHoverText());
            Object.Destroy(dropped.gameObject);

            // Used again within its lockout on another tamed creature, the full cell keeps its own.
            var other = Tamed("mm_horse_gray_wild", Vector3.left * 3f);
            Player.m_hovering = other.gameObject;
            // Within the lockout, a press on another tamed creature neither captures it nor
            // changes the cell.
            TestWorld.Press(key);
            Assert.True(other);
            Assert.Contains("Creature Name: <color=yellow>Fenrir</color>", cell.GetTooltip());

            Player.m_hovering = null;
            // After 30 frames, with nothing hovered, the press releases the wolf with its taming,
            // the name Fenrir, level 2, health 7 and its 5 Wood, and the cell reads empty again.
            EngineLoop.Step(30);
            TestWorld.Press(key);
            var back = Character.GetAllCharacters().Single(c => c.name == "mm_wolf_timber_wild(Clone)");
            _spawned.Add(back.gameObject);
            Assert.True(back.IsTamed());
            Assert.Equal("Fenrir", back.m_nview.GetZDO().GetString(ZDOVars.s_tamedName));
            Assert.Equal(2, back.GetLevel());
            Assert.Equal(7f, back.GetHealth());
            Assert.Equal(5, back.GetComponentInChildren<Container>().GetInventory().CountItems("Wood"));
            Assert.Contains("Use this item on a tamed creature", cell.GetTooltip());
        }
        finally
        {
            // Removes whatever item now sits in the cell's slot.
            inventory.RemoveItem(inventory.GetItemAt(slot.x, slot.y));
        }
    }

    [Fact]
    public void AWakingCreatureGetsASaddlebagThatOpensWithTheInventoryKeyAndDropsOnDeath()
    {
        // Spawned wild and never tamed, it already has a 3 by 1 saddlebag.
        var undead = Spawn("mm_undead_ice_wild", Vector3.right * 3f).GetComponent<Character>();
        var saddlebag = undead.GetComponentInChildren<Container>();
        Assert.Equal((3, 1), (saddlebag.GetInventory().GetWidth(), saddlebag.GetInventory().GetHeight()));
        undead.GetComponent<Tameable>().Tame();
        Player.m_hovering = undead.gameObject;
        // Alt with E opens that saddlebag in the inventory screen.
        PressWith(KeyCode.LeftAlt, KeyCode.E);
        Assert.Same(saddlebag, InventoryGui.instance.m_currentContainer);
        InventoryGui.instance.Hide();

        saddlebag.GetInventory().AddItem("Wood", 3, 1, 0, 0L, "");
        // 1000 damage kills it. After one frame the 3 Wood lie on the ground, counted as the sum
        // over all Wood drops.
        Hit(undead, 1000f);
        EngineLoop.Step();
        var wood = Object.FindObjectsByType<ItemDrop>(FindObjectsSortMode.None).Where(d => d.name == "Wood(Clone)").ToList();
        _spawned.AddRange(wood.Select(d => d.gameObject));
        Assert.Equal(3, wood.Sum(d => d.m_itemData.m_stack));
    }

    [Fact]
    public void ArmorTakesTheHitsAndRegrowsAfterTheDelay()
    {
        var config = YAML.Creature.GetConfig("mm_unicorn_white_wild");
        (config.ArmorBufferAmount, config.ArmorRegenRate, config.ArmorRegenDelay) = (30f, 10f, 2f);
        try
        {
            var unicorn = Tamed("mm_unicorn_white_wild", Vector3.right * 3f);
            var armor = unicorn.GetComponent<Armor>();
            // The 20 point hit is taken wholly by the buffer, leaving 10 armor, and health stays
            // at 10. The 16 point hit uses up the last 10, and the remaining 6 reaches health,
            // leaving 4.
            Hit(unicorn, 20f);
            Assert.Equal(10f, unicorn.GetHealth());
            Assert.Equal(10f, armor.GetCurrentArmor());
            Hit(unicorn, 16f);
            Assert.Equal(4f, unicorn.GetHealth(), 3);
            Assert.Equal(0f, armor.GetCurrentArmor());
            // At 1.5 s after the hit the delay still holds; by 3 s, one second of regrowth at 10
            // per second gives about 10.
            EngineLoop.RunFor(1.5f);
            Assert.Equal(0f, armor.GetCurrentArmor());
            EngineLoop.RunFor(1.5f);
            Assert.InRange(armor.GetCurrentArmor(), 9f, 11f);
        }
        finally
        {
            (config.ArmorBufferAmount, config.ArmorRegenRate, config.ArmorRegenDelay) = (0f, 5f, 5f);
        }
    }

    [Fact]
    public void MountingFromAboveIsRefused()
    {
        var horse = Tamed("mm_horse_palomino_wild", Vector3.right * 2f);
        var ground = Player.transform.position;
        Player.m_hovering = horse.GetComponent<Tameable>().m_saddle.gameObject;
        // Standing 2 m above the horse, E is refused; back on the ground, the same press mounts.
        Player.transform.position = horse.transform.position + Vector3.up * 2f;
        try
        {
            TestWorld.Press(KeyCode.E);
            Assert.Equal("You can't mount from on top! Get down first!", Message);
            Assert.False(Player.IsAttached());
            Player.transform.position = ground;
            TestWorld.Press(KeyCode.E);
            Assert.True(Player.IsRiding());
        }
        finally
        {
            // Dismounts and returns the player to the ground for later tests.
            Player.AttachStop();
            Player.transform.position = ground;
        }
    }

    [Fact]
    public void ABoundCreatureComesBackAtItsShrineWithItsItems()
    {
        // Respawn at a guard_stone after 2 s, with a deer sound.
        var config = YAML.Creature.GetConfig("mm_deer_black_wild");
        (config.RespawnEnabled, config.RespawnPiecePrefab, config.RespawnCooldown, config.RespawnSFX) = (true, "guard_stone", 2f, "sfx_mm_deer_tamed");
        try
        {
            // The shrine stands 10 m ahead, and the deer's hover text shows that it is bound.
            var shrine = Spawn("guard_stone", new Vector3(0f, 0f, 10f));
            var deer = Tamed("mm_deer_black_wild", Vector3.right * 3f);
            deer.m_nview.GetZDO().Set(ZDOVars.s_tamedName, "Bambi");
            Assert.Contains("Bound", deer.GetComponent<Tameable>().GetHoverText());
            deer.GetComponentInChildren<Container>().GetInventory().AddItem("Wood", 4, 1, 0, 0L, "");
            Hit(deer, 1000f);
            // One second after death it is not back. After 2.1 s it stands within 2 m of the
            // shrine, the sound plays where it stands, and it keeps its taming, its name and its 4
            // Wood.
            EngineLoop.RunFor(1f);
            Assert.DoesNotContain(Character.GetAllCharacters(), c => c.name == "mm_deer_black_wild(Clone)");
            EngineLoop.RunFor(1.1f);
            var back = Character.GetAllCharacters().Single(c => c.name == "mm_deer_black_wild(Clone)");
            _spawned.Add(back.gameObject);
            Assert.True(Vector3.Distance(back.transform.position, shrine.transform.position) < 2f);
            Assert.True(Vector3.Distance(back.transform.position, GameObject.Find("sfx_mm_deer_tamed(Clone)").transform.position) < 0.5f);
            Assert.True(back.IsTamed());
            Assert.Equal("Bambi", back.m_nview.GetZDO().GetString(ZDOVars.s_tamedName));
            Assert.Equal(4, back.GetComponentInChildren<Container>().GetInventory().CountItems("Wood"));
            Assert.Contains("Bound", back.GetComponent<Tameable>().GetHoverText());
        }
        finally
        {
            (config.RespawnEnabled, config.RespawnPiecePrefab, config.RespawnCooldown, config.RespawnSFX) = (false, "", 600f, "");
        }
    }

    [Fact]
    public void ADeadCreatureLeavesItsSaddlebagInATombstone()
    {
        // Death leaves a Player_tombstone.
        var config = YAML.Creature.GetConfig("mm_deer_red_magic_wild");
        (config.RespawnDropTombstone, config.RespawnTombstonePrefab) = (true, "Player_tombstone");
        try
        {
            var deer = Tamed("mm_deer_red_magic_wild", Vector3.right * 3f);
            deer.GetComponentInChildren<Container>().GetInventory().AddItem("Wood", 2, 1, 0, 0L, "");
            var at = deer.transform.position;
            // One frame after death, the tombstone stands exactly where the deer died and holds
            // its 2 Wood.
            Hit(deer, 1000f);
            EngineLoop.Step();
            var tombstone = Object.FindObjectsByType<Container>(FindObjectsSortMode.None).Single(c => c.name == "Player_tombstone(Clone)");
            _spawned.Add(tombstone.gameObject);
            Assert.Equal(at, tombstone.transform.position);
            Assert.Equal(2, tombstone.GetInventory().CountItems("Wood"));
        }
        finally
        {
            (config.RespawnDropTombstone, config.RespawnTombstonePrefab) = (false, "");
        }
    }
}

/*
 * Drives riding through the game's own input. `Rider` spawns a tamed creature, points the player's
 * hover at its saddle and presses Use. It holds keys for a set number of frames and rewrites YAML
 * settings, returning the old text so a test can restore it. The tests cover which saddles get the
 * mod's controls and stamina, auto-run, flight controls and landing, turning a land mount into a
 * flyer through Mounts.yml, stamina spent on jumps and attacks, attacks mapped to mouse buttons,
 * seating from Saddle.yml, and a flight setting that changes mid-ride. Every test dismounts and
 * restores the files and config values it touched in `finally`, because the player and the
 * settings are shared.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using BepInEx;
using MagicalMounts.Registration;
using UnityEngine;
using Xunit;
using Stamina = MagicalMounts.Core.MountController.Stamina;

namespace MagicalMounts.Tests;

/// <summary>What a rider does: mounts through the saddle, holds keys, edits a settings file.</summary>
internal static class Rider
{
    /// <summary>A tamed creature of the prefab before the player, mounted the game's way: the
    /// crosshair on its saddle and the Use key.</summary>
    public static Sadle Mount(string prefab)
    {
        var player = Player.m_localPlayer;
        // The creature spawns 2 m ahead of the player and is tamed, which the saddle needs before
        // it can be used.
        var creature = TestWorld.Spawn(prefab, player.transform.position + Vector3.forward * 2f);
        creature.GetComponent<Character>().SetTamed(true);
        var saddle = creature.GetComponentInChildren<Sadle>();
        // The hover target is set directly in place of aiming the crosshair, then cleared after
        // the press so later input does not act on the saddle.
        player.m_hovering = saddle.gameObject;
        TestWorld.Press(KeyCode.E);
        player.m_hovering = null;
        Assert.True(player.IsRiding());
        return saddle;
    }

    /// <summary>Lets go of every key, gets off, removes the creature and puts the player back where
    /// the tests start.</summary>
    public static void Dismount(Sadle saddle)
    {
        // Every key is released, so a key held by a failed test does not leak into the next one.
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode))) Input.Release(key);
        var player = Player.m_localPlayer;
        // The player is detached first, then the saddle is told its rider has left, so both sides
        // end the ride.
        player.AttachStop();
        saddle.OnUseStop(player);
        // `Destroy` is deferred to the end of the frame; the step at the end of this method lets
        // it take effect.
        UnityEngine.Object.Destroy(saddle.m_character.gameObject);
        player.transform.position = Vector3.zero;
        player.transform.rotation = Quaternion.identity;
        player.m_lookDir = Vector3.forward;
        EngineLoop.Step();
    }

    /// <summary>Holds the keys down for the frames, then lets them go.</summary>
    public static void Hold(int frames, params KeyCode[] keys)
    {
        foreach (var key in keys) Input.Press(key);
        EngineLoop.Step(frames);
        foreach (var key in keys) Input.Release(key);
    }

    /// <summary>Saves the edited settings file and lets the plug-in reload it; returns the text it had.</summary>
    public static string Edit(string file, Func<string, string> edit)
    {
        // The current text is read from the plug-in's folder under the BepInEx config path before
        // the edit is saved.
        var old = File.ReadAllText(Path.Combine(Paths.ConfigPath, "WelriDor", "MagicalMounts", file));
        TestWorld.SaveSettings(file, edit(old));
        return old;
    }

    /// <summary>Sets the first value of the key after the entry's line.</summary>
    public static string Set(string text, string entry, string key, string value) =>
        new Regex($@"(\n *{entry}:(?:\r?\n.*)*?\r?\n *{key}: )[^ \r\n]*").Replace(text, "${1}" + value, 1);
}

public class RidingTests
{
    public RidingTests() => TestHost.Ensure();

    [Fact]
    public void ManagedSaddleGetsTheModsControlsAndStamina()
    {
        // A mount from the mod is set beside a plain Boar that is given a `Sadle` by hand; only
        // the first should be managed.
        var horse = TestWorld.Spawn("mm_horse_white_mount", new Vector3(20f, 0f, 0f)).GetComponentInChildren<Sadle>();
        var boarSaddle = new GameObject("Saddle");
        boarSaddle.transform.SetParent(TestWorld.Spawn("Boar", new Vector3(-20f, 0f, 0f)).transform, false);
        var boar = boarSaddle.AddComponent<Sadle>();
        // RPCs are registered under the stable hash of their name, so this is the key the view's
        // function table holds.
        var rpc = "MagicalMounts_Controls".GetStableHashCode();
        Assert.True(horse.m_nview.m_functions.ContainsKey(rpc));
        Assert.NotNull(horse.GetComponent<Stamina>());
        Assert.False(boar.m_nview.m_functions.ContainsKey(rpc));
        Assert.Null(boar.GetComponent<Stamina>());

        // A zero direction (NaN in root motion) is replaced by the creature's facing.
        horse.m_nview.InvokeRPC("MagicalMounts_Controls", Vector3.zero, (int)Sadle.Speed.Walk, 0f);
        Assert.Equal(horse.m_character.transform.forward, horse.m_controlDir);
        Assert.Equal(Sadle.Speed.Walk, horse.m_speed);
        UnityEngine.Object.Destroy(horse.m_character.gameObject);
        UnityEngine.Object.Destroy(boar.m_character.gameObject);
    }

    [Fact]
    public void AutoRunRunsTheMountWhereTheRiderLooksUntilBackward()
    {
        var saddle = Rider.Mount("mm_horse_white_mount");
        var player = Player.m_localPlayer;
        try
        {
            var start = saddle.m_character.transform.position;
            // R turns auto-run on; the look direction was reset to forward, so the run heads along
            // +z and covers more than 2 m in 5 frames.
            TestWorld.Press(KeyCode.R);
            EngineLoop.Step(5);
            Assert.Equal(Sadle.Speed.Run, saddle.m_speed);
            Assert.Equal(Vector3.forward, saddle.m_controlDir);
            Assert.True(saddle.m_character.transform.position.z > start.z + 2f);

            // The camera is locked to the run: looking elsewhere steers.
            player.m_lookDir = Vector3.right;
            EngineLoop.Step();
            Assert.Equal(Vector3.right, saddle.m_controlDir);

            // A second press frees the camera: the run keeps its heading.
            TestWorld.Press(KeyCode.R);
            player.m_lookDir = Vector3.left;
            EngineLoop.Step(2);
            Assert.Equal(Vector3.right, saddle.m_controlDir);
            Assert.Equal(Sadle.Speed.Run, saddle.m_speed);

            // Pressing Backward ends the run.
            TestWorld.Press(KeyCode.S);
            EngineLoop.Step(2);
            Assert.NotEqual(Sadle.Speed.Run, saddle.m_speed);

            // Got off while auto-running, and on again: the mount waits for the key.
            TestWorld.Press(KeyCode.R);
            player.AttachStop();
            saddle.OnUseStop(player);
            EngineLoop.Step();
            player.m_hovering = saddle.gameObject;
            TestWorld.Press(KeyCode.E);
            EngineLoop.Step(3);
            Assert.NotEqual(Sadle.Speed.Run, saddle.m_speed);
        }
        finally
        {
            Rider.Dismount(saddle);
        }
    }

    [Fact]
    public void FlyerTakesOffClimbsDivesSprintsAndLands()
    {
        // F pressed on foot (the feed key's default too) is no take-off for the ride after it.
        TestWorld.Press(KeyCode.F);
        var saddle = Rider.Mount("mm_raven_white_mount");
        var raven = saddle.m_character;
        // The base fly-fast speed is the reference for the sprint multiplier.
        var cruise = raven.m_flyFastSpeed;
        try
        {
            Assert.False(raven.m_flying);
            TestWorld.Press(KeyCode.F);
            Assert.True(raven.m_flying);
            // Holding Space for 50 frames climbs above 3 m; 10 frames of Ctrl then lose at least
            // 0.5 m.
            Rider.Hold(50, KeyCode.Space);
            var top = raven.transform.position.y;
            Assert.True(top > 3f);
            Rider.Hold(10, KeyCode.LeftControl);
            Assert.True(raven.transform.position.y < top - 0.5f);

            // Mounts.yml: flight_sprint_multiplier 2.
            Rider.Hold(5, KeyCode.W, KeyCode.LeftShift);
            Assert.Equal(cruise * 2f, raven.m_flyFastSpeed);
            var velocity = raven.m_body.linearVelocity;
            // Horizontal speed must match the doubled cruise speed to 3 decimals; vertical motion
            // is left out.
            Assert.Equal(cruise * 2f, new Vector3(velocity.x, 0f, velocity.z).magnitude, 3);

            Input.Press(KeyCode.S);
            EngineLoop.Step();
            // In flight, S is not passed to the game as Backward.
            Assert.False(ZInput.GetButton("Backward"));
            Input.Release(KeyCode.S);

            Rider.Hold(20, KeyCode.W, KeyCode.Space);
            // Climbing while moving forward tilts the body; on landing it is set upright again, to
            // within 0.01°.
            Assert.True(Vector3.Angle(raven.transform.up, Vector3.up) > 1f);
            TestWorld.Press(KeyCode.R);
            Assert.True(Core.MountController.Flight.IsAutoRunEnabled);
            TestWorld.Press(KeyCode.G);
            Assert.False(raven.m_flying);
            Assert.True(Vector3.Angle(raven.transform.up, Vector3.up) < 0.01f);

            // Landing ends air auto-run: taken off again, the mount is not auto-running.
            TestWorld.Press(KeyCode.F);
            Assert.True(raven.m_flying);
            Assert.False(Core.MountController.Flight.IsAutoRunEnabled);

            // Taking off ends ground auto-run: in the air the flight controls alone steer.
            TestWorld.Press(KeyCode.G);
            TestWorld.Press(KeyCode.R);
            TestWorld.Press(KeyCode.F);
            Rider.Hold(3, KeyCode.W);
            EngineLoop.Step(2);
            Assert.Equal(Sadle.Speed.Walk, saddle.m_speed);

            // Getting off ends air auto-run: on again, the mount is not auto-running.
            TestWorld.Press(KeyCode.R);
            Player.m_localPlayer.AttachStop();
            saddle.OnUseStop(Player.m_localPlayer);
            EngineLoop.Step();
            Player.m_localPlayer.m_hovering = saddle.gameObject;
            TestWorld.Press(KeyCode.E);
            Assert.False(Core.MountController.Flight.IsAutoRunEnabled);
        }
        finally
        {
            Rider.Dismount(saddle);
        }
    }

    [Fact]
    public void ALandMountFliesOnceMountsYmlMakesItAFlyer()
    {
        var saddle = Rider.Mount("mm_horse_gray_mount");
        string? mounts = null;
        try
        {
            // F does nothing on a land mount until the file change makes it a flyer, which takes
            // effect on this ride without mounting again.
            TestWorld.Press(KeyCode.F);
            Assert.False(saddle.m_character.m_flying);
            mounts = Rider.Edit("Mounts.yml", t => Rider.Set(t, "mm_horse_gray_mount", "type", "Flying"));
            TestWorld.Press(KeyCode.F);
            Assert.True(saddle.m_character.m_flying);

            // With no flight settings of its own, a sky-pierce raises the nose and a power dive lowers it.
            Rider.Hold(30, KeyCode.W, KeyCode.LeftShift, KeyCode.Space);
            // A forward.y above 0.5 means the nose points more than 30° up, since sin 30° is 0.5.
            Assert.True(saddle.m_character.transform.forward.y > 0.5f);
            Rider.Hold(30, KeyCode.W, KeyCode.LeftShift, KeyCode.LeftControl);
            Assert.True(saddle.m_character.transform.forward.y < -0.5f);
        }
        finally
        {
            // The original Mounts.yml is written back only if the edit took place.
            if (mounts != null) TestWorld.SaveSettings("Mounts.yml", mounts);
            Rider.Dismount(saddle);
        }
    }

    [Fact]
    public void IdleFlightSinksFastFallsAreDampedAndNearGroundLands()
    {
        var saddle = Rider.Mount("mm_raven_black_mount");
        var raven = saddle.m_character;
        // Fast enough that a sprinting power dive falls at 40 m/s.
        raven.m_flyFastSpeed = 20f;
        try
        {
            TestWorld.Press(KeyCode.F);
            // The climb is followed by two frames to settle, so the sink measured after it comes
            // from idle flight alone.
            Rider.Hold(100, KeyCode.Space);
            EngineLoop.Step(2);
            var y = raven.transform.position.y;
            EngineLoop.Step(50);
            // 0.5 m/s² down for each step, taken back by the next step's flight.
            Assert.InRange(raven.transform.position.y, y - 0.02f, y - 0.005f);

            Rider.Hold(2, KeyCode.W, KeyCode.LeftShift, KeyCode.LeftControl);
            // With a speed of 20 and the sprint multiplier of 2, the dive reaches just under 40
            // m/s downward.
            Assert.InRange(raven.m_body.linearVelocity.y, -39.99f, -39.98f);

            Config.ProximityLanding.Value = true;
            Input.Press(KeyCode.LeftControl);
            // Ctrl is held for up to 200 frames, until proximity landing ends the flight.
            for (var i = 0; i < 200 && raven.m_flying; i++) EngineLoop.Step();
            Input.Release(KeyCode.LeftControl);
            Assert.False(raven.m_flying);
            // The mount lands within the landing distance before it reaches the ground.
            Assert.InRange(raven.transform.position.y, 1.9f, Config.LandingDistance.Value);
        }
        finally
        {
            Config.ProximityLanding.Value = false;
            Rider.Dismount(saddle);
        }
    }

    [Fact]
    public void JumpsAndAttacksSpendTheSaddlesStamina()
    {
        Config.JumpStaminaDrain.Value = true;
        Config.AttackStaminaDrain.Value = true;
        // The mount spawns hungry: with no regeneration then, only jumps and attacks move its stamina.
        var mounts = Rider.Edit("Mounts.yml", t => Rider.Set(Rider.Set(t, "mm_pegasus_white_mount", "stamina_regen", "5"),
            "mm_pegasus_white_mount", "stamina_regen_hungry", "0"));
        var saddle = Rider.Mount("mm_pegasus_white_mount");
        var pegasus = (Humanoid)saddle.m_character;
        string? attacks = null;
        try
        {
            TestWorld.Press(KeyCode.Space);
            // Stamina starts at 100, and a jump costs `JumpStaminaCost`.
            Assert.Equal(100f - Config.JumpStaminaCost.Value, saddle.GetStamina());
            Assert.True(pegasus.transform.position.y > 0f);
            // The wait lets the mount land; being hungry, it regains nothing in that time.
            EngineLoop.RunFor(3f);
            saddle.SetStamina(Config.JumpStaminaCost.Value - 1f);
            // With stamina 1 below the jump cost, the jump is refused: the mount stays on the
            // ground and its stamina is unchanged.
            TestWorld.Press(KeyCode.Space);
            Assert.Equal(0f, pegasus.transform.position.y);
            Assert.Equal(Config.JumpStaminaCost.Value - 1f, saddle.GetStamina());

            saddle.SetStamina(100f);
            EngineLoop.RunFor(Config.AttackCooldown.Value);
            TestWorld.Press(KeyCode.Mouse0);
            Assert.Equal("mm_pegasus_white_mount_kick", pegasus.m_currentAttack.m_weapon.m_dropPrefab.name);
            Assert.Equal(100f - Config.AttackStaminaCost.Value, saddle.GetStamina());
            pegasus.m_currentAttack = null;
            // A second press right away falls within the attack cooldown, so it starts no attack
            // and costs nothing.
            TestWorld.Press(KeyCode.Mouse0);
            Assert.Null(pegasus.m_currentAttack);
            Assert.Equal(100f - Config.AttackStaminaCost.Value, saddle.GetStamina());

            Config.UsePerAttackValues.Value = true;
            attacks = Rider.Edit("Attacks.yml", t => Rider.Set(t, "mm_pegasus_white_mount_kick", "stamina", "35"));
            EngineLoop.RunFor(Config.AttackCooldown.Value);
            TestWorld.Press(KeyCode.Mouse0);
            // The kick's own cost of 35 from Attacks.yml comes on top of the earlier global cost.
            Assert.Equal(100f - Config.AttackStaminaCost.Value - 35f, saddle.GetStamina());

            // Fed, it gets its stamina back at the rate Mounts.yml gives.
            pegasus.GetComponent<Tameable>().ResetFeedingTimer();
            EngineLoop.RunFor(1f);
            // Feeding switches the regen to 5 per second, so one second takes the total spent from
            // cost + 35 down to cost + 30, to within 1 decimal.
            Assert.Equal(100f - Config.AttackStaminaCost.Value - 30f, saddle.GetStamina(), 1);
        }
        finally
        {
            Config.JumpStaminaDrain.Value = false;
            Config.AttackStaminaDrain.Value = false;
            Config.UsePerAttackValues.Value = false;
            if (attacks != null) TestWorld.SaveSettings("Attacks.yml", attacks);
            TestWorld.SaveSettings("Mounts.yml", mounts);
            Rider.Dismount(saddle);
        }
    }

    [Fact]
    public void MouseButtonsStartTheMappedAttackAndJumpLiftsTheMount()
    {
        var saddle = Rider.Mount("mm_raven_gray_mount");
        var raven = (Humanoid)saddle.m_character;
        var player = Player.m_localPlayer;
        // The hammer is added so the test can later check that an equipped tool keeps the mouse
        // buttons away from the mount.
        var hammer = player.GetInventory().AddItem("Hammer", 1, 1, 0, 0L, "");
        try
        {
            TestWorld.Press(KeyCode.Space);
            Assert.True(raven.transform.position.y > 0f);
            // The rider stays on the attach point while the mount jumps.
            Assert.Equal(player.m_attachPoint.position, player.transform.position);
            // The wait lets the raven land, so the next check is made on the ground.
            EngineLoop.RunFor(2f);

            // The raven maps its attacks in the air only.
            Assert.Null(Attack(raven, KeyCode.Mouse0));
            TestWorld.Press(KeyCode.F);
            Assert.Equal("mm_raven_gray_mount_bite", Attack(raven, KeyCode.Mouse0));
            Assert.Equal("mm_raven_gray_mount_claw", Attack(raven, KeyCode.Mouse1));

            player.EquipItem(hammer);
            // With a tool in hand, no mount attack starts and the mount AI refuses to attack.
            Assert.Null(Attack(raven, KeyCode.Mouse0));
            Assert.False(saddle.m_monsterAI.DoAttack(player, false));
        }
        finally
        {
            player.UnequipItem(hammer);
            // The hammer is taken out of the inventory list directly after being unequipped.
            player.GetInventory().m_inventory.Remove(hammer);
            Rider.Dismount(saddle);
        }
    }

    /// <summary>The attack the key starts once the cooldown has passed, by its item's name.</summary>
    private static string? Attack(Humanoid mount, KeyCode key)
    {
        // The wait covers the attack cooldown, and the cleared attack means an earlier attack
        // cannot be returned as this key's result.
        EngineLoop.RunFor(Config.AttackCooldown.Value);
        mount.m_currentAttack = null;
        TestWorld.Press(key);
        return mount.m_currentAttack?.m_weapon.m_dropPrefab.name;
    }

    [Fact]
    public void RiderSitsByTheKindsSaddleSettingsUnlessTheCreatureOverrides()
    {
        // The horse kind gets its own trigger, height and turn, while the black horse overrides
        // them with a trigger and a backward offset.
        var saddles = Rider.Edit("Saddle.yml", t =>
        {
            t = Rider.Set(t, "horse", "animation_trigger", "attach_horse");
            t = Rider.Set(t, "horse", "offset_y", "0.4");
            t = Rider.Set(t, "horse", "rotation_y", "90");
            t = Rider.Set(t, "mm_horse_black_mount", "override", "true");
            t = Rider.Set(t, "mm_horse_black_mount", "animation_trigger", "attach_black");
            return Rider.Set(t, "mm_horse_black_mount", "offset_z", "-0.3");
        });
        var player = Player.m_localPlayer;
        Sadle? saddle = null;
        try
        {
            saddle = Rider.Mount("mm_horse_white_mount");
            Assert.Equal("attach_horse", player.m_attachAnimation);
            Assert.Same(saddle.m_attachPoint, player.m_attachPoint.parent);
            // The white horse uses the kind's settings: the seat is lifted to (0, 0.4, 0) and
            // turned 90°.
            Assert.Equal(new Vector3(0f, 0.4f, 0f), player.m_attachPoint.localPosition);
            Assert.Equal(90f, player.m_attachPoint.localEulerAngles.y, 3);
            Assert.Equal(player.m_attachPoint.position, player.transform.position);
            Rider.Dismount(saddle);

            saddle = Rider.Mount("mm_horse_black_mount");
            Assert.Equal("attach_black", player.m_attachAnimation);
            // The override replaces the kind's offsets rather than merging with them, so the
            // seat's y is 0 and not the kind's 0.4.
            Assert.Equal(new Vector3(0f, 0f, -0.3f), player.m_attachPoint.localPosition);
        }
        finally
        {
            // Unity's bool check skips the dismount if mounting failed or the saddle is already
            // gone.
            if (saddle) Rider.Dismount(saddle);
            TestWorld.SaveSettings("Saddle.yml", saddles);
        }
    }

    [Fact]
    public void EditedFlightSettingReachesTheLiveController()
    {
        var saddle = Rider.Mount("mm_raven_blackwhite_mount");
        var raven = saddle.m_character;
        var cruise = raven.m_flyFastSpeed;
        string? mounts = null;
        try
        {
            TestWorld.Press(KeyCode.F);
            Rider.Hold(3, KeyCode.W, KeyCode.LeftShift);
            // The file's multiplier of 2 applies first; after the edit to 3 the same ride uses 3,
            // without mounting again.
            Assert.Equal(cruise * 2f, raven.m_flyFastSpeed);
            mounts = Rider.Edit("Mounts.yml", t => Rider.Set(t, "mm_raven_blackwhite_mount", "flight_sprint_multiplier", "3"));
            Rider.Hold(3, KeyCode.W, KeyCode.LeftShift);
            Assert.Equal(cruise * 3f, raven.m_flyFastSpeed);
        }
        finally
        {
            if (mounts != null) TestWorld.SaveSettings("Mounts.yml", mounts);
            Rider.Dismount(saddle);
        }
    }
}

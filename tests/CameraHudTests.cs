/*
 * Tests the plug-in's mounted camera, its camera preset console commands, the tamed hover text,
 * and the health and armor bars on the mount panel and the nameplates. The tests act on the live
 * game singletons: GameCamera.instance, MessageHud, Console, Hud and EnemyHud. Input is simulated
 * by pressing or holding keys and then stepping the engine loop, so every assertion reads state
 * only after the patched update code has run at least once. Config values, mounts, static
 * dictionaries and spawned creatures are shared with later tests, so most tests put them back in a
 * finally block.
 */
using System.Collections.Generic;
using HarmonyLib;
using MagicalMounts.Patches.Creature.Systems;
using UnityEngine;
using Xunit;
using Config = MagicalMounts.Registration.Config;
using MountCamera = MagicalMounts.Patches.Creature.UI.Camera;

namespace MagicalMounts.Tests;

public class CameraHudTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so TestHost.Ensure is requested before each one.
    /// </summary>
    public CameraHudTests() => TestHost.Ensure();

    /// <summary>
    /// Index ^1 reads the newest HUD message and throws if no message has been shown yet.
    /// </summary>
    private static string LastMessage => MessageHud.instance.m_messages[^1];

    [Fact]
    public void MountCameraZoomsMovesResetsSavesCyclesAndRestores()
    {
        var camera = GameCamera.instance;
        // The normal camera limits are read before mounting, because dismounting is expected to
        // bring exactly these values back.
        var (normalMax, normalDistance) = (camera.m_maxDistance, camera.m_distance);
        var (min, max, zoom) = (Config.CameraMountMinDistance.Value, Config.CameraMountMaxDistance.Value, Config.CameraZoomSpeed.Value);
        // The mount distances 8 and 30 are chosen to differ from the normal camera values, so the
        // asserts below can tell the mounted limits apart from the normal ones.
        Config.CameraMountMinDistance.Value = 8f;
        Config.CameraMountMaxDistance.Value = 30f;
        Config.CameraZoomSpeed.Value = 5f;
        var player = Player.m_localPlayer;
        var saddle = Rider.Mount("mm_deer_white_mount");
        try
        {
            Assert.Equal(30f, camera.m_maxDistance);
            Assert.Equal(8f, camera.m_distance);
            // A scroll of -2 at zoom speed 5 should move the camera out by at least 2 × 5 = 10,
            // from 8 to 18 or more; the check is only a lower bound.
            Input.mouseScrollDelta = new Vector2(0f, -2f);
            EngineLoop.Step();
            Assert.True(camera.m_distance >= 8f + 2f * 5f);

            Rider.Hold(5, KeyCode.UpArrow);
            Assert.Equal(new Vector3(0f, 0.1f, 0f), MountCamera.GetCameraOffset());
            // Five holds of Up gave y = 0.1. Five holds of Shift+Up leave y unchanged and set z to
            // 0.1. Three holds of Ctrl+Right turn the yaw to 3°, so the rotation grows by 1° per
            // hold.
            Rider.Hold(5, KeyCode.LeftShift, KeyCode.UpArrow);
            Rider.Hold(3, KeyCode.LeftControl, KeyCode.RightArrow);
            Assert.Equal(new Vector3(0f, 0.1f, 0.1f), MountCamera.GetCameraOffset());
            Assert.Equal(Quaternion.Euler(0f, 3f, 0f), MountCamera.GetCameraRotation());
            EngineLoop.Step();
            // The expected position is 2 units above the player, pulled back along the player's
            // forward by m_distance, and then shifted by the offset in the player's local space.
            var behind = player.transform.position + Vector3.up * 2f - player.transform.forward * camera.m_distance;
            Assert.Equal(behind + player.transform.TransformDirection(MountCamera.GetCameraOffset()), camera.transform.position);
            Assert.Equal(player.transform.rotation * Quaternion.Euler(0f, 3f, 0f), camera.transform.rotation);

            // Insert clears the offset and sets the distance to 6, which is not the configured
            // minimum of 8.
            TestWorld.Press(KeyCode.Insert);
            Assert.Equal("Camera reset", LastMessage);
            Assert.Equal(Vector3.zero, MountCamera.GetCameraOffset());
            Assert.Equal(6f, camera.m_distance);

            Rider.Hold(5, KeyCode.DownArrow);
            TestWorld.Press(KeyCode.Home);
            // Five holds of Down give y = -0.10. The saved message prints the offset with two
            // decimals and the rotation with one, and the rotation is 0 because Insert cleared it.
            Assert.Equal("Camera saved! Offset: (0.00, -0.10, 0.00) Rot: (0.0, 0.0)", LastMessage);

            // Each Backspace press moves to the next named view: first "Pushed Back" at z = -0.5,
            // then "Right Shoulder".
            TestWorld.Press(KeyCode.Backspace);
            Assert.Equal("Camera: Pushed Back", LastMessage);
            Assert.Equal(new Vector3(0f, 0f, -0.5f), MountCamera.GetCameraOffset());
            TestWorld.Press(KeyCode.Backspace);
            Assert.Equal("Camera: Right Shoulder", LastMessage);

            Rider.Dismount(saddle);
            Assert.Equal(normalMax, camera.m_maxDistance);
            Assert.Equal(normalDistance, camera.m_distance);

            // On remounting, the offset comes back as the one saved with Home, not the last preset
            // chosen with Backspace, and the distance goes back to the mount minimum of 8.
            saddle = Rider.Mount("mm_deer_white_mount");
            Assert.Equal(new Vector3(0f, -0.1f, 0f), MountCamera.GetCameraOffset());
            Assert.Equal(8f, camera.m_distance);
        }
        finally
        {
            // The Unity bool conversion skips a saddle that is already gone, and saddle holds the
            // latest mount because it was reassigned above.
            if (saddle) Rider.Dismount(saddle);
            (Config.CameraMountMinDistance.Value, Config.CameraMountMaxDistance.Value, Config.CameraZoomSpeed.Value) = (min, max, zoom);
        }
    }

    [Fact]
    public void CameraCommandsSaveListAndClearPresets()
    {
        var console = Console.instance;
        // The preset is stored as comma-separated text that starts with its name, so "Low Front"
        // leads the value of slot 5.
        console.TryRunCommand("mm.camera 5 Low Front");
        Assert.StartsWith("Low Front,", Config.CameraPreset5.Value);
        Assert.StartsWith("Saved preset 5: \"Low Front\"", console.m_chatBuffer[^1]);
        console.TryRunCommand("mm.camera.list");
        // The list prints every slot indented by two spaces, and a slot with no value shows
        // "(empty)".
        Assert.Contains("  5: " + Config.CameraPreset5.Value, console.m_chatBuffer);
        Assert.Contains("  6: (empty)", console.m_chatBuffer);

        console.TryRunCommand("mm.camera.clear 5");
        Assert.Equal("", Config.CameraPreset5.Value);
        Assert.Equal("Cleared preset 5", console.m_chatBuffer[^1]);

        // Slot numbers 11 and 0 both fall outside 1 to 10 and get the same error.
        console.TryRunCommand("mm.camera 11 Far");
        Assert.Equal("Error: Preset number must be between 1 and 10", console.m_chatBuffer[^1]);
        console.TryRunCommand("mm.camera.clear 0");
        Assert.Equal("Error: Preset number must be between 1 and 10", console.m_chatBuffer[^1]);
        console.TryRunCommand("mm.camera 3");
        // A preset number with no name prints the usage line and then two more lines, so the usage
        // line sits third from the end.
        Assert.Equal("Usage: mm.camera [preset#] [name]", console.m_chatBuffer[^3]);
        console.TryRunCommand("mm.camera.clear");
        Assert.Equal("Usage: mm.camera.clear [preset#]", console.m_chatBuffer[^1]);
        // Slot 3 still holds its text, so none of the failed commands above changed it.
        Assert.Equal("Right Shoulder,0.5,0,-0.2,0,0,0,Root,", Config.CameraPreset3.Value);
    }

    [Fact]
    public void TamedMountsHoverSaysTamedAndBound()
    {
        // The game's English word for the token.
        Localization.instance.AddWord("hud_tame", "Tame");
        // The horse and the boar are spawned 10 units apart, one on each side of the origin.
        var horse = TestWorld.Spawn("mm_horse_white_mount", new Vector3(0f, 0f, 5f));
        var boar = TestWorld.Spawn("Boar", new Vector3(0f, 0f, -5f));
        var uid = horse.GetComponent<ZNetView>().GetZDO().m_uid;
        try
        {
            horse.GetComponent<Character>().SetTamed(true);
            boar.GetComponent<Character>().SetTamed(true);
            var text = horse.GetComponent<Tameable>().GetHoverText();
            // A tamed mod creature shows "Tamed ·" in place of the game's "Tame," while a game
            // creature such as the boar keeps the game's wording.
            Assert.Contains("( Tamed · ", text);
            Assert.DoesNotContain("Tame,", text);
            Assert.Contains("( Tame, ", boar.GetComponent<Tameable>().GetHoverText());

            // Keying the horse's ZDO uid in the static CreatureToShrine map adds "Bound ·" to the
            // hover text, so finally removes the key again.
            Respawn.CreatureToShrine[uid] = new Vector3(10f, 0f, 10f);
            Assert.Contains("( Tamed · Bound · ", horse.GetComponent<Tameable>().GetHoverText());
        }
        finally
        {
            Respawn.CreatureToShrine.Remove(uid);
            Object.Destroy(horse);
            Object.Destroy(boar);
        }
    }

    [Fact]
    public void MountPanelShowsTheArmorBarInPlaceOfHealthWhileArmorLasts()
    {
        var saddle = Rider.Mount("mm_wolf_white_mount");
        var armor = saddle.m_character.gameObject.AddComponent<Armor>();
        // The armor starts full at 50.
        armor.Initialize(50f, 0f, 0f);
        var panel = Hud.instance.m_mountPanel.transform;
        var fast = panel.Find("HealthFast").gameObject;
        var slow = panel.Find("HealthSlow").gameObject;
        try
        {
            armor.AbsorbDamage(20f);
            EngineLoop.Step();
            var bar = panel.Find("MountArmorBar").GetComponent<GuiBar>();
            Assert.True(bar.gameObject.activeSelf);
            Assert.Equal(new Color(0.3f, 0.6f, 1f), bar.m_color);
            // After absorbing 20 of 50, the bar is filled to (50 − 20) / 50 = 0.6, and both health
            // bars stay hidden while the armor bar shows.
            Assert.Equal(0.6f, bar.GetValue(), 3);
            Assert.False(fast.activeSelf || slow.activeSelf);

            // Absorbing the last 30 empties the armor, which hides the armor bar and shows the
            // health bars again.
            armor.AbsorbDamage(30f);
            EngineLoop.Step();
            Assert.False(bar.gameObject.activeSelf);
            Assert.True(fast.activeSelf && slow.activeSelf);

            // Got off while the armor shows, the next mount's panel shows its own health.
            armor.RestoreArmor(50f);
            EngineLoop.Step();
            // Ending the attach and the saddle's use directly gets the rider off while saddle
            // stays set for the finally block.
            Player.m_localPlayer.AttachStop();
            saddle.OnUseStop(Player.m_localPlayer);
            var other = Rider.Mount("mm_wolf_black_mount");
            EngineLoop.Step();
            // The second wolf has no armor, so its panel shows health even though the first wolf's
            // armor was full when the rider got off.
            Assert.False(bar.gameObject.activeSelf);
            Assert.True(fast.activeSelf && slow.activeSelf);
            Rider.Dismount(other);
        }
        finally
        {
            Rider.Dismount(saddle);
        }
    }

    [Fact]
    public void NameplateColoursTheNameByTamingAndShowsArmorOrOneHealthBar()
    {
        var wolf = TestWorld.Spawn("mm_wolf_black_mount", new Vector3(3f, 0f, 3f));
        var character = wolf.GetComponent<Character>();
        try
        {
            EngineLoop.Step();
            // m_huds is read by reflection, and indexing by the character throws if no nameplate
            // was made for it in the step above.
            var hud = ((Dictionary<Character, EnemyHud.HudData>)AccessTools.Field(typeof(EnemyHud), "m_huds").GetValue(EnemyHud.instance))[character];
            var name = hud.m_name;
            var (fast, slow, friendly) = (hud.m_healthFast.gameObject, hud.m_healthSlow.gameObject, hud.m_healthFastFriendly.gameObject);
            // A wild wolf that is not aggravated gets a yellow name and only the slow health bar.
            Assert.Equal(new Color(1f, 1f, 0.2f), name.color);
            Assert.True(slow.activeSelf && !fast.activeSelf && !friendly.activeSelf);

            // Both the aggravatable flag and the ZDO "aggravated" value are set so the wolf counts
            // as aggravated, which turns the name red and shows only the fast bar.
            character.m_baseAI.m_aggravatable = true;
            character.m_nview.GetZDO().Set("aggravated", true);
            EngineLoop.Step();
            Assert.Equal(new Color(1f, 0.2f, 0.2f), name.color);
            Assert.True(fast.activeSelf && !slow.activeSelf && !friendly.activeSelf);

            // Taming turns the name green and shows only the friendly health bar.
            character.SetTamed(true);
            EngineLoop.Step();
            Assert.Equal(new Color(0.2f, 1f, 0.2f), name.color);
            Assert.True(friendly.activeSelf && !fast.activeSelf && !slow.activeSelf);

            var armor = wolf.AddComponent<Armor>();
            // With armor, the armor bar replaces all three health bars.
            armor.Initialize(40f, 0f, 0f);
            EngineLoop.Step();
            var bar = hud.m_gui.transform.Find("ArmorBar").GetComponent<GuiBar>();
            Assert.True(bar.gameObject.activeSelf);
            Assert.Equal(new Color(0.3f, 0.6f, 1f), bar.m_color);
            Assert.False(friendly.activeSelf || fast.activeSelf || slow.activeSelf);
        }
        finally
        {
            Object.Destroy(wolf);
        }
    }
}

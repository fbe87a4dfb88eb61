/*
 * Tests the input patches. SetControls is cleared or filtered while a chat or inventory screen is
 * open, Ctrl+F4 toggles the HUD, and Backward is blocked while the ridden mount flies.
 */
using UnityEngine;
using Xunit;

namespace MagicalMounts.Tests;

public class GameplayTests
{
    public GameplayTests() => TestHost.Ensure();

    /// <summary>
    /// Every control flag is passed as true, so any flag that reads false afterwards was cleared by
    /// the patch.
    /// </summary>
    private static void CallSetControls(Player player) =>
        player.SetControls(Vector3.forward, true, true, true, true, true, true, true, true, true, true);

    [Fact]
    public void OpenScreensClearThePlayersControls()
    {
        var player = Player.m_localPlayer;
        Console.instance.m_chatWindow.gameObject.SetActive(true);
        CallSetControls(player);
        Console.instance.m_chatWindow.gameObject.SetActive(false);
        // With the chat window open, everything is dropped: the movement is zero and no run, jump,
        // attack or block flag is set.
        Assert.Equal(Vector3.zero, player.m_moveDir);
        Assert.False(player.m_run || player.m_autoRun || player.m_jump || player.m_attack || player.m_blocking);

        InventoryGui.instance.m_root.SetActive(true);
        CallSetControls(player);
        InventoryGui.instance.m_root.SetActive(false);
        // With the inventory open, movement, run and jump go through, but attacks, blocking and
        // crouch are cleared.
        Assert.Equal(Vector3.forward, player.m_moveDir);
        Assert.True(player.m_run && player.m_jump);
        Assert.False(player.m_attack || player.m_attackHold || player.m_secondaryAttack || player.m_blocking || player.m_crouchToggled);

        CallSetControls(player);
        // With no screen open, the same call sets every flag.
        Assert.True(player.m_attack && player.m_blocking && player.m_crouchToggled);
    }

    [Fact]
    public void CtrlF4HidesAndShowsTheHud()
    {
        var hud = Hud.instance;
        var parts = new[] { hud.m_foodBarRoot.gameObject, hud.m_healthPanel.gameObject, hud.m_staminaBar2Root.gameObject,
            hud.m_hoverName.gameObject, Minimap.instance.m_smallRoot };
        // F4 without Ctrl leaves every HUD part shown.
        TestWorld.Press(KeyCode.F4);
        Assert.All(parts, p => Assert.True(p.activeSelf));

        Input.Press(KeyCode.LeftControl);
        TestWorld.Press(KeyCode.F4);
        Assert.All(parts, p => Assert.False(p.activeSelf));
        TestWorld.Press(KeyCode.F4);
        Input.Release(KeyCode.LeftControl);
        // The step after releasing Ctrl checks that the parts stay shown once the key is up.
        EngineLoop.Step();
        Assert.All(parts, p => Assert.True(p.activeSelf));
    }

    [Fact]
    public void BackwardIsBlockedOnlyWhileTheMountFlies()
    {
        // A bare creature named like a bundled raven mount, with a Sadle on a child object, is
        // enough for the player to ride it.
        var creature = new GameObject("mm_raven_white_mount");
        var character = creature.AddComponent<Character>();
        var saddle = new GameObject("Saddle");
        saddle.transform.SetParent(creature.transform);
        var player = Player.m_localPlayer;
        player.StartDoodadControl(saddle.AddComponent<Sadle>());
        Input.Press(KeyCode.S);
        // The step registers the held S key before the first read.
        EngineLoop.Step();
        try
        {
            Assert.True(ZInput.GetButton("Backward"));
            character.m_flying = true;
            // Once m_flying is set, the held, down and up reads of Backward all return false,
            // while Forward still follows the W key.
            Assert.False(ZInput.GetButton("Backward"));
            Assert.False(ZInput.GetButtonDown("Backward"));
            Assert.False(ZInput.GetButtonUp("Backward"));
            Assert.True(ZInput.GetButton("Forward") == Input.GetKey(KeyCode.W));
        }
        finally
        {
            Input.Release(KeyCode.S);
            player.StartDoodadControl(null);
            Object.Destroy(creature);
        }
    }
}

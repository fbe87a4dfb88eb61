/*
 * Tests the mount collection: registration, books, the F9 window, the F10 summon and its cooldown,
 * the summon rules, transform potions and a mount's death. Reset gets the player off and destroys
 * the ridden creature, then clears the player's custom data (which holds the collection and the
 * current mount) and the inventory, and runs the engine for 1.1 seconds. Most tests end with Reset
 * so the next one starts with an empty collection. UsePotion waits one real second first, because
 * potions used within a second of each other are ignored.
 */
using System.IO;
using System.Linq;
using BepInEx;
using MagicalMounts.Core.MountManager;
using MagicalMounts.Patches.MountManager;
using UnityEngine;
using Button = UnityEngine.UI.Button;
using Component = MagicalMounts.Core.MountManager.Component;
using Toggle = MagicalMounts.Core.MountManager.Toggle;
using Xunit;

namespace MagicalMounts.Tests;

public class MountManagerTests
{
    public MountManagerTests() => TestHost.Ensure();

    private static Player Player => Player.m_localPlayer;

    private static ItemDrop.ItemData Give(string item)
    {
        // A null item means the item was not added, and the test fails here.
        var data = Player.GetInventory().AddItem(item, 1, 1, 0, 0L, "");
        Assert.NotNull(data);
        return data;
    }

    private static string LastMessage => MessageHud.instance.m_messages[^1];

    /// <summary>A potion used within a second (real time) of the last one is ignored.</summary>
    private static void UsePotion(string potion)
    {
        // Thread.Sleep waits in wall-clock time, because EngineLoop steps do not advance the clock
        // the one-second potion rule checks.
        System.Threading.Thread.Sleep(1000);
        Give(potion);
        Player.UseHotbarItem(1);
    }

    /// <summary>Off whatever the player rides, with the camera and collection as before.</summary>
    private static void Reset()
    {
        // The ridden saddle is read before AttachStop, which ends the ride.
        var mount = Player.GetDoodadController() as Sadle;
        Player.AttachStop();
        // The two steps let the detach take effect before the creature is destroyed.
        EngineLoop.Step(2);
        if (mount && mount.m_character) ZNetScene.instance.Destroy(mount.m_character.gameObject);
        Player.m_customData.Clear();
        Player.GetInventory().RemoveAll();
        EngineLoop.RunFor(1.1f);
    }

    [Fact]
    public void BundledAndGameCreaturesAreRegisteredMounts()
    {
        var horse = Mount.RegisteredMounts.Single(m => m.Prefab.name == "mm_horse_white_mount");
        var raven = Mount.RegisteredMounts.Single(m => m.Prefab.name == "mm_raven_white_mount");
        var boar = Mount.RegisteredMounts.Single(m => m.Prefab.name == "Boar");
        // The white horse registers as a Land mount and the white raven as a Flying one.
        Assert.Equal(MountType.Land, Mount.MountConfigs[horse].Type.Value);
        Assert.Equal(MountType.Flying, Mount.MountConfigs[raven].Type.Value);
        // Bundled mounts may be summoned in the void, as Mounts.yml says.
        Assert.True(horse.UseInVoid);
        // Boar is a game creature that is also registered, and Player_AddCollection returns true
        // when it adds it.
        Assert.True(Mount.MountConfigs.ContainsKey(boar));
        Assert.True(MountsUI.Player_AddCollection("Boar"));
        var yml = File.ReadAllText(Path.Combine(Paths.ConfigPath, "WelriDor", "MagicalMounts", "Mounts.yml"));
        Assert.Contains("mm_horse_white_mount:", yml);
        Assert.Contains("Boar:", yml);
        // Reset removes Boar from the collection, because the collection lives in the player's
        // custom data and would otherwise carry into the next test.
        Reset();
    }

    [Fact]
    public void ABookAddsItsMountToTheCollectionOnce()
    {
        var book = Give(Mount.MountItems["mm_horse_white_mount"]);
        Player.UseItem(null, book, true);
        Assert.Equal("Successfully added mm_horse_white_mount to your collection!", LastMessage);
        // Using the same book again does not add the mount twice and reports that it is already
        // owned.
        Player.UseItem(null, book, true);
        Assert.Contains("You already have", LastMessage);
        Reset();
    }

    [Fact]
    public void TheWindowListsOwnedMountsOfACategoryAndPicksOne()
    {
        // Three mod mounts and two game creatures are owned; BlobTar is the game creature added by
        // AddMountInput.
        foreach (var mount in new[] { "mm_horse_white_mount", "mm_wolf_white_mount", "mm_deer_white_mount", "Boar", "BlobTar" }) MountsUI.Player_AddCollection(mount);

        TestWorld.Press(KeyCode.F9);
        Assert.True(MountsUI.IsVisible);
        // While the window is open, the hover name and the crosshair are hidden.
        Assert.False(Hud.instance.m_hoverName.gameObject.activeSelf);
        Assert.False(Hud.instance.m_crosshair.gameObject.activeSelf);

        var ui = GameObject.Find("CookieMountsUI(Clone)").transform;
        var content = ui.Find("Canvas/MainTab/ItemList/ListPanel/Scroll View/Viewport/Content");
        // Listed clicks a tab's button, steps once so the list is rebuilt, and counts the entries.
        int Listed(string tab)
        {
            ui.Find("Canvas/SelectItemTab/Background/ListPanel/Scroll View/Viewport/Content/" + tab).GetComponent<Button>().onClick.Invoke();
            EngineLoop.Step();
            return content.childCount;
        }
        // Deer lists the white deer, Meadows lists Boar, and Plains lists BlobTar.
        Assert.Equal(1, Listed("MagicalMounts/Subs/Deer"));
        Assert.Equal(1, Listed("Vanilla/Subs/Vanilla - Meadows"));
        Assert.Equal(1, Listed("Vanilla/Subs/Vanilla - Plains"));
        // A category set in Mounts.yml moves the mount to that tab.
        var mounts = ItemTests.Edit("Mounts.yml", @"^mm_deer_white_mount:\n", "mm_deer_white_mount:\n  category: Wolves\n");
        YAML.Mount.ReloadAndApply();
        Assert.Equal(0, Listed("MagicalMounts/Subs/Deer"));
        Assert.Equal(2, Listed("MagicalMounts/Subs/Wolves"));
        File.WriteAllText(ItemTests.SettingsPath("Mounts.yml"), mounts);
        YAML.Mount.ReloadAndApply();
        Assert.Equal(1, Listed("MagicalMounts/Subs/Horses"));
        // Left-clicking the listed horse makes it the current mount, closes the window and brings
        // the hover name back.
        content.GetChild(0).GetComponent<UIInputHandler>().m_onLeftClick(null);
        Assert.Equal("mm_horse_white_mount", MountsUI.GetCurrentMount());
        Assert.False(MountsUI.IsVisible);
        Assert.True(Hud.instance.m_hoverName.gameObject.activeSelf);

        TestWorld.Press(KeyCode.F9);
        Assert.True(MountsUI.IsVisible);
        TestWorld.Press(KeyCode.Escape);
        Assert.False(MountsUI.IsVisible);
        Reset();
    }

    [Fact]
    public void F10SummonsTheCurrentMountAndSeatsThePlayer()
    {
        // The current mount is set directly in the player's custom data, so F10 can summon it
        // without using the window.
        Player.m_customData["CookieMounts_Current"] = "mm_horse_white_mount";
        TestWorld.Press(KeyCode.F10);
        Assert.True(Component.IsRidingBool());
        var mount = ((Sadle)Player.GetDoodadController()).m_character;
        Assert.Equal("mm_horse_white_mount(Clone)", mount.name);

        TestWorld.Press(KeyCode.F10);
        // A second F10 press while riding does not add another horse.
        Assert.Single(Character.GetAllCharacters(), c => c.name == "mm_horse_white_mount(Clone)");
        Reset();

        Player.m_customData["CookieMounts_Current"] = "mm_horse_white_mount";
        TestWorld.Press(KeyCode.F10);
        Assert.False(Component.IsRidingBool());
        // After Reset the summon is still on cooldown, so F10 refuses with the seconds left and
        // does not seat the player.
        Assert.Matches(@"can be summoned again in \d+s!", LastMessage);
        Reset();
    }

    [Fact]
    public void SummonRulesRefuseInCombatAndBlockedBiomes()
    {
        var rules = Mount.MountConfigs[Mount.RegisteredMounts.Single(m => m.Prefab.name == "mm_deer_white_mount")];
        // The wolf is spawned 10 units ahead and alerted, so the player counts as in combat.
        var wolf = TestWorld.Spawn("Wolf", Player.transform.position + Vector3.forward * 10f);
        try
        {
            rules.UseInCombat.Value = Toggle.Disabled;
            wolf.GetComponent<BaseAI>().SetAlerted(true);
            Mount.UseMount("mm_deer_white_mount", true);
            Assert.EndsWith("in combat!", LastMessage);
            rules.UseInCombat.Value = Toggle.Enabled;

            rules.BiomeBlocker.Value = Heightmap.Biome.Meadows;
            Mount.UseMount("mm_deer_white_mount", true);
            Assert.EndsWith("in the Meadows!", LastMessage);
            // The biome blocker is still set when AdminOnly is tried with m_isServer false, and
            // the admin refusal is the message that wins.
            rules.AdminOnly.Value = Toggle.Enabled;
            ZNet.instance.m_isServer = false;
            Mount.UseMount("mm_deer_white_mount", true);
            Assert.StartsWith("Only admins", LastMessage);
            Assert.False(Component.IsRidingBool());
        }
        finally
        {
            // Every rule and the server flag are put back, because the rule values are shared by
            // later tests.
            ZNet.instance.m_isServer = true;
            rules.AdminOnly.Value = Toggle.Disabled;
            rules.BiomeBlocker.Value = Heightmap.Biome.None;
            rules.UseInCombat.Value = Toggle.Enabled;
            ZNetScene.instance.Destroy(wolf);
            EngineLoop.Step();
        }
    }

    [Fact]
    public void ATransformPotionHidesTheRiderOnTheCreature()
    {
        Reset();
        UsePotion("potion_vanilla_Boar");
        // The potion adds Boar to the collection list and seats the player on a new Boar.
        Assert.Equal("Boar", Player.m_customData["CookieMounts_List"]);
        Assert.Contains("Successfully added Boar to your collection!", MessageHud.instance.m_messages);
        Assert.True(Component.IsRidingBool());
        var boar = ((Sadle)Player.GetDoodadController()).m_character;
        Assert.Equal("Boar(Clone)", boar.name);
        // While transformed, the player is hidden through the MM_HideCharacter ZDO flag. The
        // player has no hover name, cannot teleport, has its renderer off, and cannot show a
        // right-hand item.
        Assert.True(Player.m_nview.GetZDO().GetBool("MM_HideCharacter"));
        Assert.Equal("", Player.GetHoverName());
        Assert.False(Player.IsTeleportable());
        Assert.False(Player.m_visual.GetComponent<Renderer>().enabled);
        Player.m_visEquipment.SetRightItem("Club");
        Assert.Equal("", Player.m_visEquipment.m_rightItem);
        var feet = Player.GetComponent<FootStep>();
        var steps = feet.m_footsteps;
        Player.m_body.linearVelocity = Vector3.forward;
        // The footstep count is unchanged after moving, so a hidden rider makes no footsteps.
        feet.UpdateFootstep(0.02f);
        Assert.Equal(steps, feet.m_footsteps);

        Player.UseHotbarItem(1);
        // Using hotbar slot 1 again while riding does not spawn a second Boar.
        Assert.Single(Character.GetAllCharacters(), c => c.name == "Boar(Clone)");
        var said = MessageHud.instance.m_messages.Count;
        UsePotion("potion_vanilla_Boar");
        // Only the messages after the count saved above are searched. A second potion of an owned
        // creature does not report it as already owned, and the collection list stays "Boar".
        Assert.DoesNotContain(MessageHud.instance.m_messages.Skip(said), m => m.Contains("already have"));
        Assert.Equal("Boar", Player.m_customData["CookieMounts_List"]);
        Reset();
        Assert.False(Player.m_nview.GetZDO().GetBool("MM_HideCharacter"));
        Assert.True(Player.m_visual.GetComponent<Renderer>().enabled);
        Player.m_body.linearVelocity = Vector3.forward;
        feet.UpdateFootstep(0.02f);
        // After Reset the player is shown again, and one more footstep counts.
        Assert.Equal(steps + 1, feet.m_footsteps);
    }

    [Fact]
    public void AMountThatDiesThrowsItsRiderAndRestoresTheCamera()
    {
        Reset();
        var camera = GameCamera.instance;
        var before = (camera.m_maxDistance, camera.m_distance);
        UsePotion("potion_vanilla_Wolf");
        var boar = ((Sadle)Player.GetDoodadController()).m_character;
        // The damage is far above the ridden creature's health, so one hit kills it.
        boar.Damage(new HitData { m_damage = { m_damage = 100000f } });
        EngineLoop.Step();
        Assert.False(boar);
        Assert.False(Player.IsAttached());
        // The death throws the rider off, restores the camera values saved before the potion, and
        // clears the hide flag.
        Assert.Equal(before, (camera.m_maxDistance, camera.m_distance));
        Assert.False(Player.m_nview.GetZDO().GetBool("MM_HideCharacter"));
        Reset();
    }
}

/// <summary>
/// Tests the smaller patches: footsteps, camera distances, sliding and wall-running of tamed
/// creatures, the cosmic berry, log filtering, scene list cleanup, settings refill on ObjectDB
/// Awake, and the sound mixer.
/// </summary>
public class UtilityPatchTests
{
    public UtilityPatchTests() => TestHost.Ensure();

    [Fact]
    public void FootstepsOfTheModsCreaturesAreMutedWhileTheSettingIsOff()
    {
        var horse = TestWorld.Spawn("mm_horse_white_wild", new Vector3(50f, 0f, 0f));
        var feet = horse.GetComponent<FootStep>();
        Registration.Config.Footstep.Value = false;
        feet.OnFoot(horse.transform);
        Registration.Config.Footstep.Value = true;
        feet.OnFoot(horse.transform);
        // The first footstep, taken while the setting was off, is not counted, so the count is 1.
        Assert.Equal(1, feet.m_footsteps);
        ZNetScene.instance.Destroy(horse);
        EngineLoop.Step();
    }

    [Fact]
    public void CameraDistancesFollowTheirSettings()
    {
        Registration.Config.CameraMaxDistance.Value = 12f;
        Registration.Config.CameraMinDistance.Value = 2f;
        // The camera limits follow the settings as soon as the values are set, with no engine step
        // in between.
        Assert.Equal((2f, 12f), (GameCamera.instance.m_minDistance, GameCamera.instance.m_maxDistance));
        // DefaultValue is an object, so it is cast back to float.
        Registration.Config.CameraMaxDistance.Value = (float)Registration.Config.CameraMaxDistance.DefaultValue;
        Registration.Config.CameraMinDistance.Value = (float)Registration.Config.CameraMinDistance.DefaultValue;
    }

    [Fact]
    public void TamedCreaturesNeitherSlideNorStopWallRunning()
    {
        var wolf = TestWorld.Spawn("Wolf", new Vector3(60f, 0f, 0f)).GetComponent<Character>();
        wolf.m_slippage = 0.5f;
        var velocity = Vector3.forward;
        wolf.ApplySlide(0.02f, ref velocity, Vector3.zero, false);
        // An untamed wolf with slippage is pushed off its velocity and cannot wall-run.
        Assert.NotEqual(Vector3.forward, velocity);
        Assert.False(wolf.CanWallRun());

        wolf.SetTamed(true);
        wolf.m_slippage = 0.5f;
        velocity = Vector3.forward;
        wolf.ApplySlide(0.02f, ref velocity, Vector3.zero, false);
        // Once tamed, the velocity is unchanged, the wolf is not sliding, and it can wall-run.
        Assert.Equal(Vector3.forward, velocity);
        Assert.False(wolf.m_sliding);
        Assert.True(wolf.CanWallRun());
        ZNetScene.instance.Destroy(wolf.gameObject);
        EngineLoop.Step();
    }

    [Fact]
    public void ACosmicBerryTurnsIntoRaspberriesAndBlueberries()
    {
        var player = Player.m_localPlayer;
        var inventory = player.GetInventory();
        var berry = inventory.AddItem("mm_cosmic_berry", 2, 1, 0, 0L, "");
        player.UseItem(inventory, berry, true);
        // Eating one of two berries leaves a stack of 1 and gives 10 raspberries and 10
        // blueberries.
        Assert.Equal(1, berry.m_stack);
        Assert.Equal(10, inventory.CountItems("Raspberry"));
        Assert.Equal(10, inventory.CountItems("Blueberries"));
        inventory.RemoveAll();

        // With no room for either stack, the berry is kept.
        berry = inventory.AddItem("mm_cosmic_berry", 2, 1, 0, 0L, "");
        while (inventory.HaveEmptySlot()) inventory.AddItem("Wood", 50, 1, 0, 0L, "");
        // Wood stacks fill every empty slot, so neither reward fits, the berry stack stays at 2,
        // and the no-room message shows.
        player.UseItem(inventory, berry, true);
        Assert.Equal(2, berry.m_stack);
        Assert.Equal("$msg_noroom", MessageHud.instance.m_messages[^1]);
        inventory.RemoveAll();
    }

    [Fact]
    public void PlatformUserIdLinesAreDroppedFromTheLog()
    {
        var length = TestHost.Output.Length;
        Debug.Log("PlatformUserID 42 joined");
        Debug.Log("a line that stays");
        // Since returns only the output written after the saved length, so earlier log lines do
        // not affect the check.
        var written = TestHost.Since(length);
        Assert.DoesNotContain("PlatformUserID", written);
        Assert.Contains("a line that stays", written);
    }

    [Fact]
    public void TheScenesListsAreCleanedOfMissingObjects()
    {
        var scene = ZNetScene.instance;
        var gone = new GameObject("gone").AddComponent<ZNetView>();
        var zdo = gone.GetZDO();
        Object.DestroyImmediate(gone.gameObject);
        // The destroyed view is put back under its ZDO, and CreateDestroyObjects must drop that
        // key.
        scene.m_instances[zdo] = gone;
        scene.CreateDestroyObjects();
        Assert.False(scene.m_instances.ContainsKey(zdo));
        var near = new System.Collections.Generic.List<ZDO> { null, zdo };
        // RemoveObjects takes the null out of the near list and keeps the ZDO.
        scene.RemoveObjects(near, new System.Collections.Generic.List<ZDO> { null });
        Assert.Equal(new[] { zdo }, near);
    }

    [Fact]
    public void ObjectDbWakingFillsMissingSettingsFromThePrefabs()
    {
        YAML.Mount.GetConfig("mm_horse_white_mount").Health = null;
        YAML.Creature.GetConfig("mm_horse_white_wild").Health = null;
        // Calling Awake again refills the cleared health values from the prefabs in both the mount
        // and the creature settings.
        ObjectDB.instance.Awake();
        Assert.NotNull(YAML.Mount.GetConfig("mm_horse_white_mount").Health);
        Assert.NotNull(YAML.Creature.GetConfig("mm_horse_white_wild").Health);
    }

    [Fact]
    public void TheBundlesSoundsPlayThroughTheEffectsMixer()
    {
        var source = ZNetScene.instance.GetPrefab("sfx_mm_horse_idle").GetComponent<AudioSource>();
        // The bundle's sounds are routed to the mixer group named SFX.
        Assert.Equal("SFX", source.outputAudioMixerGroup.name);
    }
}

public static partial class TestWorld
{
    /// <summary>
    /// fx_GP_Activation and BlobTar are added to the host prefabs; the window test lists BlobTar
    /// under the Plains tab.
    /// </summary>
    static partial void AddMountInput()
    {
        Host.GamePrefabs.Add(Host.NewPrefab("fx_GP_Activation"));
        Host.GamePrefabs.Add(Creature("BlobTar"));
    }
}

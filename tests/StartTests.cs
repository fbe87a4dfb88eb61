/*
 * Checks the plug-in's start: its instance exists, its load line is logged with no start errors,
 * and Harmony holds its patch on Player.SetControls. It also checks that the BepInEx settings file
 * holds and reads back its entries, that server values reach only synced entries, and that the
 * declared effect and object prefabs are in ZNetScene.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using HarmonyLib;
using MagicalMounts.Registration;
using UnityEngine;
using Xunit;

namespace MagicalMounts.Tests;

public class StartTests
{
    public StartTests() => TestHost.Ensure();

    [Fact]
    public void LoaderCreatesPluginAndPatchAllCompletes()
    {
        Assert.NotNull(MagicalMountsPlugin.context);
        // Awake logs this line only after PatchAll returned: a patch without target throws before it.
        Assert.Contains("MagicalMounts v1.0.0 loaded", TestHost.Output.ToString());
        Assert.Equal("", TestHost.StartErrors);
        // Harmony must list the mod's identifier among the owners of a patch on SetControls.
        var info = Harmony.GetPatchInfo(AccessTools.Method(typeof(Player), nameof(Player.SetControls)));
        Assert.Contains(MagicalMountsPlugin.ModGUID, info.Owners);
    }

    [Fact]
    public void SettingsFileHoldsEveryEntryAndIsReadBack()
    {
        var path = MagicalMountsPlugin.context.Config.ConfigFilePath;
        var text = File.ReadAllText(path);
        Assert.Contains("[02 - General Keybinds]", text);
        Assert.Contains("01 - Open UI = F9", text);
        Assert.Contains("[18 - Message Display]", text);
        Assert.Contains("03 - Position Y = 350", text);

        // Edits the file text and reloads it, so the key must become F8. Setting F9 back through
        // the entry must rewrite the file, leaving it as it was for other tests.
        File.WriteAllText(path, text.Replace("01 - Open UI = F9", "01 - Open UI = F8"));
        MagicalMountsPlugin.context.Config.Reload();
        Assert.Equal(KeyCode.F8, Config.OpenUI.Value.MainKey);
        Config.OpenUI.Value = new KeyboardShortcut(KeyCode.F9);
        Assert.Contains("01 - Open UI = F9", File.ReadAllText(path));
    }

    [Fact]
    public void OnlySyncedEntriesTakeTheServersValues()
    {
        // Keys are the section and entry names joined by a dot. Follow Range takes the server's
        // 77, while Open UI keeps F9 because it is not a synced entry.
        MagicalMountsPlugin.ConfigSync.ReceiveFromServer(new Dictionary<string, string>
        {
            ["09 - Follow Controls.04 - Follow Range"] = "77",
            ["02 - General Keybinds.01 - Open UI"] = "F1"
        });
        Assert.Equal(77f, Config.Range.Value);
        Assert.Equal(KeyCode.F9, Config.OpenUI.Value.MainKey);
        // Puts the range back to 50 so later tests see that value.
        Config.Range.Value = 50f;
    }

    [Fact]
    public void EffectAndObjectPrefabsAreInTheScene()
    {
        var scene = ZNetScene.instance;
        Assert.NotNull(Effect.HorseIdleSFX);
        Assert.Same(Effect.HorseIdleSFX, scene.GetPrefab("sfx_mm_horse_idle"));
        // Every effect the plug-in declares is loaded, the mood and dragon ones too.
        foreach (var effect in typeof(Effect).GetProperties(BindingFlags.Public | BindingFlags.Static))
            Assert.True(effect.GetValue(null) is GameObject go && scene.GetPrefab(go.name) == go, effect.Name);
        Assert.Same(Effect.WolfMoodAngryVFX, scene.GetPrefab("fx_mm_wolf_mood_angry"));
        Assert.Same(Effect.DragonBlockerHitSFX, scene.GetPrefab("sfx_mm_dragon_blocker_hit"));
        Assert.Same(Registration.Object.CosmicBush, scene.GetPrefab("mm_cosmicbush"));
    }
}

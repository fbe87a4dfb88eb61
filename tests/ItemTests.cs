/*
 * Adds the item-related test prefabs to the host and tests the attack items, the other items and
 * their settings files. MountStems splits one space-separated string into the 40 mount stems. Edit
 * rewrites a settings file with a multi-line regex and returns the old text, which each test
 * writes back in finally before reloading, so the next test sees the file unchanged.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BepInEx;
using TMPro;
using UnityEngine;
using Xunit;

namespace MagicalMounts.Tests;

public static partial class TestWorld
{
    /// <summary>The forty mounts: mm_&lt;stem&gt;_summon, _book and _statue.</summary>
    public static readonly string[] MountStems = ("horse_white horse_black horse_gray horse_brown horse_palomino horse_cosmic " +
        "unicorn_white unicorn_black pegasus_white pegasus_black undead_fire undead_ice undead_toxic undead_rotten undead_cosmic " +
        "deer_white deer_black deer_red deer_brown deer_white_magic deer_black_magic deer_red_magic deer_cosmic " +
        "wolf_white wolf_black wolf_gray wolf_timber wolf_star wolf_cosmic raven_white raven_black raven_gray raven_blackwhite " +
        "raven_blackyellow raven_cosmic dragon_red dragon_black dragon_green dragon_brown dragon_cosmic").Split(' ');

    /// <summary>The bosses drop through the game's CharacterDrop, and the reward effect is the game's own.</summary>
    static partial void AddItemInput()
    {
        // Only Eikthyr and Boar prefabs that have no CharacterDrop get one, so running this twice
        // adds nothing.
        foreach (var boss in Host.GamePrefabs.Where(p => p.name is "Eikthyr" or "Boar" && !p.GetComponent<CharacterDrop>()).ToList())
            boss.AddComponent<CharacterDrop>();
        // vfx_MeadTamer is added as an empty game prefab so the reward effect can be found by
        // name.
        Host.GamePrefabs.Add(Host.NewPrefab("vfx_MeadTamer"));
    }
}

public class ItemTests
{
    public ItemTests() => TestHost.Ensure();

    public static string SettingsPath(string file) => Path.Combine(Paths.ConfigPath, "WelriDor", "MagicalMounts", file);

    /// <summary>Rewrites a settings file by a multi-line pattern; returns the text it had.</summary>
    public static string Edit(string file, string pattern, string replacement)
    {
        var text = File.ReadAllText(SettingsPath(file));
        var edited = Regex.Replace(text, pattern, replacement, RegexOptions.Multiline);
        // The assert fails when the pattern matches nothing, so an outdated pattern cannot turn a
        // test into a no-op.
        Assert.NotEqual(text, edited);
        File.WriteAllText(SettingsPath(file), edited);
        return text;
    }

    /// <summary>
    /// Items takes the public static properties whose type is Item or derived from it, and reads
    /// each value.
    /// </summary>
    private static ItemManager.Item[] Items(System.Type registry) => registry.GetProperties(BindingFlags.Public | BindingFlags.Static)
        .Where(p => typeof(ItemManager.Item).IsAssignableFrom(p.PropertyType)).Select(p => (ItemManager.Item)p.GetValue(null)!).ToArray();

    private static ItemDrop.ItemData.SharedData Shared(string name) => ObjectDB.instance.GetItemPrefab(name).GetComponent<ItemDrop>().m_itemData.m_shared;

    [Fact]
    public void EveryAttackItemIsInObjectDBWithItsEntryAndTakesAnEditedDamage()
    {
        var attacks = Items(typeof(Registration.Attack));
        Assert.Equal(208, attacks.Length);
        Assert.All(attacks, Assert.NotNull);
        var text = File.ReadAllText(SettingsPath("Attacks.yml"));
        foreach (var name in attacks.Select(a => a.Prefab.name))
        {
            Assert.NotNull(ObjectDB.instance.GetItemPrefab(name));
            Assert.NotNull(YAML.Attack.GetConfig(name));
            // Every attack has its own top-level entry, with its name alone on its line.
            Assert.Contains($"\n{name}:\n", text);
        }

        // The pattern finds the four-space "slash" key inside the red dragon bite entry and sets
        // its value to 42.
        Edit("Attacks.yml", @"(^mm_dragon_red_mount_bite:\n(?:  .*\n)*?    slash: )\S+", "${1}42");
        try
        {
            YAML.Attack.ReloadAndApply();
            Assert.Equal(42f, Shared("mm_dragon_red_mount_bite").m_damages.m_slash);
        }
        finally
        {
            File.WriteAllText(SettingsPath("Attacks.yml"), text);
            YAML.Attack.ReloadAndApply();
        }
        // After the file is restored and reloaded, the slash damage is back at 0.
        Assert.Equal(0f, Shared("mm_dragon_red_mount_bite").m_damages.m_slash);
    }

    [Fact]
    public void MouseButtonsMapToAttackItemsInObjectDB()
    {
        var raven = Registration.Mapping.Attack.GetAttackConfig("mm_raven_blackwhite_mount");
        var dragon = Registration.Mapping.Attack.GetAttackConfig("mm_dragon_red_mount");
        Assert.Equal(2, raven.AirAttacks.Count);
        // The black-and-white raven has two air attacks, and the red dragon has three ground and
        // three air attacks.
        Assert.Equal((3, 3), (dragon.GroundAttacks.Count, dragon.AirAttacks.Count));
        var mapped = Registration.Mapping.Attack.AttackConfigs.Values.SelectMany(c => c.GroundAttacks.Values.Concat(c.AirAttacks.Values));
        Assert.All(mapped, name => Assert.NotNull(ObjectDB.instance.GetItemPrefab(name)));
    }

    [Fact]
    public void EveryItemIsInObjectDBAndItsSettingsFileAndTakesAnEditedName()
    {
        var items = Items(typeof(Registration.Item));
        Assert.Equal(154, items.Length);
        var texts = new Dictionary<string, string>();
        foreach (var name in items.Select(i => i.Prefab.name))
        {
            Assert.NotNull(ObjectDB.instance.GetItemPrefab(name));
            // The file is chosen by name: a _summon suffix goes to Summons.yml, a _book suffix to
            // Books.yml, a potion_vanilla_ prefix to Transforms.yml, and anything else to
            // Items.yml.
            var file = name.EndsWith("_summon") ? "Summons.yml" : name.EndsWith("_book") ? "Books.yml"
                : name.StartsWith("potion_vanilla_") ? "Transforms.yml" : "Items.yml";
            if (!texts.ContainsKey(file)) texts[file] = File.ReadAllText(SettingsPath(file));
            Assert.Contains($"\n{name}:\n", texts[file]);
        }
        // Each file is read once and cached, so a count of 4 shows that items landed in all four
        // files.
        Assert.Equal(4, texts.Count);

        Edit("Summons.yml", @"(^mm_horse_white_summon:\n  name: ).*", "${1}Edited Summon");
        try
        {
            MagicalMountsPlugin.SummonYaml.ReloadAndApply();
            Assert.Equal("Edited Summon", Shared("mm_horse_white_summon").m_name);
        }
        finally
        {
            File.WriteAllText(SettingsPath("Summons.yml"), texts["Summons.yml"]);
            MagicalMountsPlugin.SummonYaml.ReloadAndApply();
        }
        // With the file restored, the name is back to its localization token.
        Assert.Equal("$mm_horse_white_summon", Shared("mm_horse_white_summon").m_name);
    }

    [Fact]
    public void NewSessionsObjectDBFillsMissingEntriesAndKeepsEditedOnes()
    {
        var db = ObjectDB.instance;
        // The pattern removes the cosmic berry's header and all of its indented lines, so the
        // entry is missing entirely.
        var original = Edit("Items.yml", @"^mm_cosmic_berry:\n(?:  .*\n)*", "");
        Edit("Items.yml", @"(^mm_cosmic_treat:\n  name: ).*", "${1}Edited Treat");
        var sessions = new List<GameObject>();
        void NewSession(bool withWood)
        {
            var session = new GameObject("_Session");
            sessions.Add(session);
            // The object is created inactive so the ObjectDB's item list is filled before it wakes
            // up when the object is made active.
            session.SetActive(false);
            session.AddComponent<ObjectDB>().m_items.AddRange(Host.GamePrefabs.Where(p => p.GetComponent<ItemDrop>() && (withWood || p.name != "Wood")));
            session.SetActive(true);
        }
        try
        {
            // At the main menu the game holds no ObjectDB; the edited file is read there.
            ObjectDB.instance = null;
            MagicalMountsPlugin.ItemYaml.ReloadAndApply();
            NewSession(withWood: false);
            // A session whose ObjectDB lacks Wood leaves the berry entry missing.
            Assert.Null(MagicalMountsPlugin.ItemYaml.GetConfig("mm_cosmic_berry"));
            // A session with Wood fills the missing berry entry, writes it back to the file, and
            // keeps the edited treat name.
            NewSession(withWood: true);
            Assert.NotNull(MagicalMountsPlugin.ItemYaml.GetConfig("mm_cosmic_berry"));
            var text = File.ReadAllText(SettingsPath("Items.yml"));
            Assert.Contains("\nmm_cosmic_berry:\n", text);
            Assert.Contains("\nmm_cosmic_treat:\n  name: Edited Treat\n", text);
        }
        finally
        {
            ObjectDB.instance = db;
            // The session objects are destroyed so their ObjectDBs do not outlive the test.
            sessions.ForEach(Object.DestroyImmediate);
            File.WriteAllText(SettingsPath("Items.yml"), original);
            MagicalMountsPlugin.ItemYaml.ReloadAndApply();
        }
    }
}

/*
 * Tests the wild creatures, the Creatures.yml settings file, and the mm.add and mm.remove console
 * commands. Wild collects the creature registrations by reflection. KeyIn, Field and Edit use
 * regular expressions to read or rewrite one key inside a creature's entry of the YAML text.
 * SaveAndWait writes the file the way a player would and then checks that the plug-in has reloaded
 * it. Tests that edit the file restore the original text in finally and confirm the reload back to
 * the default value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx;
using MagicalMounts.Patches.Creature.Systems;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MagicalMounts.Tests;

/// <summary>Issue 6: the wild creatures, Creatures.yml and the console commands.</summary>
public class CreatureTests
{
    public CreatureTests() => TestHost.Ensure();

    private static readonly string YmlPath = Path.Combine(Paths.ConfigPath, "WelriDor", "MagicalMounts", "Creatures.yml");

    /// <summary>
    /// GetProperties with no flags returns the public instance and static properties, and each
    /// value is cast to Creature, so a property of any other type would make the cast throw.
    /// </summary>
    private static List<CreatureManager.Creature> Wild() =>
        typeof(Registration.Creature).GetProperties().Select(p => (CreatureManager.Creature)p.GetValue(null)!).ToList();

    /// <summary>
    /// The pattern matches the entry name at the start of a line, then lazily skips lines that are
    /// blank or indented by two spaces, and stops at the first two-space line holding the key. An
    /// unindented line belongs to another entry, so a match never leaves the entry. For example,
    /// with "mm_x_wild:\n  name: X\n  health: 300", Field for health returns "300". Field uses \S*
    /// and returns "" when there is no match, while Edit needs a non-empty value (\S+). \r?\n
    /// accepts both line endings.
    /// </summary>
    private static string KeyIn(string entry, string key) => $@"^{entry}:\r?\n(?:(?:  .*)?\r?\n)*?  {key}: ";

    /// <summary>The value of a key in a creature's entry of a settings file.</summary>
    private static string Field(string text, string entry, string key) =>
        Regex.Match(text, KeyIn(entry, key) + @"(\S*)", RegexOptions.Multiline).Groups[1].Value;

    /// <summary>The settings text with a key of a creature's entry set to the value.</summary>
    private static string Edit(string text, string entry, string key, string value) =>
        Regex.Replace(text, $"({KeyIn(entry, key)})\\S+", "${1}" + value, RegexOptions.Multiline);

    /// <summary>Saves Creatures.yml as a player would; the plug-in has reloaded it once the condition holds.</summary>
    private static void SaveAndWait(string text, Func<bool> reloaded)
    {
        TestWorld.SaveSettings("Creatures.yml", text);
        // The reload condition is checked once, right after the save, with no retry.
        Assert.True(reloaded());
    }

    internal static string Console(string line)
    {
        // Console.instance is qualified with global:: because the Console helper method here
        // shadows the game's Console type.
        global::Console.instance.TryRunCommand(line);
        // Only the newest chat line is returned; commands that write more than one line are read
        // at ^2 by their callers.
        return global::Console.instance.m_chatBuffer[^1];
    }

    [Fact]
    public void WildCreaturesAreInTheSceneTameableWithTheTreatAndEightSpawn()
    {
        var treat = ZNetScene.instance.GetPrefab("mm_cosmic_treat").GetComponent<ItemDrop>();
        var wild = Wild();
        // The registration holds 34 wild creatures, and each must be the exact prefab object in
        // ZNetScene and must accept only the treat.
        Assert.Equal(34, wild.Count);
        foreach (var creature in wild)
        {
            Assert.Matches("^mm_[a-z_]+_wild$", creature.Prefab.name);
            Assert.Same(creature.Prefab, ZNetScene.instance.GetPrefab(creature.Prefab.name));
            Assert.True(creature.Prefab.GetComponent<Tameable>());
            Assert.Equal(new[] { treat }, creature.Prefab.GetComponent<MonsterAI>().m_consumeItems);
        }
        // ToDictionary throws on a duplicate prefab name, so this also checks that every mm_
        // spawner uses its own prefab.
        var spawns = Object.FindObjectOfType<SpawnSystem>().m_spawnLists.SelectMany(l => l.m_spawners)
            .Where(s => s.m_name.StartsWith("mm_")).ToDictionary(s => s.m_prefab.name, s => (s.m_biome, s.m_spawnChance));
        // Only these eight wild creatures spawn naturally, each with its biome and spawn chance.
        Assert.Equal(new Dictionary<string, (Heightmap.Biome, float)>
        {
            ["mm_horse_palomino_wild"] = (Heightmap.Biome.Meadows, 30f), ["mm_horse_cosmic_wild"] = (Heightmap.Biome.Meadows, 0.5f),
            ["mm_undead_rotten_wild"] = (Heightmap.Biome.Swamp, 100f), ["mm_undead_cosmic_wild"] = (Heightmap.Biome.Meadows, 0.2f),
            ["mm_deer_red_wild"] = (Heightmap.Biome.BlackForest, 100f), ["mm_deer_cosmic_wild"] = (Heightmap.Biome.BlackForest, 0.2f),
            ["mm_wolf_timber_wild"] = (Heightmap.Biome.Mountain, 100f), ["mm_wolf_cosmic_wild"] = (Heightmap.Biome.Mountain, 0.2f)
        }, spawns);
    }

    [Fact]
    public void AWildCreatureEatsTheTreatAndIsTamedByThePlayer()
    {
        // The horse is placed 80 units from the player, and the treat 3 units from the horse.
        var at = Player.m_localPlayer.transform.position + new Vector3(80f, 0f, 0f);
        var horse = TestWorld.Spawn("mm_horse_gray_wild", at);
        var treat = TestWorld.Spawn("mm_cosmic_treat", at + new Vector3(3f, 0f, 0f));
        var tameable = horse.GetComponent<Tameable>();
        try
        {
            EngineLoop.RunFor(1f);
            // After one second the treat is gone, and the horse is fed with a taming time below
            // 1800.
            Assert.False(treat);
            Assert.False(tameable.IsHungry());
            Assert.True(tameable.GetRemainingTime() < 1800f);
            // Setting TameTimeLeft to 0.01 lets taming finish within the next two steps.
            horse.GetComponent<ZNetView>().GetZDO().Set("TameTimeLeft", 0.01f);
            EngineLoop.Step(2);
            Assert.True(tameable.IsTamed());
            // Once tamed, the horse's ZDO records the local player's id under the owner key.
            Assert.Equal(Ownership.GetPlayerSteamId(Player.m_localPlayer), horse.GetComponent<ZNetView>().GetZDO().GetString(Ownership.OwnerKey));
        }
        finally
        {
            Object.Destroy(horse);
            if (treat) Object.Destroy(treat);
        }
    }

    [Fact]
    public void CreaturesYmlHoldsAnEntryPerCreatureWithItsPrefabsValues()
    {
        var text = File.ReadAllText(YmlPath);
        foreach (var creature in Wild())
        {
            var name = creature.Prefab.name;
            Assert.Equal(creature.Prefab.GetComponent<Character>().m_name, Field(text, name, "name"));
            Assert.Equal(creature.Prefab.GetComponent<Humanoid>().m_health.ToString(), Field(text, name, "health"));
            // The stamina is read from the Sadle among the children, counting inactive ones as
            // well (true).
            Assert.Equal(creature.Prefab.GetComponentInChildren<Sadle>(true).m_maxStamina.ToString(), Field(text, name, "stamina"));
            Assert.Equal(creature.Prefab.GetComponent<Character>().m_faction.ToString(), Field(text, name, "faction"));
            // Only pegasus entries hold flight_yaw_speed, set to 90; every other entry has no such
            // line, so Field returns "".
            Assert.Equal(name.StartsWith("mm_pegasus_") ? "90" : "", Field(text, name, "flight_yaw_speed"));
        }
        Assert.Equal("30", Field(text, "mm_horse_palomino_wild", "spawn_chance"));
    }

    [Fact]
    public void AnEditedFlightValueReachesTheFlyingCreature()
    {
        var original = File.ReadAllText(YmlPath);
        var player = Player.m_localPlayer;
        var pegasus = TestWorld.Spawn("mm_pegasus_white_wild", player.transform.position + Vector3.right * 2f).GetComponent<Character>();
        pegasus.GetComponent<Tameable>().Tame();
        // Pointing m_hovering at the saddle makes the E press below use it.
        player.m_hovering = pegasus.GetComponent<Tameable>().m_saddle.gameObject;
        // Sprint holds forward and sprint for one step, reads the fast flying speed, and releases
        // both so the next call starts from rest.
        float Sprint()
        {
            Input.Press(KeyCode.W);
            Input.Press(KeyCode.LeftShift);
            EngineLoop.Step();
            var speed = pegasus.m_flyFastSpeed;
            Input.Release(KeyCode.W);
            Input.Release(KeyCode.LeftShift);
            EngineLoop.Step();
            return speed;
        }
        try
        {
            TestWorld.Press(KeyCode.E);
            Assert.True(player.IsRiding());
            pegasus.m_flying = true;
            // 24 at the default multiplier of 2 means a base speed of 12, so a multiplier of 3
            // must give 36.
            Assert.Equal(24f, Sprint());
            SaveAndWait(Edit(original, "mm_pegasus_white_wild", "flight_sprint_multiplier", "3"),
                () => YAML.Creature.GetConfig("mm_pegasus_white_wild").FlightSprintMultiplier == 3f);
            Assert.Equal(36f, Sprint());
        }
        finally
        {
            player.m_hovering = null;
            player.AttachStop();
            Object.Destroy(pegasus.gameObject);
            // The original text is saved again, and the test checks that the multiplier is back at
            // 2.
            SaveAndWait(original, () => YAML.Creature.GetConfig("mm_pegasus_white_wild").FlightSprintMultiplier == 2f);
        }
    }

    [Fact]
    public void AddSpawnsEachTypeAroundThePlayerAndRemoveTakesItAway()
    {
        var player = Player.m_localPlayer;
        Assert.Equal("Spawned 6 horse creatures", Console("mm.add horse"));
        var horses = Character.GetAllCharacters().Where(c => c.name.StartsWith("mm_horse_")).ToList();
        Assert.Equal(6, horses.Count);
        foreach (var horse in horses)
        {
            var offset = horse.transform.position - player.transform.position;
            // Only the horizontal distance is checked: each of the 6 horses is placed 5 units from
            // the player, whatever its height.
            Assert.Equal(5f, new Vector3(offset.x, 0f, offset.z).magnitude, 3);
        }
        Assert.Equal("Removed 6 horse creatures", Console("mm.remove horse"));
        // One step lets the removals take effect before the scene is searched.
        EngineLoop.Step();
        Assert.DoesNotContain(Character.GetAllCharacters(), c => c.name.StartsWith("mm_horse_"));

        // Adding "all" spawns all 34 wild types, and removing "all" takes away every mm_ creature.
        Assert.Equal("Spawned 34 creatures", Console("mm.add all"));
        Assert.Equal("Removed 34 MagicalMounts creatures", Console("mm.remove all"));
        EngineLoop.Step();
        Assert.DoesNotContain(Character.GetAllCharacters(), c => c.name.StartsWith("mm_"));
    }

    [Fact]
    public void AddAndRemoveAnswerBadInput()
    {
        Console("mm.add");
        // These commands write another line after the message, so the message is at ^2.
        Assert.Equal("Usage: mm.add <type|all>", global::Console.instance.m_chatBuffer[^2]);
        Console("mm.remove cat");
        Assert.Equal("Unknown type: cat", global::Console.instance.m_chatBuffer[^2]);
        Console("mm.add cat");
        Assert.Equal("Unknown type: cat", global::Console.instance.m_chatBuffer[^2]);
        var player = Player.m_localPlayer;
        // Player.m_localPlayer is static, so finally restores it even if the assert fails.
        Player.m_localPlayer = null;
        try
        {
            Assert.Equal("No local player found", Console("mm.add wolf"));
        }
        finally
        {
            Player.m_localPlayer = player;
        }
    }
}

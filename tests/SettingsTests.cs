/*
 * Checks, for every YAML settings file of the plug-in, that a value typed into the file survives
 * the save, reaches the game, is published to clients and is reloaded at the right moments. The
 * Cases table ties each file to its handler, its sync identifier, one entry and key to change, a
 * test value and a reader of where the game holds that value. Tests rewrite one key line with the
 * regex helpers, drive the handler through FinalizeAndSave and ReloadAndApply by reflection, and
 * compare the readers' values. Each test writes the original text back in a finally block. Live
 * instances spawned for reading are cached per test and destroyed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ServerSync;
using UnityEngine;
using Xunit;

namespace MagicalMounts.Tests;

public class SettingsTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test.
    /// </summary>
    public SettingsTests() => TestHost.Ensure();

    /// <summary>
    /// One settings file: its handler (a static class's type, or the instance), the value a test
    /// edits (the first <c>Key:</c> line under the <c>Entry:</c> line) and where the game reads it.
    /// </summary>
    public record Case(string File, Func<object> Handler, string SyncId, string Entry, string Key, float Value, Func<float[]> Read)
    {
        /// <summary>
        /// Finds the public parameterless method by name, on the static class itself or on the
        /// instance's runtime type, and invokes it with no target for a static class. A missing
        /// method makes GetMethod return null, and the call then throws.
        /// </summary>
        public void Call(string method)
        {
            var handler = Handler();
            (handler as Type ?? handler.GetType()).GetMethod(method)!.Invoke(handler is Type ? null : handler, null);
        }
    }

    /// <summary>
    /// Keyed by file name, so a second case for the same file would make ToDictionary throw. Read
    /// yields one value for each place the game keeps the setting, and the tests demand that all of
    /// them equal the expected value: for Creatures.yml, both the prefab's health and a live
    /// creature's health must read 777 after a reload.
    /// </summary>
    private static readonly Dictionary<string, Case> Cases = new Case[]
    {
        new("Creatures.yml", () => typeof(YAML.Creature), "CreatureConfigYaml", "mm_horse_white_wild", "health", 777,
            () => [Prefab("mm_horse_white_wild").GetComponent<Humanoid>().m_health, Live("mm_horse_white_wild").GetComponent<Humanoid>().m_health]),
        new("Mounts.yml", () => typeof(YAML.Mount), "MountConfigYaml", "mm_horse_white_mount", "stamina", 125f,
            () => [Prefab("mm_horse_white_mount").GetComponentInChildren<Sadle>().m_maxStamina]),
        new("Pieces.yml", () => typeof(YAML.Piece), "PieceConfigYaml", "mm_horse_white_statue", "DeerMeat", 7,
            () => [Cost(Prefab("mm_horse_white_statue")), Cost(Live("mm_horse_white_statue"))]),
        new("Saddle.yml", () => typeof(YAML.Saddle), "SaddleConfigYaml", "horse", "offset_y", 0.5f,
            () => [YAML.Saddle.GetConfig("horse", "mm_horse_white_mount").OffsetY]),
        new("Attacks.yml", () => typeof(YAML.Attack), "AttacksConfigYaml", "mm_horse_white_wild_kick", "knockback", 55,
            () => [Shared("mm_horse_white_wild_kick").m_attackForce]),
        new("Inventories.yml", () => typeof(YAML.Inventory), "InventoriesConfigYaml", "mm_horse_white_wild", "width", 5,
            () => [SpawnedBagWidth("mm_horse_white_wild")]),
        new("Drops.yml", () => MagicalMountsPlugin.DropsYaml, "DropsConfigYaml", "Eikthyr", "drop_chance", 0.75f,
            () => [Core.Drop.GetDropPoolConfig("Eikthyr").DropChance!.Value]),
        new("Items.yml", () => MagicalMountsPlugin.ItemYaml, "ItemsConfigYaml", "mm_cosmic_treat", "weight", 2.5f,
            () => [Shared("mm_cosmic_treat").m_weight]),
        new("Summons.yml", () => MagicalMountsPlugin.SummonYaml, "SummonsConfigYaml", "mm_horse_white_summon", "max_stack_size", 3,
            () => [Shared("mm_horse_white_summon").m_maxStackSize]),
        new("Books.yml", () => MagicalMountsPlugin.BookYaml, "BooksConfigYaml", "mm_horse_white_book", "weight", 4,
            () => [Shared("mm_horse_white_book").m_weight]),
        new("Transforms.yml", () => MagicalMountsPlugin.TransformYaml, "TransformsConfigYaml", "potion_vanilla_Eikthyr", "weight", 6,
            () => [Shared("potion_vanilla_Eikthyr").m_weight]),
    }.ToDictionary(c => c.File);

    /// <summary>
    /// Feeds each theory once per file, so each runs eleven times.
    /// </summary>
    public static TheoryData<string> Files => new(Cases.Keys);

    /// <summary>
    /// Live instances by prefab name, so repeated reads in one test look at the same object;
    /// Dispose destroys and clears them.
    /// </summary>
    private static readonly Dictionary<string, GameObject> Spawned = new();

    private static string PathOf(string file) => Path.Combine(BepInEx.Paths.ConfigPath, "WelriDor", "MagicalMounts", file);
    private static GameObject Prefab(string name) => ZNetScene.instance.GetPrefab(name);
    /// <summary>
    /// Spawns the instance at the origin on first use only, and returns the cached one afterwards.
    /// </summary>
    private static GameObject Live(string name) => Spawned.TryGetValue(name, out var go) ? go : Spawned[name] = TestWorld.Spawn(name, Vector3.zero);
    /// <summary>
    /// Reads only the amount of the piece's first resource; the Pieces.yml case edits DeerMeat and
    /// expects that amount to change.
    /// </summary>
    private static float Cost(GameObject piece) => piece.GetComponent<global::Piece>().m_resources[0].m_amount;
    private static ItemDrop.ItemData.SharedData Shared(string item) => ObjectDB.instance.GetItemPrefab(item).GetComponent<ItemDrop>().m_itemData.m_shared;
    /// <summary>
    /// Formats with the invariant culture, so 2.5 becomes "2.5" whatever the machine's locale,
    /// matching the text Edit writes and the text read back from the file.
    /// </summary>
    private static string V(float value) => value.ToString(CultureInfo.InvariantCulture);

    /// <summary>A creature spawned now reads its saddlebag size from the file.</summary>
    private static float SpawnedBagWidth(string name)
    {
        // Spawns a new creature on each call instead of using Live, so the width read is that of a
        // creature created after the reload; it is destroyed at once so it does not linger in the
        // scene.
        var go = TestWorld.Spawn(name, Vector3.zero);
        var width = go.GetComponentInChildren<Container>().m_width;
        UnityEngine.Object.DestroyImmediate(go);
        return width;
    }

    /// <summary>The first "key:" line under the entry's line, its value in group 2.</summary>
    private static Match Line(string text, string entry, string key)
    {
        // Matches a line holding only the entry name and a colon, at any indentation; (?m) makes ^
        // and $ work per line.
        var at = Regex.Match(text, $@"(?m)^ *{entry}:\s*$");
        Assert.True(at.Success, $"no {entry}: in\n{text[..Math.Min(text.Length, 300)]}");
        // Searches from just past the entry's line and takes the first indented key line after it.
        // Group 1 is the indent and the key with its colon, group 2 the value with surrounding
        // spaces trimmed, and group 3 an optional trailing comment: "  health: 500  # hp" gives "
        // health:", "500" and "# hp".
        var line = new Regex($@"(?m)^( +{key}:) *([^#\n]*?) *(#.*)?$").Match(text, at.Index + at.Length);
        Assert.True(line.Success, $"no {key}: under {entry}:");
        return line;
    }

    private static string ValueOf(string text, string entry, string key) => Line(text, entry, key).Groups[2].Value;

    private static string Edit(string text, string entry, string key, float value)
    {
        var line = Line(text, entry, key);
        // Rebuilds the text around the matched line, keeping the indent, key and comment: with
        // 777, "  health: 500  # hp" becomes "  health: 777  # hp". The gap before a comment is
        // set to two spaces, whatever it was before.
        return text[..line.Index] + line.Groups[1].Value + " " + V(value) + (line.Groups[3].Success ? "  " + line.Groups[3].Value : "") + text[(line.Index + line.Length)..];
    }

    /// <summary>What the server's synced value for the identifier holds (what clients are sent).</summary>
    private static string Synced(string id) =>
        ((Dictionary<string, CustomSyncedValueBase>)typeof(ConfigSync).GetField("m_customValues", BindingFlags.NonPublic | BindingFlags.Instance)!
            .GetValue(MagicalMountsPlugin.ConfigSync)!)[id] is CustomSyncedValue<string> v ? v.Value : "";

    /// <summary>Puts the file back and reloads it, so the game holds the values of the start again.</summary>
    private static void Restore(Case c, string original)
    {
        // Gives back the server role, which the sync test turns off, then writes the file and runs
        // it through the same save-then-reload order the tests use.
        ZNet.instance.m_isServer = true;
        File.WriteAllText(PathOf(c.File), original);
        c.Call("FinalizeAndSave");
        c.Call("ReloadAndApply");
    }

    public void Dispose()
    {
        foreach (var go in Spawned.Values) UnityEngine.Object.DestroyImmediate(go);
        Spawned.Clear();
    }

    [Theory]
    [MemberData(nameof(Files))]
    public void FileKeepsTheUsersValueAndAppliesIt(string file)
    {
        var c = Cases[file];
        var path = PathOf(file);
        var original = File.ReadAllText(path);
        // The file must start with the plug-in's header, and the saved file below is checked for
        // the same header.
        Assert.StartsWith("# ========================================\n# MagicalMounts - ", original);
        // Values before the edit, compared again after Restore to show that the game is put back.
        var before = c.Read();
        try
        {
            // The next start: the file's value wins over the registered one and stays in the file.
            File.WriteAllText(path, Edit(original, c.Entry, c.Key, c.Value));
            // Saving must keep the edited number rather than replace it with the registered value.
            c.Call("FinalizeAndSave");
            var saved = File.ReadAllText(path);
            Assert.StartsWith("# ========================================\n# MagicalMounts - ", saved);
            Assert.Equal(V(c.Value), ValueOf(saved, c.Entry, c.Key));
            c.Call("ReloadAndApply");
            Assert.All(c.Read(), v => Assert.Equal(c.Value, v));
        }
        finally
        {
            Restore(c, original);
        }
        Assert.Equal(before, c.Read());
        // The restored file must match the original exactly, so FinalizeAndSave leaves an
        // unchanged file as it was.
        Assert.Equal(original, File.ReadAllText(path));
    }

    [Theory]
    [MemberData(nameof(Files))]
    public void AYamlErrorIsReportedAtItsPlaceAndTheFileAndValuesKept(string file)
    {
        var c = Cases[file];
        var path = PathOf(file);
        var original = File.ReadAllText(path);
        var before = c.Read();
        // Appends one line whose second colon makes it invalid YAML.
        var broken = original + "broken: x: y\n";
        try
        {
            File.WriteAllText(path, broken);
            // Marks the log length, so only output from this save and reload is searched.
            var log = TestHost.Output.Length;
            c.Call("FinalizeAndSave");
            c.Call("ReloadAndApply");
            // The broken file is left as the user wrote it, not overwritten.
            Assert.Equal(broken, File.ReadAllText(path));
            Assert.Matches($@"Line:? {original.Split('\n').Length}, Col(umn)?:? 10", TestHost.Since(log));
            // The values loaded before stay in force.
            Assert.Equal(before, c.Read());
        }
        finally
        {
            Restore(c, original);
        }
    }

    [Theory]
    [MemberData(nameof(Files))]
    public void ServerPublishesTheSavedFileAndAClientAppliesTheReceivedOne(string file)
    {
        var c = Cases[file];
        var path = PathOf(file);
        var original = File.ReadAllText(path);
        try
        {
            // What the server loaded is published; Drops.yml, not reloaded at the first spawn, from its first save on.
            if (file != "Drops.yml") Assert.Equal(ValueOf(original, c.Entry, c.Key), ValueOf(Synced(c.SyncId), c.Entry, c.Key));
            // A reload whose listener throws leaves later reloads publishing.
            if ((c.Handler() as Type)?.GetEvent("OnConfigReloaded") is { } reloaded)
            {
                // The throwing listener must make ReloadAndApply throw. It is removed in finally
                // so it cannot disturb later reloads.
                Action fail = () => throw new InvalidOperationException();
                reloaded.AddEventHandler(null, fail);
                try { Assert.ThrowsAny<Exception>(() => c.Call("ReloadAndApply")); }
                finally { reloaded.RemoveEventHandler(null, fail); }
            }
            // The user saves the file on the running server.
            File.WriteAllText(path, Edit(original, c.Entry, c.Key, c.Value));
            // Reloading as server must publish the edited text under the file's sync identifier.
            c.Call("ReloadAndApply");
            var published = Synced(c.SyncId);
            Assert.Equal(V(c.Value), ValueOf(published, c.Entry, c.Key));

            // As a client, the received text with the value doubled (Mounts.yml stamina 125 sent
            // as 250) must be written to the local file and applied to the game.
            ZNet.instance.m_isServer = false;
            MagicalMountsPlugin.ConfigSync.ReceiveFromServer(new Dictionary<string, string> { [c.SyncId] = Edit(published, c.Entry, c.Key, 2 * c.Value) });
            Assert.Equal(V(2 * c.Value), ValueOf(File.ReadAllText(path), c.Entry, c.Key));
            Assert.All(c.Read(), v => Assert.Equal(2 * c.Value, v));
        }
        finally
        {
            Restore(c, original);
        }
        // After Restore, the server publishes the original value again.
        Assert.Equal(ValueOf(original, c.Entry, c.Key), ValueOf(Synced(c.SyncId), c.Entry, c.Key));
    }

    [Fact]
    public void SavingAFileWhileRunningAppliesIt()
    {
        var c = Cases["Mounts.yml"];
        var original = File.ReadAllText(PathOf(c.File));
        // Only Mounts.yml is used here; its reader has one value, the mount prefab's maximum
        // stamina.
        var before = c.Read()[0];
        var reloads = 0;
        // Counts YAML.Mount reloads to tell whether a save triggered one; the handler is removed
        // in finally.
        Action count = () => reloads++;
        YAML.Mount.OnConfigReloaded += count;
        try
        {
            var edited = Edit(original, c.Entry, c.Key, c.Value);
            // Saving through the running game, without calling the handler, must reload the file
            // and apply 125.
            TestWorld.SaveSettings(c.File, edited);
            Assert.Equal(c.Value, c.Read()[0]);
            Assert.Equal(1, reloads);

            // The same text saved again is not reloaded.
            TestWorld.SaveSettings(c.File, edited);
            Assert.Equal(1, reloads);

            // Saving the original text is a change again, so the old stamina comes back.
            TestWorld.SaveSettings(c.File, original);
            Assert.Equal(before, c.Read()[0]);
        }
        finally
        {
            YAML.Mount.OnConfigReloaded -= count;
            // Writes the file directly, so the original is on disk even if an assertion failed.
            File.WriteAllText(PathOf(c.File), original);
        }
    }

    [Fact]
    public void FirstSpawnOfEachSessionReloadsTheFiles()
    {
        // Drops.yml is read when the plug-in starts and when it is saved, not at a spawn.
        var cases = Cases.Values.Where(c => c.File != "Drops.yml").ToList();
        var originals = cases.ToDictionary(c => c.File, c => File.ReadAllText(PathOf(c.File)));
        try
        {
            // Logging out starts a new session, which clears the flag recording that the first
            // spawn has happened.
            Game.instance.Logout();
            Assert.False(YAML.Utils.Reload.PlayerHasSpawned);
            // Saved while no frame runs, so only the spawn reads them.
            foreach (var c in cases) File.WriteAllText(PathOf(c.File), Edit(originals[c.File], c.Entry, c.Key, c.Value));
            Game.instance.RequestRespawn(0f);
            // The edited values apply as soon as the respawn is requested, before any frame runs.
            Assert.All(cases, c => Assert.All(c.Read(), v => Assert.Equal(c.Value, v)));
            EngineLoop.Step();
            Assert.True(Player.m_localPlayer != null);
            // The flag is checked only after 5.1 s of engine time.
            EngineLoop.RunFor(5.1f);
            Assert.True(YAML.Utils.Reload.PlayerHasSpawned);

            // A respawn after death in the same session keeps the values.
            foreach (var c in cases) File.WriteAllText(PathOf(c.File), originals[c.File]);
            // Destroys the local player and respawns with the second argument true. The files now
            // hold the originals, yet the edited values must stay, because this is not the
            // session's first spawn.
            UnityEngine.Object.DestroyImmediate(Player.m_localPlayer.gameObject);
            Game.instance.RequestRespawn(0f, true);
            Assert.All(cases, c => Assert.All(c.Read(), v => Assert.Equal(c.Value, v)));
            EngineLoop.Step();
            Assert.True(Player.m_localPlayer != null);
        }
        finally
        {
            // Writes back and reloads every file except Drops.yml, with the server role.
            foreach (var c in cases) Restore(c, originals[c.File]);
        }
    }
}

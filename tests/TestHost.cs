using System;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MagicalMounts.Tests;

/// <summary>
/// Starts the plug-in once per test run through the example's loader, with the settings in a
/// temporary folder, and keeps everything written to the output.
/// </summary>
public static class TestHost
{
    public static readonly StringBuilder Output = new();

    static TestHost()
    {
        Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "mm-tests-" + Guid.NewGuid().ToString("N"), "config");
        System.Console.SetOut(new Tee(System.Console.Out, Output));
        TestWorld.AddGamePrefabs();
        Host.Start();
        StartErrors = string.Join("\n", Output.ToString().Split('\n').Where(l => l.StartsWith("Exception") || l.StartsWith("Error") || l.Contains("[Error")));
    }

    /// <summary>The errors and exceptions logged while the plug-in and the world started.</summary>
    public static readonly string StartErrors;

    public static void Ensure() { }

    /// <summary>The output written since the given length.</summary>
    public static string Since(int length) => Output.ToString(length, Output.Length - length);

    private sealed class Tee(TextWriter inner, StringBuilder copy) : TextWriter
    {
        public override Encoding Encoding => inner.Encoding;
        public override void Write(char value)
        {
            lock (copy) copy.Append(value);
            inner.Write(value);
        }
    }
}

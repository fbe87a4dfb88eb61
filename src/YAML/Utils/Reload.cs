/*
 * Runs after Game.RequestRespawn on the first spawn only: it reloads the plugin's YAML configs,
 * resets runtime values, and starts a coroutine that five seconds later sets PlayerHasSpawned and
 * clears IsInitialLoad. The logout prefix clears PlayerHasSpawned so the next session waits again.
 */
using System.Collections;
using HarmonyLib;
using JetBrains.Annotations;
using UnityEngine;

namespace MagicalMounts.YAML.Utils;

[HarmonyPatch(typeof(Game), nameof(Game.RequestRespawn))]
[HarmonyPriority(Priority.VeryLow)]
public static class Reload
{
    public static bool PlayerHasSpawned { get; internal set; }
    public static bool IsInitialLoad { get; private set; } = false;

    [UsedImplicitly]
    private static void Postfix(bool ___m_firstSpawn)
    {
        // Harmony fills this parameter from the game's private m_firstSpawn field, so later
        // respawns return here without reloading anything.
        if (!___m_firstSpawn) return;

        // Set initial load flag
        IsInitialLoad = true;

        // Only reload during initial game load, not during gameplay
        MagicalMountsPlugin.ItemYaml?.ReloadAndApply();
        MagicalMountsPlugin.SummonYaml?.ReloadAndApply();
        MagicalMountsPlugin.BookYaml?.ReloadAndApply();
        MagicalMountsPlugin.TransformYaml?.ReloadAndApply();

        // Reset all runtime values to YAML/config defaults
        Attack.ReloadAndApply();
        Creature.ReloadAndApply();
        Mount.ReloadAndApply();
        Piece.ReloadAndApply();
        Saddle.ReloadAndApply();
        Inventory.ReloadAndApply();

        // Start coroutine to enable messages after delay
        Game.instance.StartCoroutine(DelayedEnableMessages());
    }

    private static IEnumerator DelayedEnableMessages()
    {
        // WaitForSeconds counts scaled game time, so a paused or slowed game lengthens this delay.
        yield return new WaitForSeconds(5.0f);
        PlayerHasSpawned = true;
        IsInitialLoad = false;
    }
}

[HarmonyPatch(typeof(Game), nameof(Game.Logout))]
public static class ReloadLogout
{
    [UsedImplicitly]
    private static void Prefix()
    {
        Reload.PlayerHasSpawned = false;
    }
}

using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.Systems;

/// <summary>
/// Records who tamed a creature in its ZDO, under the key Follow compares with the player who
/// presses the follow key.
/// </summary>
[HarmonyPatch]
public static class Ownership
{
    public const string OwnerKey = "tamed_owner_steamid";

    /// <summary>
    /// A player is known by the game's player id, which stays the same for a character across
    /// sessions.
    /// </summary>
    public static string GetPlayerSteamId(Player player) => player ? player.GetPlayerID().ToString() : "";

    /// <summary>
    /// The game has no notion of who tamed a creature, so the nearest player counts as the tamer,
    /// however it became tamed (fed, summoned, released from a cell). An owner already recorded is
    /// kept.
    /// </summary>
    [HarmonyPatch(typeof(Character), nameof(Character.SetTamed)), HarmonyPostfix]
    private static void Character_SetTamed(Character __instance)
    {
        if (!__instance.IsTamed() || __instance.m_nview.GetZDO().GetString(OwnerKey) != "") return;
        var tamer = Player.GetAllPlayers()
            .OrderBy(p => Vector3.Distance(p.transform.position, __instance.transform.position)).FirstOrDefault();
        if (tamer) __instance.m_nview.GetZDO().Set(OwnerKey, GetPlayerSteamId(tamer));
    }
}

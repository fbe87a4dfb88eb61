using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.Systems;

/// <summary>
/// A tamed creature whose settings enable respawn is bound to its shrine, the nearest placed piece
/// of its respawn_piece_prefab, and comes back there after the cooldown when it dies. The shrine's
/// position is kept in the creature's ZDO, so the binding outlasts reloads and the shrine being
/// out of range. The dead creature's object is destroyed, so what it comes back with waits in
/// Pending, and the cooldown runs as a coroutine on Game.instance.
/// </summary>
[HarmonyPatch]
public static class Respawn
{
    private static readonly int s_ShrineKey = "mm_respawn_shrine".GetStableHashCode();

    /// <summary>
    /// Each bound creature's shrine position, keyed by the creature's ZDO uid.
    /// </summary>
    public static readonly Dictionary<ZDOID, Vector3> CreatureToShrine = new();

    /// <summary>
    /// The creatures waiting to come back, keyed by the ZDO uid they had when they died.
    /// </summary>
    public static readonly Dictionary<ZDOID, PendingRespawn> Pending = new();

    public class PendingRespawn
    {
        public string Prefab;
        public string Name;
        public int Level;
        public string Owner;
        public Vector3 Shrine;
        public List<ItemDrop.ItemData> Items;
    }

    private static void Bind(Character character)
    {
        var config = YAML.Creature.GetConfig(character.gameObject.GetPrefabName());
        if (!character.IsTamed() || config?.RespawnEnabled != true) return;
        var pieces = new List<Piece>();
        Piece.GetAllPiecesInRadius(character.transform.position, float.MaxValue, pieces);
        var shrine = pieces.Where(p => p.gameObject.GetPrefabName() == config.RespawnPiecePrefab)
            .OrderBy(p => Vector3.Distance(p.transform.position, character.transform.position)).FirstOrDefault();
        if (shrine) SetShrine(character.m_nview.GetZDO(), shrine.transform.position);
    }

    private static void SetShrine(ZDO zdo, Vector3 shrine)
    {
        zdo.Set(s_ShrineKey, shrine);
        CreatureToShrine[zdo.m_uid] = shrine;
    }

    /// <summary>
    /// A creature that loads in takes back the shrine its ZDO holds (none reads as zero); one
    /// without looks for the nearest.
    /// </summary>
    [HarmonyPatch(typeof(Tameable), "Awake"), HarmonyPostfix]
    private static void Tameable_Awake(Tameable __instance)
    {
        if (!__instance.m_nview || !__instance.m_nview.IsValid()) return;
        var shrine = __instance.m_nview.GetZDO().GetVec3(s_ShrineKey, Vector3.zero);
        if (shrine != Vector3.zero) CreatureToShrine[__instance.m_nview.GetZDO().m_uid] = shrine;
        else Bind(__instance.m_character);
    }

    [HarmonyPatch(typeof(Tameable), nameof(Tameable.Tame)), HarmonyPostfix]
    private static void Tameable_Tame(Tameable __instance) => Bind(__instance.m_character);

    /// <summary>
    /// A newly placed shrine may be nearer than the one a creature is bound to.
    /// </summary>
    [HarmonyPatch(typeof(Piece), "Awake"), HarmonyPostfix]
    private static void Piece_Awake(Piece __instance)
    {
        foreach (var character in Character.GetAllCharacters())
            if (YAML.Creature.GetConfig(character.gameObject.GetPrefabName())?.RespawnPiecePrefab == __instance.gameObject.GetPrefabName())
                Bind(character);
    }

    /// <summary>
    /// Inventory leaves the saddlebag here when respawn_save_inventory or respawn_drop_tombstone is
    /// set. The tombstone takes the items where the creature died; otherwise a creature that comes
    /// back keeps them, and one that does not drops them.
    /// </summary>
    [HarmonyPatch(typeof(Character), nameof(Character.OnDeath)), HarmonyPrefix]
    private static void Character_OnDeath(Character __instance)
    {
        var config = YAML.Creature.GetConfig(__instance.gameObject.GetPrefabName());
        if (config == null || !__instance.m_nview || !__instance.m_nview.IsValid()) return;
        var zdo = __instance.m_nview.GetZDO();
        Vector3 shrine = default;
        bool comesBack = __instance.IsTamed() && config.RespawnEnabled == true && CreatureToShrine.Remove(zdo.m_uid, out shrine);
        var items = new List<ItemDrop.ItemData>();
        var saddlebag = __instance.GetComponentInChildren<Container>();
        if (saddlebag)
        {
            if (config.RespawnDropTombstone == true) DropTombstone(saddlebag, config.RespawnTombstonePrefab);
            else if (comesBack && config.RespawnSaveInventory == true) items = saddlebag.GetInventory().GetAllItems().Select(i => i.Clone()).ToList();
            else saddlebag.DropAllItems();
        }
        if (!comesBack) return;
        Pending[zdo.m_uid] = new PendingRespawn
        {
            Prefab = __instance.gameObject.GetPrefabName(),
            Name = zdo.GetString(ZDOVars.s_tamedName),
            Level = __instance.GetLevel(),
            Owner = zdo.GetString(Ownership.OwnerKey),
            Shrine = shrine,
            Items = items
        };
        Game.instance.StartCoroutine(RespawnAfter(zdo.m_uid, config.RespawnCooldown ?? 0f));
    }

    /// <summary>
    /// What does not fit in the tombstone, or everything when its prefab is unknown, falls out
    /// on the ground.
    /// </summary>
    private static void DropTombstone(Container saddlebag, string tombstonePrefab)
    {
        var prefab = ZNetScene.instance.GetPrefab(tombstonePrefab ?? "");
        var tombstone = prefab ? Object.Instantiate(prefab, saddlebag.transform.position, Quaternion.identity).GetComponentInChildren<Container>() : null;
        if (tombstone)
            foreach (var item in saddlebag.GetInventory().GetAllItems().ToList())
                if (tombstone.GetInventory().AddItem(item.Clone())) saddlebag.GetInventory().RemoveItem(item);
        saddlebag.DropAllItems();
    }

    /// <summary>
    /// The creature is made anew from its prefab, so it comes back under a new ZDO uid, bound to
    /// the same shrine.
    /// </summary>
    private static IEnumerator RespawnAfter(ZDOID id, float cooldown)
    {
        yield return new WaitForSeconds(cooldown);
        if (!Pending.Remove(id, out var dead)) yield break;
        var prefab = ZNetScene.instance.GetPrefab(dead.Prefab);
        if (!prefab) yield break;
        var creature = Object.Instantiate(prefab, dead.Shrine + Vector3.up, Quaternion.identity);
        var character = creature.GetComponent<Character>();
        var zdo = character.m_nview.GetZDO();
        character.SetTamed(true);
        character.SetLevel(dead.Level);
        zdo.Set(ZDOVars.s_tamedName, dead.Name);
        zdo.Set(Ownership.OwnerKey, dead.Owner);
        SetShrine(zdo, dead.Shrine);
        var saddlebag = creature.GetComponentInChildren<Container>();
        if (saddlebag)
            foreach (var item in dead.Items) saddlebag.GetInventory().AddItem(item);
        var config = YAML.Creature.GetConfig(dead.Prefab);
        foreach (var effect in new[] { config?.RespawnSFX, config?.RespawnVFX })
        {
            var fx = ZNetScene.instance.GetPrefab(effect ?? "");
            if (fx) Object.Instantiate(fx, creature.transform.position, Quaternion.identity);
        }
    }
}

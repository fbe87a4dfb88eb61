// Stand-in for the game's build pieces: Piece with its cost, station and category, the tools'
// piece tables, crafting stations, structural health (WearNTear) and the creature spawner's lists.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Piece : MonoBehaviour
{
    public enum PieceCategory { Misc = 0, Crafting = 1, BuildingWorkbench = 2, BuildingStonecutter = 3, Furniture = 4, All = 100 }

    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public bool m_recover = true;
    }

    private static readonly List<Piece> s_allPieces = new();

    public string m_name = "";
    public string m_description = "";
    public PieceCategory m_category;
    public CraftingStation m_craftingStation;
    public Requirement[] m_resources = Array.Empty<Requirement>();
    public int m_comfort;

    private void Awake() => s_allPieces.Add(this);
    private void OnDestroy() => s_allPieces.Remove(this);

    public static void GetAllPiecesInRadius(Vector3 p, float radius, List<Piece> pieces)
    {
        foreach (var piece in s_allPieces)
            if (piece.gameObject.activeInHierarchy && Vector3.Distance(p, piece.transform.position) < radius)
                pieces.Add(piece);
    }
}

[Serializable]
public class PieceTable : ScriptableObject
{
    public List<GameObject> m_pieces = new();
}

public class CraftingStation : MonoBehaviour
{
    public string m_name = "";
}

public class StationExtension : MonoBehaviour
{
    public CraftingStation m_craftingStation;
    public float m_maxStationDistance = 5f;
}

/// <summary>
/// Only the fields are kept in this stub, so nothing damages, wears down or breaks the piece,
/// unlike the game's WearNTear.
/// </summary>
public class WearNTear : MonoBehaviour
{
    public enum MaterialType { Wood, Stone, Iron, HardWood, Marble, Ashstone, Ancient }

    public float m_health = 100f;
    public MaterialType m_materialType;
    public HitData.DamageModifiers m_damages;
    public bool m_noRoofWear = true, m_noSupportWear = true, m_supports = true, m_burnable = true;
    public int m_minToolTier;
    public bool m_ashDamageResist;
    public bool m_ashDamageImmune;
}

public class SpawnSystem : MonoBehaviour
{
    [Serializable]
    public class SpawnData
    {
        public string m_name = "";
        public GameObject m_prefab;
        public Heightmap.Biome m_biome;
        public float m_spawnChance = 100f;
    }

    public List<SpawnSystemList> m_spawnLists = new();

    /// <summary>
    /// Awake does nothing in this stub, whereas the game's SpawnSystem sets itself up for spawning
    /// when it wakes.
    /// </summary>
    public void Awake() { }
}

public class SpawnSystemList : MonoBehaviour
{
    public List<SpawnSystem.SpawnData> m_spawners = new();
}

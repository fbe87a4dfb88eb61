/*
 * Pairs a creature prefab name with two KeyCode-to-string maps, one for ground, one for air.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MagicalMounts.Registration.Mapping;

public class CreatureAttackConfig
{
    public Dictionary<KeyCode, string> AirAttacks = new();
    public string CreaturePrefabName = "";
    public Dictionary<KeyCode, string> GroundAttacks = new();
}

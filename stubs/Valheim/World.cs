// Stand-in for the game's world services: localization (words added to its table; other text is
// kept as it is), biomes, the ground (flat at height 0), time of day, sound, footsteps and equipment visuals.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class Localization
{
    public static readonly Localization instance = new();

    private readonly Dictionary<string, string> m_translations = new();

    /// <summary>Each $token with a word in the table becomes that word; the others stay as they are.</summary>
    public string Localize(string text) =>
        System.Text.RegularExpressions.Regex.Replace(text, @"\$(\w+)", m => m_translations.TryGetValue(m.Groups[1].Value, out var word) ? word : m.Value);

    /// <summary>Adds a word to the table, as the game's language files do.</summary>
    public void AddWord(string key, string value) => m_translations[key] = value;
}

public class Heightmap : MonoBehaviour
{
    [System.Flags]
    public enum Biome
    {
        None = 0, Meadows = 1, Swamp = 2, Mountain = 4, BlackForest = 8, Plains = 16, AshLands = 32, DeepNorth = 64,
        Ocean = 256, Mistlands = 512, All = 895
    }
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;
    /// <summary>The biome the whole stand-in world lies in.</summary>
    public Heightmap.Biome m_biome = Heightmap.Biome.Meadows;

    private void Awake() => instance = this;

    /// <summary>The world is flat: the ground lies at height 0.</summary>
    public static float GroundHeight(Vector3 p) => 0f;

    public float GetGroundHeight(Vector3 p) => GroundHeight(p);

    public Heightmap.Biome GetBiome(Vector3 point) => m_biome;
}

public class EnvMan : MonoBehaviour
{
    public static EnvMan instance;
    /// <summary>The time of day as a fraction, 0.5 at noon; it stays as set.</summary>
    public float m_dayFraction = 0.5f;

    private void Awake() => instance = this;
    public float GetDayFraction() => m_dayFraction;
}

public class Skills : MonoBehaviour
{
    public enum SkillType { None, Swords, Knives, Clubs, Polearms, Spears, Blocking, Axes, Bows, Ride = 110 }

    /// <summary>Skill levels from 0 to 100; the factor is the level over 100.</summary>
    public readonly Dictionary<SkillType, float> m_levels = new();

    public float GetSkillFactor(SkillType skillType) => m_levels.TryGetValue(skillType, out var level) ? level / 100f : 0f;
}

public class AudioMan : MonoBehaviour
{
    public AudioMixer m_masterMixer;

    public void Awake() => m_masterMixer ??= new AudioMixer();
}

public class FootStep : MonoBehaviour
{
    public List<Transform> m_feet = new();
    public int m_footsteps;
    public Character m_character;
    public ZNetView m_nview;

    private void Start()
    {
        m_character = GetComponent<Character>();
        m_nview = GetComponent<ZNetView>();
    }

    private void Update() => UpdateFootstep(Time.deltaTime);

    /// <summary>Each moving frame sets a foot down.</summary>
    public void UpdateFootstep(float dt)
    {
        if (m_character && m_character.GetVelocity().magnitude > 0.1f && m_feet.Count > 0) OnFoot(m_feet[0]);
    }

    public void OnFoot(Transform foot) => m_footsteps++;
}

/// <summary>Which item models the character shows; the stand-in keeps the name of the right hand's.</summary>
public class VisEquipment : MonoBehaviour
{
    public string m_rightItem = "";

    public void SetRightItem(string name) => m_rightItem = name;
    public void SetLeftItem(string name, int variant) { }
    public void SetRightBackItem(string name) { }
    public void SetLeftBackItem(string name, int variant) { }
}

/// <summary>Effect prefabs played together; the stand-in instantiates them where asked.</summary>
[System.Serializable]
public class EffectList
{
    public EffectData[] m_effectPrefabs = System.Array.Empty<EffectData>();

    [System.Serializable]
    public class EffectData
    {
        public GameObject m_prefab;
        public bool m_enabled = true;
    }

    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1)
    {
        var created = new List<GameObject>();
        foreach (var effect in m_effectPrefabs)
            if (effect.m_enabled && effect.m_prefab)
                created.Add(Object.Instantiate(effect.m_prefab, basePos, baseRot));
        return created.ToArray();
    }
}

/// <summary>Plays a creature's level effects; nothing here needs them to act.</summary>
public class LevelEffects : MonoBehaviour { }

/// <summary>Forwards animation events to the character; the stand-in has none.</summary>
public class CharacterAnimEvent : MonoBehaviour { }

public class ZSyncAnimation : MonoBehaviour
{
    private Animator m_animator;

    private void Awake() => m_animator = GetComponentInChildren<Animator>();

    public void SetTrigger(string name) => m_animator?.SetTrigger(name);
    public bool IsOwner() => GetComponent<ZNetView>()?.IsOwner() ?? true;
    public void SetBool(int hash, bool value) => m_animator?.SetBool(hash, value);
}

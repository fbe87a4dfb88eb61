// Stand-in for the game's network layer on one machine: ZNet is the server, every networked
// object has a ZDO that keeps its values, and ZNetScene holds the prefabs and live instances.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class StringExtensionMethods
{
    /// <summary>A hash of the text that is the same on every run.</summary>
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            var hash = (int)2166136261;
            foreach (var ch in str) hash = (hash ^ ch) * 16777619;
            return hash;
        }
    }
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    /// <summary>True on the machine that hosts the world; a test may make it a client.</summary>
    public bool m_isServer = true;

    private void Awake() => instance = this;
    public bool IsServer() => m_isServer;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new();
    public List<GameObject> m_nonNetViewPrefabs = new();
    public readonly Dictionary<int, GameObject> m_namedPrefabs = new();
    public readonly Dictionary<ZDO, ZNetView> m_instances = new();

    private void Awake()
    {
        instance = this;
        foreach (var prefab in m_prefabs.Concat(m_nonNetViewPrefabs))
            if (prefab) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
    }

    public GameObject GetPrefab(string name) => GetPrefab(name.GetStableHashCode());
    public GameObject GetPrefab(int hash) => m_namedPrefabs.TryGetValue(hash, out var prefab) ? prefab : null;
}

public class ZNetView : MonoBehaviour
{
    public ZDO m_zdo;

    private void Awake()
    {
        m_zdo = new ZDO { m_prefab = Utils.GetPrefabName(gameObject.name).GetStableHashCode() };
        if (ZNetScene.instance) ZNetScene.instance.m_instances[m_zdo] = this;
    }

    private void OnDestroy()
    {
        if (m_zdo != null && ZNetScene.instance) ZNetScene.instance.m_instances.Remove(m_zdo);
    }

    public ZDO GetZDO() => m_zdo;
    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => true;
}

public class ZDO
{
    private readonly Dictionary<int, object> m_values = new();
    public int m_prefab;

    public int GetPrefab() => m_prefab;
    public void Set(string name, bool value) => m_values[name.GetStableHashCode()] = value;
    public bool GetBool(string name, bool defaultValue = false) => Get(name, defaultValue);

    private T Get<T>(string name, T defaultValue) =>
        m_values.TryGetValue(name.GetStableHashCode(), out var v) && v is T t ? t : defaultValue;
}

public static class Utils
{
    /// <summary>The prefab name of an instance: its name without "(Clone)" and what follows.</summary>
    public static string GetPrefabName(string name)
    {
        var index = name.IndexOf("(Clone)");
        return index >= 0 ? name.Substring(0, index) : name;
    }

    public static string GetPrefabName(GameObject gameObject) => GetPrefabName(gameObject.name);
}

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

    private void Awake()
    {
        instance = this;
        ZRoutedRpc.instance = new ZRoutedRpc();
    }

    public bool IsServer() => m_isServer;
    /// <summary>True on the host, or for an admin (a test may set m_isAdmin).</summary>
    public bool m_isAdmin;
    public bool LocalPlayerIsAdminOrHost() => m_isServer || m_isAdmin;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new();
    public List<GameObject> m_nonNetViewPrefabs = new();
    public readonly Dictionary<int, GameObject> m_namedPrefabs = new();
    public readonly Dictionary<ZDO, ZNetView> m_instances = new();

    public void Awake()
    {
        instance = this;
        foreach (var prefab in m_prefabs.Concat(m_nonNetViewPrefabs))
            if (prefab) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
    }

    private void Update() => CreateDestroyObjects();

    public GameObject GetPrefab(string name) => GetPrefab(name.GetStableHashCode());
    public GameObject GetPrefab(int hash) => m_namedPrefabs.TryGetValue(hash, out var prefab) ? prefab : null;

    public GameObject FindInstance(ZDOID id) =>
        m_instances.FirstOrDefault(p => p.Key.m_uid == id && p.Value).Value?.gameObject;

    public void Destroy(GameObject go)
    {
        var view = go.GetComponent<ZNetView>();
        if (view && view.GetZDO() != null) m_instances.Remove(view.GetZDO());
        Object.Destroy(go);
    }

    /// <summary>Each frame the game sorts the instances into near and distant ones.</summary>
    public void CreateDestroyObjects() => RemoveObjects(m_instances.Keys.ToList(), new List<ZDO>());

    /// <summary>Reads every listed object; those near the player stay.</summary>
    public void RemoveObjects(List<ZDO> currentNearObjects, List<ZDO> currentDistantObjects)
    {
        foreach (var zdo in currentNearObjects.Concat(currentDistantObjects)) _ = zdo.m_uid;
    }
}

public class ZNetView : MonoBehaviour
{
    public ZDO m_zdo;
    /// <summary>The RPC handlers, keyed by the stable hash of their names.</summary>
    public readonly Dictionary<int, System.Delegate> m_functions = new();

    private void Awake()
    {
        m_zdo = new ZDO();
        if (ZNetScene.instance) ZNetScene.instance.m_instances[m_zdo] = this;
    }

    private void OnDestroy()
    {
        if (m_zdo != null && ZNetScene.instance) ZNetScene.instance.m_instances.Remove(m_zdo);
    }

    public ZDO GetZDO() => m_zdo;
    public string GetPrefabName() => Utils.GetPrefabName(gameObject);
    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => m_zdo != null && m_zdo.IsOwner();
    public void ClaimOwnership() => m_zdo?.SetOwner(ZDOMan.GetSessionID());

    public void Register(string name, System.Action<long> f) => m_functions[name.GetStableHashCode()] = f;
    public void Register<T>(string name, System.Action<long, T> f) => m_functions[name.GetStableHashCode()] = f;
    public void Register<T, U, V>(string name, System.Action<long, T, U, V> f) => m_functions[name.GetStableHashCode()] = f;

    public const long Everybody = 0L;

    public void InvokeRPC(long targetID, string method, params object[] parameters) => InvokeRPC(method, parameters);

    /// <summary>One machine: the RPC is delivered to this object at once.</summary>
    public void InvokeRPC(string method, params object[] parameters)
    {
        if (!m_functions.TryGetValue(method.GetStableHashCode(), out var f)) return;
        var args = new object[parameters.Length + 1];
        args[0] = ZDOMan.GetSessionID();
        parameters.CopyTo(args, 1);
        f.DynamicInvoke(args);
    }
}

public static class ZDOMan
{
    private static uint s_nextId = 1;
    public static long GetSessionID() => 1L;
    internal static ZDOID NextId() => new(GetSessionID(), s_nextId++);
}

public struct ZDOID : System.IEquatable<ZDOID>
{
    public static readonly ZDOID None = new(0L, 0U);

    public ZDOID(long userID, uint id)
    {
        UserID = userID;
        ID = id;
    }

    public long UserID { get; }
    public uint ID { get; }
    public bool Equals(ZDOID other) => UserID == other.UserID && ID == other.ID;
    public override bool Equals(object obj) => obj is ZDOID other && Equals(other);
    public override int GetHashCode() => System.HashCode.Combine(UserID, ID);
    public static bool operator ==(ZDOID a, ZDOID b) => a.Equals(b);
    public static bool operator !=(ZDOID a, ZDOID b) => !a.Equals(b);
    public override string ToString() => UserID + ":" + ID;
}

/// <summary>A networked object's stored values, kept by name.</summary>
public class ZDO
{
    private readonly Dictionary<int, object> m_values = new();
    public ZDOID m_uid = ZDOMan.NextId();
    private long m_owner = ZDOMan.GetSessionID();

    public long GetOwner() => m_owner;
    public void SetOwner(long uid) => m_owner = uid;
    public bool IsOwner() => m_owner == ZDOMan.GetSessionID();

    public void Set(string name, bool value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, int value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, long value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, float value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, string value) => Set(name.GetStableHashCode(), value);
    public void Set(int hash, bool value) => m_values[hash] = value;
    public void Set(int hash, int value) => m_values[hash] = value;
    public void Set(int hash, long value) => m_values[hash] = value;
    public void Set(int hash, float value) => m_values[hash] = value;
    public void Set(int hash, string value) => m_values[hash] = value;
    public void Set(int hash, Vector3 value) => m_values[hash] = value;
    public bool GetBool(string name, bool defaultValue = false) => Get(name.GetStableHashCode(), defaultValue);
    public int GetInt(string name, int defaultValue = 0) => Get(name.GetStableHashCode(), defaultValue);
    public long GetLong(string name, long defaultValue = 0L) => Get(name.GetStableHashCode(), defaultValue);
    public float GetFloat(string name, float defaultValue = 0f) => Get(name.GetStableHashCode(), defaultValue);
    public string GetString(string name, string defaultValue = "") => Get(name.GetStableHashCode(), defaultValue);
    public bool GetBool(int hash, bool defaultValue = false) => Get(hash, defaultValue);
    public long GetLong(int hash, long defaultValue = 0L) => Get(hash, defaultValue);
    public float GetFloat(int hash, float defaultValue = 0f) => Get(hash, defaultValue);
    public string GetString(int hash, string defaultValue = "") => Get(hash, defaultValue);
    public Vector3 GetVec3(int hash, Vector3 defaultValue) => Get(hash, defaultValue);

    private T Get<T>(int hash, T defaultValue) => m_values.TryGetValue(hash, out var v) && v is T t ? t : defaultValue;
}

/// <summary>The hashed names of the values the game keeps on its objects.</summary>
public static class ZDOVars
{
    public static readonly int s_follow = "follow".GetStableHashCode();
    public static readonly int s_items = "items".GetStableHashCode();
    public static readonly int s_patrol = "patrol".GetStableHashCode();
    public static readonly int s_stamina = "stamina".GetStableHashCode();
    public static readonly int s_tamedName = "TamedName".GetStableHashCode();
    public static readonly int s_user = "user".GetStableHashCode();
}

/// <summary>Routed RPCs on one machine: every call reaches the local handler at once.</summary>
public class ZRoutedRpc
{
    public static ZRoutedRpc instance;
    private readonly Dictionary<string, System.Delegate> m_functions = new();

    public void Register<T, U, V>(string name, System.Action<long, T, U, V> f) => m_functions[name] = f;
    public void Register<T, U, V, W, X>(string name, System.Action<long, T, U, V, W, X> f) => m_functions[name] = f;

    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters)
    {
        if (!m_functions.TryGetValue(methodName, out var f)) return;
        var args = new object[parameters.Length + 1];
        args[0] = ZDOMan.GetSessionID();
        parameters.CopyTo(args, 1);
        f.DynamicInvoke(args);
    }
}

/// <summary>A buffer of values written and read back in order.</summary>
public class ZPackage
{
    private readonly List<object> m_values = new();
    private int m_read;

    public ZPackage() { }
    public ZPackage(string base64) { foreach (var part in base64.Split('|')) if (part.Length > 0) m_values.Add(part); }

    public void Write(int v) => m_values.Add(v.ToString(System.Globalization.CultureInfo.InvariantCulture));
    public void Write(bool v) => m_values.Add(v ? "1" : "0");
    /// <summary>Marked, so an empty text is still a value when the package is read back.</summary>
    public void Write(string v) => m_values.Add("s" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(v ?? "")));
    public int ReadInt() => int.Parse((string)m_values[m_read++], System.Globalization.CultureInfo.InvariantCulture);
    public bool ReadBool() => (string)m_values[m_read++] == "1";
    public string ReadString() => System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(((string)m_values[m_read++]).Substring(1)));
    public string GetBase64() => string.Join("|", m_values);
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

    public enum IterativeSearchType { Disabled, BreadthFirst, DepthFirst }

    /// <summary>The first child below the transform with that name, searched depth first.</summary>
    public static Transform FindChild(Transform aParent, string aName, IterativeSearchType searchType = IterativeSearchType.Disabled)
    {
        foreach (Transform child in aParent)
        {
            if (child.name == aName) return child;
            var found = FindChild(child, aName, searchType);
            if (found) return found;
        }
        return null;
    }

    public static Camera GetMainCamera() => GameCamera.instance ? GameCamera.instance.m_camera : null;

    /// <summary>Where a world point lies on the screen: the stand-in camera looks straight ahead.</summary>
    public static Vector3 WorldToScreenPointScaled(this Camera camera, Vector3 point)
    {
        var local = camera.transform.InverseTransformPoint(point);
        return new Vector3(Screen.width / 2f + local.x * 100f, Screen.height / 2f + local.y * 100f, local.z);
    }
}

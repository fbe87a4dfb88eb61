// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. A destroyed object equals null, AddComponent runs Awake on an
// active object, Instantiate clones the whole tree the way Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId = 1;
        private readonly int m_instanceId = s_nextId++;
        internal bool m_destroyed;
        private string m_objectName = "";

        public virtual string name { get => m_objectName; set => m_objectName = value ?? ""; }

        public int GetInstanceID() => m_instanceId;
        public override string ToString() => name;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => m_instanceId;

        public static bool operator ==(Object x, Object y)
        {
            var xNull = x is null || x.m_destroyed;
            var yNull = y is null || y.m_destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => o is not null && !o.m_destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>As in the engine, the object goes at the end of the frame (the next one when
        /// called between frames), or t seconds later.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj) EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so an asset object is destroyed like any
        /// other. Unity refuses to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!obj) return;
            switch (obj)
            {
                case GameObject go: go.DestroyTree(); break;
                case Transform tr: tr.gameObject.DestroyTree(); break;
                case Component c: c.gameObject.RemoveComponent(c); break;
                default: obj.m_destroyed = true; break;
            }
        }

        /// <summary>
        /// Empty in this stub, so the target gets no special treatment. Unity moves the object to a
        /// scene that survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, null, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Clone(original, null, position, rotation);

        /// <summary>
        /// sortMode is ignored in this stub, so the order is whatever SceneObjects yields, then
        /// component order within each object. Unity sorts by instance ID when asked for
        /// InstanceID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            EngineLoop.SceneObjects().SelectMany(go => go.m_components).OfType<T>()
                .Where(c => c is not Component comp || comp.gameObject.Running).ToArray();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();

        private static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original switch
            {
                GameObject g => g,
                Component c => c.gameObject,
                _ => null
            };
            if (sourceGo == null)
            {
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                Serializer.CopyFields(original, asset, new Dictionary<object, object>());
                return asset;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = sourceGo.CloneTree(map);
            copy.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Value is Component c && pair.Key is not Transform) Serializer.CopyFields(pair.Key, c, map);
            var active = copy.m_activeSelf;
            copy.m_activeSelf = false;
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            copy.m_activeSelf = active;
            copy.Activate();
            return original is GameObject ? copy : (Object)map[original];
        }
    }

    public enum FindObjectsSortMode { None, InstanceID }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new();
        internal bool m_activeSelf = true;
        /// <summary>An asset (a bundle's or a prefab held aside) is not in the scene: no Awake, no Update.</summary>
        internal bool m_isAsset;
        private Transform m_transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            EngineLoop.Register(this);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform => m_transform;
        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy => !m_destroyed && m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy);

        /// <summary>Active and in the scene, not part of an asset: only such objects wake and update.</summary>
        internal bool Running => activeInHierarchy && !m_transform.root.gameObject.m_isAsset;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            var was = Running;
            m_activeSelf = value;
            if (!was && Running) Activate();
            else if (was && !Running) Deactivate();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && m_transform is not RectTransform) return ReplaceTransform();
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.m_gameObject = this;
            m_components.Add(component);
            if (component is Behaviour b && Running) b.Wake();
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = m_transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var found = t.gameObject.GetComponent<T>();
                    if (found != null) return found;
                }
            return default;
        }

        /// <summary>
        /// Only an exact name match on an active object in this stub. Unity's GameObject.Find also
        /// takes a path with '/' and walks the hierarchy, so Find("Canvas/Button") finds nothing
        /// here.
        /// </summary>
        public static GameObject Find(string name) =>
            EngineLoop.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go.m_transform.m_children.ToList()) Collect(child.gameObject, includeInactive, result);
        }

        private RectTransform ReplaceTransform()
        {
            var rect = new RectTransform { m_gameObject = this };
            var old = m_transform;
            var parent = old.parent;
            old.SetParent(null, false);
            rect.localPosition = old.localPosition;
            rect.localRotation = old.localRotation;
            rect.localScale = old.localScale;
            foreach (var child in old.m_children.ToList()) child.SetParent(rect, false);
            m_components[m_components.IndexOf(old)] = rect;
            m_transform = rect;
            rect.SetParent(parent, false);
            return rect;
        }

        internal void RemoveComponent(Component c)
        {
            if (c.m_destroyed) return;
            if (c is Behaviour b) b.Teardown(Running);
            c.m_destroyed = true;
            m_components.Remove(c);
        }

        internal void DestroyTree()
        {
            if (m_destroyed) return;
            foreach (var child in m_transform.m_children.ToList()) child.gameObject.DestroyTree();
            var active = Running;
            foreach (var c in m_components.ToList())
            {
                if (c is Behaviour b) b.Teardown(active);
                c.m_destroyed = true;
            }
            m_transform.SetParent(null);
            m_destroyed = true;
            EngineLoop.Unregister(this);
        }

        /// <summary>Runs Awake and OnEnable on every behaviour that has just become active.</summary>
        internal void Activate()
        {
            if (!Running) return;
            foreach (var c in m_components.ToList())
                if (c is Behaviour b && !c.m_destroyed) b.Wake();
            foreach (var child in m_transform.m_children.ToList())
                if (child.gameObject.m_activeSelf) child.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (var c in m_components.ToList())
                if (c is Behaviour b) b.Sleep();
            foreach (var child in m_transform.m_children.ToList())
                if (child.gameObject.m_activeSelf) child.gameObject.Deactivate();
        }

        internal GameObject CloneTree(Dictionary<object, object> map)
        {
            var copy = new GameObject(name) { m_activeSelf = m_activeSelf };
            copy.m_activeSelf = false;
            map[this] = copy;
            if (m_transform is RectTransform rect) copy.ReplaceTransform().anchoredPosition = rect.anchoredPosition;
            map[m_transform] = copy.m_transform;
            copy.m_transform.localPosition = m_transform.localPosition;
            copy.m_transform.localRotation = m_transform.localRotation;
            copy.m_transform.localScale = m_transform.localScale;
            foreach (var c in m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.m_gameObject = copy;
                copy.m_components.Add(clone);
                map[c] = clone;
            }
            foreach (var child in m_transform.m_children)
            {
                var childCopy = child.gameObject.CloneTree(map);
                childCopy.m_transform.SetParent(copy.m_transform, false);
            }
            copy.m_activeSelf = m_activeSelf;
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        public override string name { get => m_gameObject?.name ?? ""; set { if (m_gameObject != null) m_gameObject.name = value; } }
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_onEnableCalled;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (!m_awoken || m_gameObject == null || !m_gameObject.Running) return;
                if (value) EnableNow(); else DisableNow();
            }
        }

        public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.Running;

        internal void Wake()
        {
            if (!m_awoken)
            {
                m_awoken = true;
                EngineLoop.Register(this);
                EngineLoop.Call(this, "Awake");
            }
            if (m_enabled && !m_destroyed && m_gameObject.Running) EnableNow();
        }

        internal void Sleep() { if (m_awoken && m_enabled) DisableNow(); }

        private void EnableNow()
        {
            if (m_onEnableCalled) return;
            m_onEnableCalled = true;
            EngineLoop.Call(this, "OnEnable");
        }

        private void DisableNow()
        {
            if (!m_onEnableCalled) return;
            m_onEnableCalled = false;
            if (this is MonoBehaviour mb) mb.StopAllCoroutines();
            EngineLoop.Call(this, "OnDisable");
        }

        internal void Teardown(bool wasActive)
        {
            if (!m_awoken) return;
            if (wasActive) DisableNow();
            EngineLoop.Call(this, "OnDestroy");
            EngineLoop.Unregister(this);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_coroutines = new();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            m_coroutines.Add(co);
            co.Step(EngineLoop.Phase.Start);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.m_done = true;
            m_coroutines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (var c in m_coroutines) c.m_done = true;
            m_coroutines.Clear();
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_children = new();
        private Transform m_parent;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => m_parent; set => SetParent(value); }
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            var pos = position;
            var rot = rotation;
            var wasActive = gameObject != null && gameObject.Running;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (gameObject == null) return;
            if (!wasActive && gameObject.Running) gameObject.Activate();
            else if (wasActive && !gameObject.Running) gameObject.Deactivate();
        }

        public Transform Find(string n)
        {
            var parts = n.Split('/');
            var current = this;
            foreach (var part in parts)
            {
                current = current.m_children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }
    }

    /// <summary>Copies what Unity's serializer copies: public and [SerializeField] fields.</summary>
    internal static class Serializer
    {
        public static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var type = source.GetType(); type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour) && type != typeof(ScriptableObject); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) || (type.Assembly == typeof(Object).Assembly && !f.IsInitOnly))
                        f.SetValue(target, Copy(f.GetValue(source), map));
            if (source is Behaviour b) ((Behaviour)target).enabled = b.enabled;
        }

        private static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) &&
            !f.Name.StartsWith("<") && CanSerialize(f.FieldType);

        private static bool CanSerialize(Type type)
        {
            // Any struct passes here, and Copy returns struct values whole, so a struct without
            // [Serializable] is copied with all its fields in this stub; Unity's serializer skips
            // such fields. The array and List recursion here also accepts nested collections such
            // as List<List<int>>, which Unity does not serialize.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return CanSerialize(type.GetElementType()!);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(type.GetGenericArguments()[0]);
            return (type.Attributes & TypeAttributes.Serializable) != 0 && type.Namespace?.StartsWith("System") != true &&
                   !typeof(Delegate).IsAssignableFrom(type);
        }

        public static object Copy(object value, Dictionary<object, object> map, int depth = 0)
        {
            if (value == null) return null;
            if (value is Object uo) return map.TryGetValue(uo, out var mapped) ? mapped : uo;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || depth > 10) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType()!, array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(Copy(item, map, depth + 1));
                return list;
            }
            if (type.IsValueType || !CanSerialize(type)) return value;
            var result = Activator.CreateInstance(type, true);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(result, Copy(f.GetValue(value), map, depth + 1));
            return result;
        }
    }
}

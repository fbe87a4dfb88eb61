// Stand-in for the engine's asset bundles. A bundle's data here is its plain-text list of prefabs
// (src/assets/mm_bundle says its form): each prefab asked for is built once from the lines that
// name it, with their children, components and values. The art is missing, so any other asset is
// an empty placeholder of its name (the same one on every call).
// A GameObject handed out is an asset: it is not in the scene until it is instantiated.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<(string, Type), Object> m_assets = new();
        private readonly List<(Regex prefab, string path, string[] parts)> m_lines = new();
        private static readonly Dictionary<string, Type> s_types = new();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            if (stream == null) return null;
            var bundle = new AssetBundle();
            foreach (var line in new StreamReader(stream).ReadToEnd().Split('\n').Select(l => l.Trim()))
            {
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var colon = line.IndexOf(':');
                var parts = line[(colon + 1)..].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                foreach (var key in Expand(line[..colon].Trim()))
                {
                    var slash = key.IndexOf('/');
                    var prefab = new Regex("^" + Regex.Escape(slash < 0 ? key : key[..slash]).Replace("\\*", ".*") + "$");
                    bundle.m_lines.Add((prefab, slash < 0 ? "" : key[(slash + 1)..], parts));
                }
            }
            return bundle;
        }

        /// <summary>Each name that a key's "(a|b)" alternatives stand for.</summary>
        private static IEnumerable<string> Expand(string key)
        {
            var open = key.IndexOf('(');
            if (open < 0) return new[] { key };
            var close = key.IndexOf(')', open);
            return key[(open + 1)..close].Split('|').SelectMany(alt => Expand(key[..open] + alt + key[(close + 1)..]));
        }

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        public Object LoadAsset(string name, Type type)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (typeof(Component).IsAssignableFrom(type)) return ((GameObject)LoadAsset(name, typeof(GameObject))).GetComponent(type);
            if (!m_assets.TryGetValue((name, type), out var asset))
            {
                asset = type == typeof(GameObject) ? new GameObject(name) { m_isAsset = true } : (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                m_assets[(name, type)] = asset;
                if (asset is GameObject prefab) Build(prefab);
            }
            return asset;
        }

        /// <summary>The assets handed out so far.</summary>
        public T[] LoadAllAssets<T>() where T : Object => m_assets.Values.OfType<T>().ToArray();

        /// <summary>Gives a prefab the children and components that its lines list, then their values.</summary>
        private void Build(GameObject prefab)
        {
            var values = new List<(Component target, string[] member, string value)>();
            foreach (var (_, path, parts) in m_lines.Where(l => l.prefab.IsMatch(prefab.name)))
            {
                var go = Child(prefab.transform, path).gameObject;
                foreach (var part in parts.Select(p => p.Replace("{name}", prefab.name)))
                {
                    var (target, value) = part.IndexOf('=') is var eq and >= 0 ? (part[..eq], part[(eq + 1)..]) : (part, null);
                    if (target.Split('@') is [var behaviour, var state])
                    {
                        go.GetComponent<Animator>().AddStateBehaviour(state, (StateMachineBehaviour)Activator.CreateInstance(FindType(behaviour), true));
                        continue;
                    }
                    var names = target.Split('.');
                    var at = Enumerable.Range(1, names.Length).Reverse().First(i => FindType(string.Join(".", names[..i])) != null);
                    var type = FindType(string.Join(".", names[..at]));
                    var component = go.GetComponents<Component>().FirstOrDefault(c => c.GetType() == type) ?? go.AddComponent(type);
                    if (value != null) values.Add((component, names[at..], value));
                }
            }
            foreach (var (target, member, value) in values) Set(target, member, value, prefab);
        }

        private static Transform Child(Transform root, string path)
        {
            foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                var next = root.Find(part);
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(root, false);
                }
                root = next;
            }
            return root;
        }

        /// <summary>A type by its full name; engine types also by their short name.</summary>
        private static Type FindType(string name)
        {
            if (!s_types.TryGetValue(name, out var type))
                s_types[name] = type = new[] { "", "UnityEngine.", "UnityEngine.UI.", "TMPro." }
                    .SelectMany(ns => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + name)))
                    .FirstOrDefault(t => t != null);
            return type;
        }

        /// <summary>Sets a field or property, or one inside it (a.b.c).</summary>
        private void Set(object target, string[] member, string value, GameObject prefab)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var field = target.GetType().GetField(member[0], flags);
            var property = field == null ? target.GetType().GetProperty(member[0], flags) : null;
            object result;
            if (member.Length > 1)
            {
                result = field != null ? field.GetValue(target) : property.GetValue(target);
                Set(result, member[1..], value, prefab);
            }
            else result = Parse(value, field?.FieldType ?? property.PropertyType, prefab);
            if (field != null) field.SetValue(target, result);
            else property.SetValue(target, result);
        }

        /// <summary>A value of the type: an object is a child of the prefab or another asset of the bundle; a list is space-separated.</summary>
        private object Parse(string value, Type type, GameObject prefab)
        {
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var element = type.IsArray ? type.GetElementType()! : type.GetGenericArguments()[0];
                var items = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var array = Array.CreateInstance(element, items.Length);
                for (var i = 0; i < items.Length; i++) array.SetValue(Parse(items[i], element, prefab), i);
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            if (type.IsEnum) return Enum.Parse(type, value);
            if (!typeof(Object).IsAssignableFrom(type)) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            var go = prefab.transform.Find(value)?.gameObject;
            if (go == null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) go = (GameObject)LoadAsset(value, typeof(GameObject));
            if (go == null) return LoadAsset(value, type);
            return type == typeof(GameObject) ? go : go.GetComponent(type);
        }
    }
}

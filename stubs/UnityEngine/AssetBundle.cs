// Stand-in for the engine's asset bundles. The plug-in's art is missing, so a bundle hands out,
// for each asset name asked for, an empty placeholder of that name (the same one on every call).
// A GameObject handed out is an asset: it is not in the scene until it is instantiated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<(string, Type), Object> m_assets = new();

        public static AssetBundle LoadFromStream(Stream stream) => stream == null ? null : new AssetBundle();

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
            }
            return asset;
        }

        /// <summary>The placeholders handed out so far.</summary>
        public T[] LoadAllAssets<T>() where T : Object => m_assets.Values.OfType<T>().ToArray();

    }
}

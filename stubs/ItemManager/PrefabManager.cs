// Replacement for ItemManager's PrefabManager, written from the plug-in's calls: it loads the
// bundle that the plug-in ships as an embedded resource, takes prefabs from it and adds them to
// ZNetScene's prefab list before ZNetScene wakes, and the items among them to ObjectDB's item list
// before ObjectDB wakes.
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace ItemManager
{
    public static class PrefabManager
    {
        private static readonly Dictionary<string, AssetBundle> s_bundles = new();
        private static readonly List<GameObject> s_prefabs = new();
        private static readonly List<GameObject> s_items = new();

        static PrefabManager()
        {
            var harmony = new Harmony("org.bepinex.helpers.ItemManager");
            harmony.Patch(AccessTools.DeclaredMethod(typeof(ZNetScene), "Awake"),
                prefix: new HarmonyMethod(AccessTools.DeclaredMethod(typeof(PrefabManager), nameof(Patch_ZNetSceneAwake))));
            harmony.Patch(AccessTools.DeclaredMethod(typeof(ObjectDB), "Awake"),
                prefix: new HarmonyMethod(AccessTools.DeclaredMethod(typeof(PrefabManager), nameof(Patch_ObjectDBAwake))));
        }

        /// <summary>The bundle "&lt;folder&gt;.&lt;name&gt;" embedded in a loaded assembly, loaded once; null when none has it.</summary>
        public static AssetBundle RegisterAssetBundle(string assetBundleFileName, string folderName = "assets")
        {
            if (s_bundles.TryGetValue(assetBundleFileName, out var bundle)) return bundle;
            var suffix = $"{folderName}.{assetBundleFileName}";
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                var resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(suffix));
                if (resource == null) continue;
                using var stream = assembly.GetManifestResourceStream(resource);
                return s_bundles[assetBundleFileName] = AssetBundle.LoadFromStream(stream);
            }
            return null;
        }

        public static GameObject RegisterPrefab(string assetBundleFileName, string prefabName, string folderName = "assets") =>
            RegisterPrefab(RegisterAssetBundle(assetBundleFileName, folderName), prefabName);

        public static GameObject RegisterPrefab(AssetBundle assets, string prefabName)
        {
            var prefab = assets.LoadAsset<GameObject>(prefabName);
            if (!s_prefabs.Contains(prefab)) s_prefabs.Add(prefab);
            return prefab;
        }

        /// <summary>An item prefab: ZNetScene and ObjectDB both get it.</summary>
        internal static void RegisterItem(GameObject prefab)
        {
            if (!s_prefabs.Contains(prefab)) s_prefabs.Add(prefab);
            if (!s_items.Contains(prefab)) s_items.Add(prefab);
        }

        private static void Patch_ZNetSceneAwake(ZNetScene __instance)
        {
            foreach (var prefab in s_prefabs)
                if (!__instance.m_prefabs.Contains(prefab)) __instance.m_prefabs.Add(prefab);
        }

        private static void Patch_ObjectDBAwake(ObjectDB __instance)
        {
            foreach (var prefab in s_items)
                if (!__instance.m_items.Contains(prefab)) __instance.m_items.Add(prefab);
        }
    }
}

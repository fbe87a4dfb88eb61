// Replacement for ItemManager's Item, written from the plug-in's calls: an item prefab taken from
// the plug-in's bundle (or one already loaded) and handed to ZNetScene and ObjectDB when they wake.
using UnityEngine;

namespace ItemManager
{
    /// <summary>Whether an item gets settings of its own. This replacement makes none, so Disabled is its only value.</summary>
    public enum Configurability { Disabled }

    public class Item
    {
        public GameObject Prefab { get; }
        public Configurability Configurable { get; set; }

        /// <summary>Loads the prefab from the bundle "&lt;folder&gt;.&lt;bundle&gt;" and registers it.</summary>
        public Item(string assetBundleFileName, string prefabName, string folderName = "assets")
            : this(PrefabManager.RegisterPrefab(assetBundleFileName, prefabName, folderName), false)
        {
        }

        /// <summary>Wraps a loaded prefab; skipRegistering leaves ZNetScene and ObjectDB as they are.</summary>
        public Item(GameObject prefab, bool skipRegistering)
        {
            Prefab = prefab;
            if (!skipRegistering) PrefabManager.RegisterItem(prefab);
        }

        /// <summary>
        /// Gives the item a new icon, a snapshot of its visual. Nothing is rendered here, so the
        /// snapshot is a blank sprite named after the item; the light intensity is not used.
        /// </summary>
        public static void SnapshotItem(ItemDrop item, float lightIntensity) =>
            item.m_itemData.m_shared.m_icons = new[] { new Sprite { name = Utils.GetPrefabName(item.gameObject) + "_icon" } };
    }
}

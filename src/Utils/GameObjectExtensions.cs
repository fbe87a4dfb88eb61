using UnityEngine;

namespace MagicalMounts
{
    /// <summary>
    /// Helpers on the engine's objects. The namespace is the plug-in's root, so every part of the
    /// plug-in sees them without a using directive.
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>The game's Utils.GetPrefabName: the name without "(Clone)".</summary>
        public static string GetPrefabName(this GameObject gameObject) => global::Utils.GetPrefabName(gameObject);
    }
}

/*
 * Loads the mm_cosmicbush prefab from the given bundle into CosmicBush, which stays null until
 * RegisterAll has run.
 */
using UnityEngine;

namespace MagicalMounts.Registration;

public static class Object
{
    public static GameObject CosmicBush { get; private set; } = null!;
    
    public static void RegisterAll(string bundleName)
    {
        RegisterEnvironmentObjects(bundleName);
    }
    
    private static void RegisterEnvironmentObjects(string bundleName)
    {
        CosmicBush = ItemManager.PrefabManager.RegisterPrefab(bundleName, "mm_cosmicbush", "assets");
    }
}

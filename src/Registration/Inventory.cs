/*
 * Gives each wild mount prefab an inventory and records a matching size entry in the YAML
 * inventory store, then saves that store and calls ReloadAndApply. RegisterAll walks six families
 * in a fixed order, and each family calls RegisterInventoryWithYaml once per prefab, 34 prefabs in
 * all, every one at width 3 and height 1. The YAML store is finalized and reloaded only after all
 * prefabs are registered.
 */
using MagicalMounts.Patches.Creature.Systems;
using MagicalMounts.YAML;

namespace MagicalMounts.Registration;

public static class Inventory
{
    /// <summary>
    /// A prefab added to any family method is covered by the save and reload below only because
    /// those two calls come after every family.
    /// </summary>
    public static void RegisterAll()
    {
        RegisterHorseInventories();
        RegisterUnicornInventories();
        RegisterUndeadInventories();
        RegisterDeerInventories();
        RegisterWolfInventories();
        RegisterDragonInventories();
        
        // Finalize and save all inventory configurations
        MagicalMounts.YAML.Inventory.FinalizeAndSave();
        // Runs after FinalizeAndSave, so the reload follows the save of the entries registered
        // above.
        MagicalMounts.YAML.Inventory.ReloadAndApply();
    }
    
    private static void RegisterHorseInventories()
    {
        RegisterInventoryWithYaml("mm_horse_white_wild", 3, 1);
        RegisterInventoryWithYaml("mm_horse_black_wild", 3, 1);
        RegisterInventoryWithYaml("mm_horse_gray_wild", 3, 1);
        RegisterInventoryWithYaml("mm_horse_brown_wild", 3, 1);
        RegisterInventoryWithYaml("mm_horse_palomino_wild", 3, 1);
        RegisterInventoryWithYaml("mm_horse_cosmic_wild", 3, 1);
    }
    
    /// <summary>
    /// Despite the method name, this also registers the two pegasus prefabs.
    /// </summary>
    private static void RegisterUnicornInventories()
    {
        RegisterInventoryWithYaml("mm_unicorn_white_wild", 3, 1);
        RegisterInventoryWithYaml("mm_unicorn_black_wild", 3, 1);
        RegisterInventoryWithYaml("mm_pegasus_white_wild", 3, 1);
        RegisterInventoryWithYaml("mm_pegasus_black_wild", 3, 1);
    }
    
    private static void RegisterUndeadInventories()
    {
        RegisterInventoryWithYaml("mm_undead_fire_wild", 3, 1);
        RegisterInventoryWithYaml("mm_undead_ice_wild", 3, 1);
        RegisterInventoryWithYaml("mm_undead_toxic_wild", 3, 1);
        RegisterInventoryWithYaml("mm_undead_rotten_wild", 3, 1);
        RegisterInventoryWithYaml("mm_undead_cosmic_wild", 3, 1);
    }
    
    /// <summary>
    /// Deer is the largest family, with eight prefabs including three magic variants.
    /// </summary>
    private static void RegisterDeerInventories()
    {
        RegisterInventoryWithYaml("mm_deer_white_wild", 3, 1);
        RegisterInventoryWithYaml("mm_deer_black_wild", 3, 1);
        RegisterInventoryWithYaml("mm_deer_red_wild", 3, 1);
        RegisterInventoryWithYaml("mm_deer_brown_wild", 3, 1);
        RegisterInventoryWithYaml("mm_deer_white_magic_wild", 3, 1);
        RegisterInventoryWithYaml("mm_deer_black_magic_wild", 3, 1);
        RegisterInventoryWithYaml("mm_deer_red_magic_wild", 3, 1);
        RegisterInventoryWithYaml("mm_deer_cosmic_wild", 3, 1);
    }
    
    private static void RegisterWolfInventories()
    {
        RegisterInventoryWithYaml("mm_wolf_white_wild", 3, 1);
        RegisterInventoryWithYaml("mm_wolf_black_wild", 3, 1);
        RegisterInventoryWithYaml("mm_wolf_gray_wild", 3, 1);
        RegisterInventoryWithYaml("mm_wolf_timber_wild", 3, 1);
        RegisterInventoryWithYaml("mm_wolf_star_wild", 3, 1);
        RegisterInventoryWithYaml("mm_wolf_cosmic_wild", 3, 1);
    }
    
    private static void RegisterDragonInventories()
    {
        RegisterInventoryWithYaml("mm_dragon_red_wild", 3, 1);
        RegisterInventoryWithYaml("mm_dragon_black_wild", 3, 1);
        RegisterInventoryWithYaml("mm_dragon_green_wild", 3, 1);
        RegisterInventoryWithYaml("mm_dragon_brown_wild", 3, 1);
        RegisterInventoryWithYaml("mm_dragon_cosmic_wild", 3, 1);
    }
    
    /// <summary>
    /// Uses the prefab name twice: the component system first adds an inventory to the prefab, then
    /// the YAML store records its width and height, 3 by 1 for every caller here. Both calls are
    /// fully qualified because inside this namespace the bare name Inventory resolves to this
    /// class.
    /// </summary>
    private static void RegisterInventoryWithYaml(string prefabName, int width, int height)
    {
        MagicalMounts.Patches.Creature.Systems.Inventory.AddInventoryToGameObject(prefabName);
        MagicalMounts.YAML.Inventory.RegisterInventory(prefabName, width, height);
    }
}

/*
 * Builds one drop pool configuration per boss and hands each to the plugin's shared DropsYaml
 * store under a boss key, then asks that store to finalize and save. RegisterAll is the single
 * entry point: it runs the boss group, then two groups whose bodies are empty, then
 * FinalizeAndSave. Every boss method has the same shape: an object initializer fills a
 * DropPoolConfig, including an Items map of item prefab names to float values, and RegisterBoss
 * passes it on. Every call goes through the null-conditional on DropsYaml, so when that store is
 * null nothing is registered or saved and no exception is raised.
 */
using System.Collections.Generic;
using MagicalMounts.YAML;

namespace MagicalMounts.Registration;

public static class Drop
{
    /// <summary>
    /// FinalizeAndSave is invoked once, after every RegisterBoss call this class makes, so any new
    /// registration group must be called above it to be part of that pass.
    /// </summary>
    public static void RegisterAll()
    {
        RegisterBossDrops();
        RegisterMiniBossDrops();
        RegisterCreatureDrops();
        
        // Apply YAML configurations
        MagicalMountsPlugin.DropsYaml?.FinalizeAndSave();
    }
    
    /// <summary>
    /// Has an empty body, so calling it registers nothing; RegisterAll still calls it, as it does
    /// the mini-boss group below.
    /// </summary>
    private static void RegisterCreatureDrops()
    {
    }
    
    private static void RegisterMiniBossDrops()
    {
    }
    
    private static void RegisterBossDrops()
    {
        // Bosses are registered in this fixed order, and each method builds its own config object,
        // so no two pools share an instance or an Items dictionary.
        RegisterEikthyrDrops();
        RegisterElderDrops();
        RegisterBonemassDrops();
        RegisterModerDrops();
        RegisterYagluthDrops();
        RegisterQueenDrops();
        RegisterFaderDrops();
    }
    
    private static void RegisterEikthyrDrops()
    {
        // Items values total 121: five horse entries at 20, two unicorn entries at 10 and two
        // pegasus entries at 0.5, so each pegasus entry holds one fortieth of a horse entry's
        // value.
        var config = new DropPoolConfig
        {
            Enabled = true,
            DropMode = "chance",
            DropChance = 0.3f,
            MinDrops = 1,
            MaxDrops = 1,
            DropPerPlayer = false,
            ScaleWithPlayers = true,
            PlayerScaleMultiplier = 0.5f,
            AddToInventory = true,
            RewardColor = "#90EE90",
            ItemColor = "#00FF88",
            RewardMessage = "Eikthyr's Blessing",
            RewardSFX = "sfx_mm_horse_idle",
            RewardVFX = "vfx_MeadTamer",
            RewardEmote = "emote_cheer",
            Items = new Dictionary<string, float>
            {
                ["mm_horse_white_summon"] = 20f,
                ["mm_horse_black_summon"] = 20f,
                ["mm_horse_gray_summon"] = 20f,
                ["mm_horse_brown_summon"] = 20f,
                ["mm_horse_palomino_summon"] = 20f,
                ["mm_unicorn_white_summon"] = 10f,
                ["mm_unicorn_black_summon"] = 10f,
                ["mm_pegasus_white_summon"] = 0.5f,
                ["mm_pegasus_black_summon"] = 0.5f
            }
        };
        
        // Here the key matches the name in RewardMessage, but for several later bosses it does
        // not; the string passed to RegisterBoss, not the method name, is the identifier the store
        // receives.
        MagicalMountsPlugin.DropsYaml?.RegisterBoss("Eikthyr", config);
    }
    
    private static void RegisterElderDrops()
    {
        // Same settings as Eikthyr apart from colour, sound and Items; the eight deer entries
        // total 115, and the cosmic entry at 5 is a quarter of a plain entry's 20.
        var config = new DropPoolConfig
        {
            Enabled = true,
            DropMode = "chance",
            DropChance = 0.3f,
            MinDrops = 1,
            MaxDrops = 1,
            DropPerPlayer = false,
            ScaleWithPlayers = true,
            PlayerScaleMultiplier = 0.5f,
            AddToInventory = true,
            RewardColor = "#8B4513",
            ItemColor = "#00FF88",
            RewardMessage = "Elder's Blessing",
            RewardSFX = "sfx_mm_deer_idle",
            RewardVFX = "vfx_MeadTamer",
            RewardEmote = "emote_cheer",
            Items = new Dictionary<string, float>
            {
                ["mm_deer_white_summon"] = 20f,
                ["mm_deer_black_summon"] = 20f,
                ["mm_deer_red_summon"] = 20f,
                ["mm_deer_brown_summon"] = 20f,
                ["mm_deer_white_magic_summon"] = 10f,
                ["mm_deer_black_magic_summon"] = 10f,
                ["mm_deer_red_magic_summon"] = 10f,
                ["mm_deer_cosmic_summon"] = 5f
            }
        };
        
        // Registered under gd_king rather than Elder; changing this string files the pool under a
        // different identifier.
        MagicalMountsPlugin.DropsYaml?.RegisterBoss("gd_king", config);
    }
    
    private static void RegisterBonemassDrops()
    {
        // DropChance falls to 0.25 for this pool and Moder's; Items total 85, with four entries at
        // 20 and the cosmic entry at 5.
        var config = new DropPoolConfig
        {
            Enabled = true,
            DropMode = "chance",
            DropChance = 0.25f,
            MinDrops = 1,
            MaxDrops = 1,
            DropPerPlayer = false,
            ScaleWithPlayers = true,
            PlayerScaleMultiplier = 0.5f,
            AddToInventory = true,
            RewardColor = "#00FF00",
            ItemColor = "#00FF88",
            RewardMessage = "Bonemass's Blessing",
            RewardSFX = "sfx_mm_horse_idle",
            RewardVFX = "vfx_MeadTamer",
            RewardEmote = "emote_cheer",
            Items = new Dictionary<string, float>
            {
                ["mm_undead_fire_summon"] = 20f,
                ["mm_undead_ice_summon"] = 20f,
                ["mm_undead_toxic_summon"] = 20f,
                ["mm_undead_rotten_summon"] = 20f,
                ["mm_undead_cosmic_summon"] = 5f
            }
        };

        MagicalMountsPlugin.DropsYaml?.RegisterBoss("Bonemass", config);
    }

    private static void RegisterModerDrops()
    {
        // Items total 95 across six wolf entries: four at 20, the star entry at 10 and the cosmic
        // entry at 5.
        var config = new DropPoolConfig
        {
            Enabled = true,
            DropMode = "chance",
            DropChance = 0.25f,
            MinDrops = 1,
            MaxDrops = 1,
            DropPerPlayer = false,
            ScaleWithPlayers = true,
            PlayerScaleMultiplier = 0.5f,
            AddToInventory = true,
            RewardColor = "#87CEEB",
            ItemColor = "#00FF88",
            RewardMessage = "Moder's Blessing",
            RewardSFX = "sfx_mm_wolf_idle",
            RewardVFX = "vfx_MeadTamer",
            RewardEmote = "emote_cheer",
            Items = new Dictionary<string, float>
            {
                ["mm_wolf_white_summon"] = 20f,
                ["mm_wolf_black_summon"] = 20f,
                ["mm_wolf_gray_summon"] = 20f,
                ["mm_wolf_timber_summon"] = 20f,
                ["mm_wolf_star_summon"] = 10f,
                ["mm_wolf_cosmic_summon"] = 5f
            }
        };

        // Keyed as Dragon, while the pool is labelled Moder's Blessing and holds wolf summons.
        MagicalMountsPlugin.DropsYaml?.RegisterBoss("Dragon", config);
    }
    
    private static void RegisterYagluthDrops()
    {
        // DropChance is 0.2 for this pool and the Queen's; Items total 95, with two raven entries
        // at 15 sitting between the plain 20s and the cosmic 5.
        var config = new DropPoolConfig
        {
            Enabled = true,
            DropMode = "chance",
            DropChance = 0.2f,
            MinDrops = 1,
            MaxDrops = 1,
            DropPerPlayer = false,
            ScaleWithPlayers = true,
            PlayerScaleMultiplier = 0.5f,
            AddToInventory = true,
            RewardColor = "#FF4500",
            ItemColor = "#00FF88",
            RewardMessage = "Yagluth's Blessing",
            RewardSFX = "sfx_mm_raven_idle",
            RewardVFX = "vfx_MeadTamer",
            RewardEmote = "emote_cheer",
            Items = new Dictionary<string, float>
            {
                ["mm_raven_white_summon"] = 20f,
                ["mm_raven_black_summon"] = 20f,
                ["mm_raven_gray_summon"] = 20f,
                ["mm_raven_blackwhite_summon"] = 15f,
                ["mm_raven_blackyellow_summon"] = 15f,
                ["mm_raven_cosmic_summon"] = 5f
            }
        };
        
        // Keyed as GoblinKing, not Yagluth.
        MagicalMountsPlugin.DropsYaml?.RegisterBoss("GoblinKing", config);
    }
    
    private static void RegisterQueenDrops()
    {
        // Items total 85: four dragon entries at 20 and the cosmic entry at 5.
        var config = new DropPoolConfig
        {
            Enabled = true,
            DropMode = "chance",
            DropChance = 0.2f,
            MinDrops = 1,
            MaxDrops = 1,
            DropPerPlayer = false,
            ScaleWithPlayers = true,
            PlayerScaleMultiplier = 0.5f,
            AddToInventory = true,
            RewardColor = "#9370DB",
            ItemColor = "#00FF88",
            RewardMessage = "Queen's Blessing",
            RewardSFX = "sfx_mm_dragon_idle",
            RewardVFX = "vfx_MeadTamer",
            RewardEmote = "emote_cheer",
            Items = new Dictionary<string, float>
            {
                ["mm_dragon_red_summon"] = 20f,
                ["mm_dragon_black_summon"] = 20f,
                ["mm_dragon_green_summon"] = 20f,
                ["mm_dragon_brown_summon"] = 20f,
                ["mm_dragon_cosmic_summon"] = 5f
            }
        };
        
        // Keyed as SeekerQueen.
        MagicalMountsPlugin.DropsYaml?.RegisterBoss("SeekerQueen", config);
    }

    private static void RegisterFaderDrops()
    {
        // Fader's pool differs from the others: DropMode is one instead of chance, DropChance is
        // 1, DropPerPlayer is true, ItemColor is gold and the emote differs. All nine Items carry
        // the same value 1; five of the six cosmic summons here also appear in earlier pools,
        // mm_horse_cosmic_summon appears only here, and three entries lack the _summon suffix.
        var config = new DropPoolConfig
        {
            Enabled = true,
            DropMode = "one",
            DropChance = 1f,
            MinDrops = 1,
            MaxDrops = 1,
            DropPerPlayer = true,
            ScaleWithPlayers = true,
            PlayerScaleMultiplier = 0.5f,
            AddToInventory = true,
            RewardColor = "#8B0000",
            ItemColor = "#FFD700",
            RewardMessage = "Fader's Blessing",
            RewardSFX = "",
            RewardVFX = "vfx_MeadTamer",
            RewardEmote = "gpower",
            Items = new Dictionary<string, float>
            {
                ["mm_horse_cosmic_summon"] = 1f,
                ["mm_deer_cosmic_summon"] = 1f,
                ["mm_undead_cosmic_summon"] = 1f,
                ["mm_wolf_cosmic_summon"] = 1f,
                ["mm_raven_cosmic_summon"] = 1f,
                ["mm_dragon_cosmic_summon"] = 1f,
                ["mm_unicorn_rainbow"] = 1f,
                ["mm_cosmic_potion"] = 1f,
                ["mm_cosmic_cell"] = 1f
            }
        };

        // Registered last, so this is the final RegisterBoss call before FinalizeAndSave.
        MagicalMountsPlugin.DropsYaml?.RegisterBoss("Fader", config);
    }
}

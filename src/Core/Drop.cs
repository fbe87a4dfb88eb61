using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using MagicalMounts.YAML;
using UnityEngine;

namespace MagicalMounts.Core;

public static class Drop
{
    // Boss reward drops
    private static readonly Dictionary<string, DropPoolConfig> _dropPools = new Dictionary<string, DropPoolConfig>();

    // RPC Constants for cross-client item drops
    private const string RPC_AddItemToInventory = "MagicalMounts_AddItemToInventory";
    private const string RPC_PlayRewardEffects = "MagicalMounts_PlayRewardEffects";
    // The routed-RPC instance the handlers went to; each world's ZNet makes a new one
    private static ZRoutedRpc _registeredRpc = null;
    
    /// <summary>
    /// Register RPC handlers - must be called after ZRoutedRpc is available (during Game.Start)
    /// </summary>
    public static void RegisterRPCs()
    {
        // Handlers are registered once per ZRoutedRpc instance. Each new world brings a new
        // instance that needs them again, and a repeat call on the same instance is a no-op.
        if (_registeredRpc == ZRoutedRpc.instance) return;
        
        // Client receives request to give item to its player
        ZRoutedRpc.instance?.Register<string, string, string, string, string>(RPC_AddItemToInventory, RPC_OnAddItemToInventory);
        
        // Client receives request to play effects on its player
        ZRoutedRpc.instance?.Register<string, string, string>(RPC_PlayRewardEffects, RPC_OnPlayRewardEffects);
        
        // Record the instance only after both handlers are on it, so the guard above matches
        // exactly this instance.
        _registeredRpc = ZRoutedRpc.instance;
    }
    
    /// <summary>
    /// Handler on LOCAL client when receiving item for local player.
    /// In MP, non-owning clients receive this RPC from the owner.
    /// </summary>
    private static void RPC_OnAddItemToInventory(long sender, string prefabName, string rewardMessage, string rewardColor, string itemColor, string bossName)
    {
        // With no local player there is no one to receive the item, so the request is dropped.
        Player localPlayer = Player.m_localPlayer;
        if (localPlayer == null) return;
        
        GameObject prefab = ZNetScene.instance?.GetPrefab(prefabName);
        if (prefab == null) return;
        
        ItemDrop itemDrop = prefab.GetComponent<ItemDrop>();
        if (itemDrop?.m_itemData == null) return;
        
        // Clone so the inventory gets its own item data rather than the prefab's shared instance.
        ItemDrop.ItemData itemData = itemDrop.m_itemData.Clone();
        string itemName = Localization.instance.Localize(itemData.m_shared.m_name);
        
        // Add locally (we're a non-owning client, RPC is from owner)
        if (localPlayer.GetInventory().AddItem(itemData))
        {
            ShowRewardMessage(rewardMessage, rewardColor, itemName, itemColor, bossName);
        }
        else
        {
            // Inventory full - drop at player's feet
            Object.Instantiate(prefab, localPlayer.transform.position + Vector3.up * 0.5f, Quaternion.identity);
            
            // The " (dropped)" suffix tells the player the item went to the ground instead of the
            // inventory.
            ShowRewardMessage(rewardMessage, rewardColor, itemName + " (dropped)", itemColor, bossName);
        }
    }
    
    /// <summary>
    /// Handler on LOCAL client when receiving play effects request for local player.
    /// </summary>
    private static void RPC_OnPlayRewardEffects(long sender, string sfx, string vfx, string emote)
    {
        Player localPlayer = Player.m_localPlayer;
        if (localPlayer == null) return;
        
        // The sender turns null into "" before sending, so empty strings are mapped back to null
        // here.
        PlayRewardEffects(localPlayer, string.IsNullOrEmpty(sfx) ? null : sfx, string.IsNullOrEmpty(vfx) ? null : vfx, string.IsNullOrEmpty(emote) ? null : emote);
    }
    
    /// <summary>
    /// Send RPC to give item to a specific player (call on server)
    /// </summary>
    private static void SendAddItemRPC(long ownerID, string prefabName, string rewardMessage, string rewardColor, string itemColor, string bossName)
    {
        ZRoutedRpc.instance?.InvokeRoutedRPC(ownerID, RPC_AddItemToInventory, prefabName, rewardMessage, rewardColor, itemColor, bossName);
    }
    
    /// <summary>
    /// Send RPC to play effects on a specific player (call on server)
    /// </summary>
    private static void SendPlayEffectsRPC(long ownerID, string sfx, string vfx, string emote)
    {
        // Nulls go out as empty strings. The receiver reads an empty string as "no effect".
        ZRoutedRpc.instance?.InvokeRoutedRPC(ownerID, RPC_PlayRewardEffects, sfx ?? "", vfx ?? "", emote ?? "");
    }
    
    /// <summary>
    /// Show the reward badge, falling back to default text and colors when empty
    /// </summary>
    private static void ShowRewardMessage(string rewardMessage, string rewardColor, string itemName, string itemColor, string bossName)
    {
        // Empty values fall back to the same defaults ProcessDrops uses. Defaults have to be
        // reapplied here because RPC arguments can arrive as empty strings.
        if (string.IsNullOrEmpty(rewardMessage)) rewardMessage = "★ Boss Reward ★";
        if (string.IsNullOrEmpty(rewardColor)) rewardColor = "#FFFF00";
        if (string.IsNullOrEmpty(itemColor)) itemColor = "#00FF88";
        
        Message.ShowBossReward(itemName, rewardMessage, rewardColor, itemColor);
    }
    
    /// <summary>
    /// Register a drop pool configuration for a specific boss
    /// </summary>
    public static void RegisterDropPool(string bossName, DropPoolConfig config)
    {
        // Registering the same boss again replaces its previous pool.
        _dropPools[bossName] = config;
    }
    
    /// <summary>
    /// Clear all drop pool configurations (used during config reload)
    /// </summary>
    public static void ClearDropPools()
    {
        _dropPools.Clear();
    }
    
    /// <summary>
    /// Get drop pool configuration for a boss, or null if not configured
    /// </summary>
    public static DropPoolConfig GetDropPoolConfig(string bossName)
    {
        // Null means this boss has no pool, and the death patch then does nothing.
        return _dropPools.TryGetValue(bossName, out var config) ? config : null;
    }
    
    /// <summary>
    /// Roll a random item from a drop pool dictionary based on weighted chances.
    /// </summary>
    private static string RollItemFromPool(Dictionary<string, float> dropPool)
    {
        if (dropPool == null || dropPool.Count == 0) return null;
        
        // Weights are relative, not percentages. {A: 1, B: 3} gives A a 25% chance and B a 75%
        // chance.
        float totalWeight = dropPool.Values.Sum();
        // An all-zero pool yields no item. So does a pool whose weights sum to zero or less.
        if (totalWeight <= 0f) return null;
        
        // Example: with totals of 1 and 4, a roll of 2.5 passes A (cumulative 1) and stops at B
        // (cumulative 4).
        float roll = Random.Range(0f, totalWeight);
        float cumulative = 0f;
        
        foreach (var kvp in dropPool)
        {
            cumulative += kvp.Value;
            if (roll < cumulative)
            {
                return kvp.Key;
            }
        }
        
        // Reached when the roll equals totalWeight (the float Range includes its max) or rounding
        // leaves cumulative just short, so the first key wins.
        return dropPool.Keys.FirstOrDefault();
    }
    
    /// <summary>
    /// Spawn a single item at the specified position.
    /// Supports both singleplayer (instant inventory) and multiplayer (RPC-based).
    /// </summary>
    /// <param name="prefabName">Prefab name of the item to spawn</param>
    /// <param name="position">Position to spawn at (used if addToInventory is false)</param>
    /// <param name="addToInventory">If true, adds to player inventory instead of spawning in world</param>
    /// <param name="rewardMessage">Configurable reward message (e.g., "★ Boss Reward ★")</param>
    /// <param name="rewardColor">Badge background color (hex, e.g., "#FFFF00")</param>
    /// <param name="itemColor">Item name text color (hex, e.g., "#00FF88")</param>
    /// <param name="bossName">Boss prefab name for icon lookup</param>
    /// <returns>Display name of the item handed out or dropped, null when its prefab is missing</returns>
    private static string SpawnItem(string prefabName, Vector3 position, bool addToInventory, string rewardMessage = "", string rewardColor = "", string itemColor = "", string bossName = "")
    {
        GameObject prefab = ZNetScene.instance?.GetPrefab(prefabName);
        if (prefab == null)
        {
            MagicalMountsPlugin.MagicalMountsLogger.LogWarning($"[Drop] Prefab not found: '{prefabName}'");
            return null;
        }
        
        ItemDrop itemDrop = prefab.GetComponent<ItemDrop>();
        // Without an ItemDrop, the raw prefab name is used as the display name.
        string itemName = itemDrop?.m_itemData != null ? 
            Localization.instance.Localize(itemDrop.m_itemData.m_shared.m_name) : prefabName;
        
        // Inventory mode hands one copy to every player within 50 m, not just one player.
        if (addToInventory)
        {
            // Get nearby players for MP support
            List<Player> nearbyPlayers = GetNearbyPlayers(position);
            
            foreach (Player player in nearbyPlayers)
            {
                if (player == null) continue;
                
                // Check if this is the local player
                if (player == Player.m_localPlayer)
                {
                    // Local player: give directly
                    if (TryAddItemLocally(player, prefab, prefabName))
                    {
                        ShowRewardMessage(rewardMessage, rewardColor, itemName, itemColor, bossName);
                    }
                }
                else
                {
                    // Send RPC to remote client
                    long ownerID = player.m_nview?.GetZDO()?.GetOwner() ?? 0;
                    // An owner id of 0 means no peer could be resolved, so that player gets
                    // nothing.
                    if (ownerID != 0)
                    {
                        SendAddItemRPC(ownerID, prefabName, rewardMessage, rewardColor, itemColor, bossName);
                    }
                }
            }
            
            return itemName;
        }
        else
        {
            // Drop in the world - no RPC needed, creates ZNetView; the caller announces it
            Object.Instantiate(prefab, position + Vector3.up * 0.5f, Quaternion.identity);
            return itemName;
        }
    }
    
    /// <summary>
    /// Try to add item directly to local player's inventory (SP/server only)
    /// </summary>
    private static bool TryAddItemLocally(Player player, GameObject prefab, string prefabName)
    {
        if (player?.GetInventory() == null) return false;
        
        ItemDrop itemDrop = prefab.GetComponent<ItemDrop>();
        if (itemDrop?.m_itemData == null) return false;
        
        // A clone keeps the prefab's item data out of the inventory.
        ItemDrop.ItemData itemData = itemDrop.m_itemData.Clone();
        
        if (player.GetInventory().AddItem(itemData))
        {
            return true;
        }
        else
        {
            // Inventory full - drop at player's feet
            Object.Instantiate(prefab, player.transform.position + Vector3.up * 0.5f, Quaternion.identity);
            return false;
        }
    }
    
    /// <summary>
    /// Play reward effects (sound, visual, emote) on a player locally.
    /// </summary>
    private static void PlayRewardEffects(Player player, string sfx, string vfx, string emote)
    {
        if (player == null) return;
        
        if (!string.IsNullOrEmpty(sfx))
        {
            GameObject sfxPrefab = ZNetScene.instance?.GetPrefab(sfx);
            if (sfxPrefab != null)
            {
                // Effects spawn at the player's position and are not parented to the player.
                Object.Instantiate(sfxPrefab, player.transform.position, Quaternion.identity);
            }
        }
        
        if (!string.IsNullOrEmpty(vfx))
        {
            GameObject vfxPrefab = ZNetScene.instance?.GetPrefab(vfx);
            if (vfxPrefab != null)
            {
                Object.Instantiate(vfxPrefab, player.transform.position, Quaternion.identity);
            }
        }
        
        // Play emote animation on player's character
        if (!string.IsNullOrEmpty(emote))
        {
            Animator animator = player.GetComponentInChildren<Animator>();
            // The emote string is used as an Animator trigger name. A name the animator lacks does
            // nothing visible.
            animator?.SetTrigger(emote);
        }
    }
    
    /// <summary>
    /// Check if character is a boss
    /// </summary>
    private static bool IsBoss(Character character)
    {
        return character != null && character.IsBoss();
    }
    
    /// <summary>
    /// Get nearby players for drop processing
    /// </summary>
    private static List<Player> GetNearbyPlayers(Vector3 position, float radius = 50f)
    {
        List<Player> players = new List<Player>();
        // The radius is in world units around the drop position. 50 is the default for both reward
        // delivery and scaling.
        Player.GetPlayersInRange(position, radius, players);
        return players;
    }
    
    /// <summary>
    /// Get the number of players near a position for scaling calculations
    /// </summary>
    private static int GetNearbyPlayerCount(Vector3 position, float radius = 50f)
    {
        return GetNearbyPlayers(position, radius).Count;
    }
    
    /// <summary>
    /// Process drops for a boss death.
    /// Layering: ScaleWithPlayers → DropMode → SpawnItem (canonical reward display).
    /// </summary>
    private static void ProcessDrops(DropPoolConfig config, Character boss, Vector3 position, string prefabName)
    {
        // An empty pool or an explicitly disabled pool gives nothing. A missing Enabled value
        // counts as enabled.
        if (config.Items == null || config.Items.Count == 0)
            return;
        
        if (config.Enabled == false)
            return;
        
        // ===== Extract config with defaults =====
        float dropChance = config.DropChance ?? 1.0f;
        int playerCount = 1;
        bool dropPerPlayer = config.DropPerPlayer ?? false;
        bool addToInventory = config.AddToInventory ?? false;
        // `??` only replaces null. An empty string passes through to ShowRewardMessage, which
        // applies the defaults.
        string rewardMessage = config.RewardMessage ?? "★ Boss Reward ★";
        string rewardColor = config.RewardColor ?? "#FFFF00";
        string itemColor = config.ItemColor ?? "#00FF88";
        string rewardSFX = config.RewardSFX;
        string rewardVFX = config.RewardVFX;
        string rewardEmote = config.RewardEmote;
        
        // ===== ScaleWithPlayers - adjust drop chance based on party size =====
        // Only applies when DropPerPlayer is off
        playerCount = GetNearbyPlayerCount(position);
        // Example: DropChance 0.3, 3 players and a multiplier of 0.5 give 0.3 + 2 × 0.5 = 1.3,
        // capped at 1.0. This only affects the "chance" and "chancemultiple" modes.
        if (config.ScaleWithPlayers == true && !dropPerPlayer && playerCount > 1)
        {
            float baseScale = config.PlayerScaleMultiplier ?? 0.5f;
            dropChance += (playerCount - 1) * baseScale;
            dropChance = Mathf.Min(dropChance, 1.0f);
        }
        
        // Determine drop mode
        var dropMode = config.DropMode?.ToLower() ?? "chance";
        // Inventory rewards already reach every nearby player inside SpawnItem, so repeating per
        // player would multiply them.
        int numIterations = dropPerPlayer && !addToInventory ? playerCount : 1;
        
        // Process drops (once per player if DropPerPlayer is true; an inventory reward already goes to each player near)
        for (int i = 0; i < numIterations; i++)
        {
            switch (dropMode)
            {
                case "one":
                    DropOneItem(config.Items, position, prefabName, addToInventory, rewardMessage, rewardColor, itemColor, rewardSFX, rewardVFX, rewardEmote);
                    break;
                    
                case "multiple":
                    int minDrops = config.MinDrops ?? 1;
                    int maxDrops = config.MaxDrops ?? 1;
                    
                    // ScaleWithPlayers: +playerScale per additional player to item count
                    if (config.ScaleWithPlayers == true && !dropPerPlayer)
                    {
                        if (playerCount > 1)
                        {
                            // Example: with a multiplier of 0.5, 3 players give a bonus of
                            // RoundToInt(1.0) = 1. With 2 players, RoundToInt(0.5) rounds to even
                            // and gives 0.
                            int countBonus = Mathf.RoundToInt((playerCount - 1) * (config.PlayerScaleMultiplier ?? 0.5f));
                            minDrops += countBonus;
                            maxDrops += countBonus;
                        }
                    }
                    
                    DropMultipleItems(config.Items, position, minDrops, maxDrops, prefabName, addToInventory, rewardMessage, rewardColor, itemColor, rewardSFX, rewardVFX, rewardEmote);
                    break;
                    
                case "all":
                    DropAllItems(config.Items, position, prefabName, addToInventory, rewardMessage, rewardColor, itemColor, rewardSFX, rewardVFX, rewardEmote);
                    break;
                    
                case "chancemultiple":
                    DropChanceMultiple(config.Items, position, dropChance, prefabName, addToInventory, rewardMessage, rewardColor, itemColor, rewardSFX, rewardVFX, rewardEmote);
                    break;
                    
                case "chance":
                    // Random.value includes 1, so the test uses <=. A dropChance of 1.0 always
                    // drops.
                    if (Random.value <= dropChance)
                    {
                        DropOneItem(config.Items, position, prefabName, addToInventory, rewardMessage, rewardColor, itemColor, rewardSFX, rewardVFX, rewardEmote);
                    }
                    break;
                    
                default:
                    break;
            }
        }
    }
    
    /// <summary>
    /// Drop one item from the pool based on weighted chances
    /// </summary>
    private static void DropOneItem(Dictionary<string, float> dropPool, Vector3 position, string bossName, bool addToInventory, 
        string rewardMessage, string rewardColor, string itemColor, string rewardSFX, string rewardVFX, string rewardEmote)
    {
        string itemToDrop = RollItemFromPool(dropPool);
        
        if (string.IsNullOrEmpty(itemToDrop))
        {
            return;
        }
        
        // Spawn with configurable options - inventory rewards show their badge in SpawnItem/RPC path
        string itemName = SpawnItem(itemToDrop, position, addToInventory, rewardMessage, rewardColor, itemColor, bossName);
        
        if (!string.IsNullOrEmpty(itemName))
        {
            // Show badge directly only for world drops
            if (!addToInventory)
            {
                Message.ShowBossReward(itemName, rewardMessage, rewardColor, itemColor);
            }
            // Effects play only when an item actually resolved to a prefab.
            PlayRewardEffectsOnNearbyPlayers(position, rewardSFX, rewardVFX, rewardEmote);
        }
    }
    
    /// <summary>
    /// Drop multiple items from the pool (rolls N times)
    /// </summary>
    private static void DropMultipleItems(Dictionary<string, float> dropPool, Vector3 position, int min, int max, string bossName, bool addToInventory,
        string rewardMessage, string rewardColor, string itemColor, string rewardSFX, string rewardVFX, string rewardEmote)
    {
        if (dropPool == null) return;
        
        // The int Range excludes its max, hence +1. Min 1 and max 3 give 1, 2 or 3 rolls, and the
        // same item can repeat.
        int numDrops = Random.Range(min, max + 1);
        List<string> droppedItems = new List<string>();
        
        for (int i = 0; i < numDrops; i++)
        {
            string itemToDrop = RollItemFromPool(dropPool);
            if (!string.IsNullOrEmpty(itemToDrop))
            {
                string itemName = SpawnItem(itemToDrop, position, addToInventory, rewardMessage, rewardColor, itemColor, bossName);
                if (!string.IsNullOrEmpty(itemName))
                {
                    droppedItems.Add(itemName);
                }
            }
        }
        
        // Show all drops with configurable colors
        if (droppedItems.Count > 0)
        {
            if (!addToInventory)
            {
                Message.ShowBossReward(droppedItems, rewardMessage, rewardColor, itemColor);
            }
            PlayRewardEffectsOnNearbyPlayers(position, rewardSFX, rewardVFX, rewardEmote);
        }
    }
    
    /// <summary>
    /// Drop all items from the pool
    /// </summary>
    private static void DropAllItems(Dictionary<string, float> dropPool, Vector3 position, string bossName, bool addToInventory,
        string rewardMessage, string rewardColor, string itemColor, string rewardSFX, string rewardVFX, string rewardEmote)
    {
        if (dropPool == null) return;
        
        List<string> droppedItems = new List<string>();
        
        // Weights are ignored here. Every key drops exactly once.
        foreach (string prefab in dropPool.Keys)
        {
            string itemName = SpawnItem(prefab, position, addToInventory, rewardMessage, rewardColor, itemColor, bossName);
            if (!string.IsNullOrEmpty(itemName))
            {
                droppedItems.Add(itemName);
            }
        }
        
        // Show all drops with configurable colors
        if (droppedItems.Count > 0)
        {
            if (!addToInventory)
            {
                Message.ShowBossReward(droppedItems, rewardMessage, rewardColor, itemColor);
            }
            PlayRewardEffectsOnNearbyPlayers(position, rewardSFX, rewardVFX, rewardEmote);
        }
    }
    
    /// <summary>
    /// Play visual effects on all nearby players
    /// </summary>
    private static void PlayRewardEffectsOnNearbyPlayers(Vector3 position, string sfx, string vfx, string emote)
    {
        List<Player> nearbyPlayers = GetNearbyPlayers(position);
        foreach (Player player in nearbyPlayers)
        {
            // A remote player's effects play on its own machine
            long ownerID = player == Player.m_localPlayer ? 0 : player?.m_nview?.GetZDO()?.GetOwner() ?? 0;
            if (ownerID != 0) SendPlayEffectsRPC(ownerID, sfx, vfx, emote);
            else PlayRewardEffects(player, sfx, vfx, emote);
        }
    }
    
    /// <summary>
    /// Check each item independently - each has its own drop chance
    /// </summary>
    private static void DropChanceMultiple(Dictionary<string, float> dropPool, Vector3 position, float dropChance, string bossName, bool addToInventory,
        string rewardMessage, string rewardColor, string itemColor, string rewardSFX, string rewardVFX, string rewardEmote)
    {
        if (dropPool == null) return;
        
        List<string> droppedItems = new List<string>();
        
        // Weights are ignored. Every key gets the same independent dropChance roll.
        foreach (string itemPrefab in dropPool.Keys)
        {
            // Check each item independently with the drop chance
            if (Random.value <= dropChance)
            {
                string itemName = SpawnItem(itemPrefab, position, addToInventory, rewardMessage, rewardColor, itemColor, bossName);
                if (!string.IsNullOrEmpty(itemName))
                {
                    droppedItems.Add(itemName);
                }
            }
        }
        
        // Show all drops with configurable colors
        if (droppedItems.Count > 0)
        {
            if (!addToInventory)
            {
                Message.ShowBossReward(droppedItems, rewardMessage, rewardColor, itemColor);
            }
            PlayRewardEffectsOnNearbyPlayers(position, rewardSFX, rewardVFX, rewardEmote);
        }
    }

    #region Patches
    
    /// <summary>
    /// Patch to register RPC handlers when Game starts.
    /// This ensures ZRoutedRpc.instance exists.
    /// </summary>
    [HarmonyPatch(typeof(Game), "Start")]
    public static class Game_Start_Patch
    {
        [HarmonyPostfix]
        private static void Postfix()
        {
            Drop.RegisterRPCs();
        }
    }
    
    /// <summary>
    /// A postfix, so the original OnDeath still runs and the boss keeps its normal drops. The pool
    /// adds to them.
    /// </summary>
    [HarmonyPatch(typeof(CharacterDrop), "OnDeath")]
    public static class CharacterDrop_OnDeath_Patch
    {
        [HarmonyPostfix]
        private static void Postfix(CharacterDrop __instance)
        {
            // Owner authority
            ZNetView nview = __instance?.GetComponent<ZNetView>();
            // Only the owner processes the death, so rewards are given once across clients. A
            // missing or invalid view falls through and processes locally.
            if (nview != null && nview.IsValid() && !nview.IsOwner()) return;
            
            if (__instance?.m_character == null) return;
            if (!Drop.IsBoss(__instance.m_character)) return;
            
            // The pool is keyed by this prefab name, so RegisterDropPool must use the same name.
            string prefabName = global::Utils.GetPrefabName(__instance.gameObject);
            var config = Drop.GetDropPoolConfig(prefabName);
            
            if (config == null)
                return;
            
            Drop.ProcessDrops(config, __instance.m_character, __instance.transform.position, prefabName);
        }
    }
    
    #endregion
}

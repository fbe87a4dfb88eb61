using HarmonyLib;
using MagicalMounts.Core.MountController;

namespace MagicalMounts.Patches.MountController;

/// <summary>
/// Patches to prevent creature attacks when player has building pieces or a tool in hand.
/// </summary>
public static class CreatureBehaviorPatches
{
    /// <summary>
    /// Prevent mounted creature MonsterAI attacks when player has building pieces or a tool.
    /// </summary>
    [HarmonyPatch(typeof(MonsterAI), nameof(MonsterAI.DoAttack))]
    public static class BlockMonsterAttackWithHammer
    {
        /// <summary>
        /// Returning false skips DoAttack, but only for the AI of the creature the local player is
        /// riding.
        /// </summary>
        private static bool Prefix(MonsterAI __instance)
        {
            // Find the player and their mounted creature
            Player? player = Player.m_localPlayer;
            if (player == null || !player.IsRiding()) return true;
            if (player.m_doodadController is not Sadle saddle) return true;
            // Other creatures' AI is compared by instance and left untouched.
            if (saddle.m_monsterAI != __instance) return true; // This isn't our mounted creature
            
            // Check if player has building pieces or a tool
            ItemDrop.ItemData? rightItem = player.GetRightItem();
            ItemDrop.ItemData? leftItem = player.GetLeftItem();
            
            // A non-null build piece table marks building tools such as a hammer; the Tool type
            // covers other tools. Either hand counts.
            if (rightItem?.m_shared.m_buildPieces != null || rightItem?.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Tool)
                return false; // Block attack
            
            if (leftItem?.m_shared.m_buildPieces != null || leftItem?.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Tool)
                return false; // Block attack
            
            return true; // Allow attack
        }
    }

    /// <summary>
    /// Prevent mounted creature Humanoid attacks when player has building pieces or a tool.
    /// </summary>
    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.StartAttack))]
    public static class BlockHumanoidAttackWithHammer
    {
        /// <summary>
        /// The player is excluded so the rider's own attacks go through. This also stops the
        /// StartAttack calls made by the mount attack handling.
        /// </summary>
        private static bool Prefix(Humanoid __instance)
        {
            // Only apply to non-player humanoids (mounted creatures are Humanoids)
            if (__instance.IsPlayer()) return true;
            
            // Find the player and their mounted creature
            Player? player = Player.m_localPlayer;
            if (player == null || !player.IsRiding()) return true;
            if (player.m_doodadController is not Sadle saddle) return true;
            if (saddle.m_character != __instance) return true; // This isn't our mounted creature
            
            // Check if player has building pieces or a tool
            ItemDrop.ItemData? rightItem = player.GetRightItem();
            ItemDrop.ItemData? leftItem = player.GetLeftItem();
            
            if (rightItem?.m_shared.m_buildPieces != null || rightItem?.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Tool)
                return false; // Block attack
            
            if (leftItem?.m_shared.m_buildPieces != null || leftItem?.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Tool)
                return false; // Block attack
            
            return true; // Allow attack
        }
    }
}

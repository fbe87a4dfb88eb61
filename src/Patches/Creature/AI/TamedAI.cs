using HarmonyLib;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.AI;

/// <summary>
/// Patches MonsterAI and BaseAI to keep tamed creatures that are ridden, following or staying
/// out of combat unless they (or their owner) were recently attacked.
/// </summary>
[HarmonyPatch]
public static class TamedAI
{
    /// <summary>
    /// Seconds, compared against m_timeSinceHurt. A hit 4 s ago counts as recent, and one 6 s ago
    /// does not.
    /// </summary>
    private const float ATTACK_REACTION_WINDOW = 5f;
    /// <summary>
    /// A hit on the rider counts for a shorter time than a hit on the creature itself.
    /// </summary>
    private const float RIDER_ATTACK_REACTION_WINDOW = 3f;
    
    /// <summary>
    /// Prefix on MonsterAI.UpdateAI for tamed creatures.
    /// The original UpdateAI always runs afterwards.
    /// </summary>
    [HarmonyPatch(typeof(MonsterAI), "UpdateAI")]
    [HarmonyPrefix]
    private static bool UpdateAI_Prefix(MonsterAI __instance, float dt, ref bool __result)
    {
        // Only apply to our creatures
        if (!IsOurCreature(__instance))
            return true;
        
        // Only apply to tamed creatures
        if (!__instance.m_character.IsTamed())
            return true;
        
        // Get the tameable component
        Tameable tameable = __instance.GetComponent<Tameable>();
        if (tameable == null)
            return true;
        
        // Check if creature is being ridden
        bool isBeingRidden = IsBeingRidden(__instance, tameable);
        
        // Check if in stay mode
        bool isInStayMode = IsInStayMode(__instance);
        
        // Check if recently attacked
        bool recentlyAttacked = WasRecentlyAttacked(__instance);
        
        // If being ridden and NOT recently attacked, allow original behavior
        if (isBeingRidden && !recentlyAttacked)
        {
            return true;
        }
        
        // If in stay mode and NOT recently attacked, allow original behavior
        if (isInStayMode && !recentlyAttacked)
        {
            return true;
        }
        
        // All other cases: allow original behavior
        return true;
    }
    
    /// <summary>
    /// Prefix for MonsterAI.SetAlerted to prevent tamed creatures from becoming alerted.
    /// </summary>
    [HarmonyPatch(typeof(MonsterAI), "SetAlerted")]
    [HarmonyPrefix]
    private static bool SetAlerted_Prefix(MonsterAI __instance, bool alert)
    {
        // Only apply to our creatures
        if (!IsOurCreature(__instance))
            return true;
        
        // Only apply to tamed creatures
        if (!__instance.m_character.IsTamed())
            return true;
        
        // Only block alerting (setting to true) when in behavior modes
        if (alert)
        {
            Tameable tameable = __instance.GetComponent<Tameable>();
            bool isBeingRidden = tameable != null && IsBeingRidden(__instance, tameable);
            bool isInStayMode = IsInStayMode(__instance);
            bool isInFollowMode = IsInFollowMode(__instance);
            
            if (isBeingRidden || isInStayMode || isInFollowMode)
            {
                // Allow alerting ONLY if attacked or owner was attacked
                bool recentlyAttacked = WasRecentlyAttacked(__instance) || (isInFollowMode && WasOwnerRecentlyAttacked(__instance));
                
                if (!recentlyAttacked)
                {
                    // Skipping the original leaves the alert state unchanged.
                    return false; // Block - don't allow alerting
                }
            }
        }
        
        return true; // Allow other cases
    }
    
    /// <summary>
    /// Prefix on BaseAI.Flee to prevent tamed creatures in special modes from fleeing autonomously.
    /// Only allow fleeing if recently attacked.
    /// </summary>
    [HarmonyPatch(typeof(BaseAI), "Flee")]
    [HarmonyPrefix]
    private static bool Flee_Prefix(BaseAI __instance, ref bool __result)
    {
        MonsterAI monsterAI = __instance as MonsterAI;
        // Flee lives on BaseAI. Any AI that is not a MonsterAI keeps the original behaviour.
        if (monsterAI == null) return true;
        
        // Only apply to our creatures that are tamed
        if (!IsOurCreature(monsterAI) || !__instance.m_character.IsTamed())
            return true;
        
        Tameable tameable = __instance.GetComponent<Tameable>();
        bool isBeingRidden = tameable != null && IsBeingRidden(monsterAI, tameable);
        bool isInStayMode = IsInStayMode(monsterAI);
        bool isInFollowMode = IsInFollowMode(monsterAI);
        
        if (isBeingRidden || isInStayMode || isInFollowMode)
        {
            // Only allow fleeing if recently attacked or owner was attacked
            bool recentlyAttacked = WasRecentlyAttacked(monsterAI) || (isInFollowMode && WasOwnerRecentlyAttacked(monsterAI));
            if (!recentlyAttacked)
            {
                // Reports "not fleeing" to the caller while skipping the original.
                __result = false;
                return false; // Skip original, don't flee
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Prefix on BaseAI.AvoidFire to prevent tamed creatures in special modes from avoiding fire.
    /// </summary>
    [HarmonyPatch(typeof(BaseAI), "AvoidFire")]
    [HarmonyPrefix]
    private static bool AvoidFire_Prefix(BaseAI __instance, ref bool __result)
    {
        MonsterAI monsterAI = __instance as MonsterAI;
        if (monsterAI == null) return true;
        
        // Only apply to our creatures that are tamed
        if (!IsOurCreature(monsterAI) || !__instance.m_character.IsTamed())
            return true;
        
        Tameable tameable = __instance.GetComponent<Tameable>();
        bool isBeingRidden = tameable != null && IsBeingRidden(monsterAI, tameable);
        bool isInStayMode = IsInStayMode(monsterAI);
        bool isInFollowMode = IsInFollowMode(monsterAI);
        
        // In special modes, creatures should NOT avoid fire
        if (isBeingRidden || isInStayMode || isInFollowMode)
        {
            __result = false;
            return false; // Skip original, don't avoid fire
        }
        
        return true;
    }
    
    /// <summary>
    /// Prefix on BaseAI.FindEnemy to prevent tamed creatures in special modes from finding enemies.
    /// </summary>
    [HarmonyPatch(typeof(BaseAI), "FindEnemy")]
    [HarmonyPrefix]
    private static bool FindEnemy_Prefix(BaseAI __instance, ref Character __result)
    {
        MonsterAI monsterAI = __instance as MonsterAI;
        if (monsterAI == null) return true;
        
        // Only apply to our creatures that are tamed
        if (!IsOurCreature(monsterAI) || !monsterAI.m_character.IsTamed())
            return true;
        
        Tameable tameable = monsterAI.GetComponent<Tameable>();
        bool isBeingRidden = tameable != null && IsBeingRidden(monsterAI, tameable);
        bool isInStayMode = IsInStayMode(monsterAI);
        bool isInFollowMode = IsInFollowMode(monsterAI);
        
        // In special modes, creatures should NOT find new enemies unless recently attacked
        if (isBeingRidden || isInStayMode || isInFollowMode)
        {
            // Allow finding enemies if recently attacked or owner was attacked
            bool recentlyAttacked = WasRecentlyAttacked(monsterAI) || (isInFollowMode && WasOwnerRecentlyAttacked(monsterAI));
            if (!recentlyAttacked)
            {
                // A null result tells the caller no enemy was found.
                __result = null; // No enemy found
                return false; // Skip original, don't find enemies
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Prefix on MonsterAI.UpdateTarget to prevent tamed creatures in special modes from targeting characters.
    /// </summary>
    [HarmonyPatch(typeof(MonsterAI), "UpdateTarget")]
    [HarmonyPrefix]
    private static bool UpdateTarget_Prefix(MonsterAI __instance)
    {
        // Only apply to our creatures
        if (!IsOurCreature(__instance))
            return true;
        
        // Only apply to tamed creatures
        if (!__instance.m_character.IsTamed())
            return true;
        
        Tameable tameable = __instance.GetComponent<Tameable>();
        bool isBeingRidden = tameable != null && IsBeingRidden(__instance, tameable);
        bool isInStayMode = IsInStayMode(__instance);
        bool isInFollowMode = IsInFollowMode(__instance);
        
        // In special modes, skip target updating unless recently attacked
        if (isBeingRidden || isInStayMode || isInFollowMode)
        {
            // Allow target updating if recently attacked or owner was attacked
            bool recentlyAttacked = WasRecentlyAttacked(__instance) || (isInFollowMode && WasOwnerRecentlyAttacked(__instance));
            if (!recentlyAttacked)
            {
                // UpdateTarget returns nothing, so skipping it just leaves the current target
                // untouched for this tick.
                return false; // Skip original UpdateTarget, don't target characters
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Check if the MonsterAI belongs to one of our tamed creatures
    /// </summary>
    private static bool IsOurCreature(MonsterAI monsterAI)
    {
        if (monsterAI == null)
            return false;
        
        string prefabName = global::Utils.GetPrefabName(monsterAI.gameObject);
        // The "mm_" prefix marks this mod's prefabs, and the match is case-sensitive. Every other
        // creature skips all of these patches.
        return prefabName.StartsWith("mm_");
    }
    
    /// <summary>
    /// Check if the creature is being ridden
    /// </summary>
    private static bool IsBeingRidden(MonsterAI monsterAI, Tameable tameable)
    {
        if (tameable == null || tameable.m_saddle == null)
            return false;
        
        // Being ridden means the saddle currently has a valid user.
        return tameable.m_saddle.HaveValidUser();
    }
    
    /// <summary>
    /// Check if the creature is in stay mode
    /// </summary>
    private static bool IsInStayMode(MonsterAI monsterAI)
    {
        // A creature with a follow target is never in stay mode, so stay and follow never both
        // hold.
        if (monsterAI.GetFollowTarget() != null)
            return false; // If following, not in stay mode
            
        ZNetView nview = monsterAI.GetComponent<ZNetView>();
        if (nview == null || !nview.IsValid())
            return false;
            
        ZDO zdo = nview.GetZDO();
        if (zdo == null)
            return false;
            
        // Stay mode is read from the synced patrol flag on the ZDO, which defaults to false.
        return zdo.GetBool(ZDOVars.s_patrol, false);
    }
    
    /// <summary>
    /// Check if the creature is in follow mode
    /// </summary>
    private static bool IsInFollowMode(MonsterAI monsterAI)
    {
        return monsterAI.GetFollowTarget() != null;
    }
    
    /// <summary>
    /// Check if the follow target (owner) was recently attacked
    /// </summary>
    private static bool WasOwnerRecentlyAttacked(MonsterAI monsterAI)
    {
        GameObject followTarget = monsterAI.GetFollowTarget();
        if (followTarget == null)
            return false;
        
        // Check if follow target is a player
        Player owner = followTarget.GetComponent<Player>();
        if (owner == null)
            return false;
        
        // Check if owner was recently hurt
        float ownerTimeSinceHurt = Traverse.Create(owner).Field("m_timeSinceHurt").GetValue<float>();
        return ownerTimeSinceHurt < ATTACK_REACTION_WINDOW;
    }
    
    /// <summary>
    /// Check if the creature was recently attacked (including from rider)
    /// </summary>
    private static bool WasRecentlyAttacked(MonsterAI monsterAI)
    {
        // Check if creature was hurt
        float timeSinceHurt = Traverse.Create(monsterAI).Field("m_timeSinceHurt").GetValue<float>();
        if (timeSinceHurt < ATTACK_REACTION_WINDOW)
            return true;
            
        // Check if rider was attacked (backup check)
        Tameable tameable = monsterAI.GetComponent<Tameable>();
        // This is a backup for when the creature itself was not hurt. A rider hit within 3 s also
        // counts.
        if (tameable != null && tameable.m_saddle != null && tameable.m_saddle.HaveValidUser())
        {
            Player rider = GetRider(tameable);
            if (rider != null)
            {
                float riderTimeSinceHurt = Traverse.Create(rider).Field("m_timeSinceHurt").GetValue<float>();
                if (riderTimeSinceHurt < RIDER_ATTACK_REACTION_WINDOW)
                    return true;
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Get the rider (user) of the saddle
    /// </summary>
    private static Player GetRider(Tameable tameable)
    {
        if (tameable == null || tameable.m_saddle == null)
            return null;
        
        ZNetView saddleNview = tameable.m_saddle.GetComponent<ZNetView>();
        if (saddleNview == null || !saddleNview.IsValid())
            return null;
            
        ZDO saddleZDO = saddleNview.GetZDO();
        if (saddleZDO == null)
            return null;
            
        // The saddle's ZDO stores the rider's user id. 0 means no one is seated.
        long userID = saddleZDO.GetLong(ZDOVars.s_user, 0);
        if (userID == 0)
            return null;
            
        // A linear scan that matches each player's ZDOID user id against the stored id. It returns
        // null when the rider is not loaded here.
        foreach (Player player in Player.GetAllPlayers())
        {
            if (player.GetZDOID().UserID == userID)
                return player;
        }
            
        return null;
    }
}

/*
 * Tamed creatures get a mood label that replaces the status string shown by Tameable, but only for
 * prefabs whose names start with "mm_". A successful plain interaction records the current time in
 * a shared dictionary. GetMoodState reads that time back and reports Happy for a short window
 * afterwards. Destroying the creature removes its entry.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using MagicalMounts;

namespace MagicalMounts.Patches.Creature.AI
{
    public static class Mood
    {
        public enum MoodState { Content, Happy, Hurt, Angry, Scared, Suspicious }

        private const float HappyDuration = 10f;
        /// <summary>
        /// Maps a Tameable's instance ID to the Time.time of its last successful pet.
        /// Interact_Postfix writes it, GetMoodState reads it, and OnDestroy_Postfix removes it.
        /// </summary>
        private static readonly Dictionary<int, float> _lastPetTimes = new();

        public static MoodState GetMoodState(Character character)
        {
            if (character == null) return MoodState.Content;

            Tameable? tameable = character.GetComponent<Tameable>();
            MonsterAI? monsterAI = character.GetComponent<MonsterAI>();

            // Priority: Hurt > Happy > Angry > Suspicious > Content
            // Use 0.5f as hurt threshold (50% health)
            if (character.GetHealthPercentage() < 0.5f) return MoodState.Hurt;
            if (tameable != null && _lastPetTimes.TryGetValue(tameable.GetInstanceID(), out float petTime))
            {
                // Strict comparison: a creature petted at 100s reads Happy at 109.9s but not at
                // 110s, and then falls through to the later checks.
                if (Time.time - petTime < HappyDuration) return MoodState.Happy;
            }
            // Alert is checked before target, so a creature that is both alerted and has a target
            // reads Angry, not Suspicious.
            if (monsterAI != null && monsterAI.IsAlerted()) return MoodState.Angry;
            if (monsterAI != null && monsterAI.HaveTarget()) return MoodState.Suspicious;
            return MoodState.Content;
        }

        public static string GetMoodText(MoodState mood)
        {
            return mood switch
            {
                MoodState.Happy => "Happy",
                MoodState.Hurt => "Hurt",
                MoodState.Angry => "Angry",
                MoodState.Scared => "Scared",
                MoodState.Suspicious => "Suspicious",
                _ => "Content"
            };
        }

        [HarmonyPatch(typeof(Tameable))]
        public static class TameableMoodPatches
        {
            [HarmonyPatch("GetStatusString")]
            [HarmonyPostfix]
            public static void GetStatusString_Postfix(Tameable __instance, ref string __result)
            {
                if (__instance == null || __instance.m_character == null) return;
                string prefabName = global::Utils.GetPrefabName(__instance.gameObject);
                // Other tameables keep the game's own status string.
                if (!prefabName.StartsWith("mm_")) return;
                var mood = GetMoodState(__instance.m_character);
                // Overwrites the whole result rather than appending to it.
                __result = GetMoodText(mood);
            }

            [HarmonyPatch("Interact")]
            [HarmonyPostfix]
            public static void Interact_Postfix(Tameable __instance, bool __result, bool hold, bool alt)
            {
                // Only a successful interaction that is neither held nor alternate counts as
                // petting.
                if (!__result || hold || alt) return;
                if (__instance == null) return;
                string prefabName = global::Utils.GetPrefabName(__instance.gameObject);
                if (!prefabName.StartsWith("mm_")) return;
                _lastPetTimes[__instance.GetInstanceID()] = Time.time;
            }
        }

        [HarmonyPatch(typeof(Character))]
        public static class CharacterMoodPatches
        {
            [HarmonyPatch("OnDestroy")]
            [HarmonyPostfix]
            public static void OnDestroy_Postfix(Character __instance)
            {
                if (__instance == null) return;
                Tameable? tameable = __instance.GetComponent<Tameable>();
                if (tameable != null)
                {
                    // Uses the Tameable's instance ID, the same key Interact_Postfix stored, so
                    // the lookup matches.
                    _lastPetTimes.Remove(tameable.GetInstanceID());
                }
            }
        }
    }
}

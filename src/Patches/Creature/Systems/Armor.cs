using HarmonyLib;
using UnityEngine;

namespace MagicalMounts.Patches.Creature.Systems;

/// <summary>
/// A buffer that takes hits before health does (Damage scales or cancels the hit by what is left)
/// and refills after the creature has been out of combat for the regen delay, or while it rests.
/// The current amount is kept in the creature's ZDO, so it survives reloads and every client's
/// health bars read the same value.
/// </summary>
public class Armor : MonoBehaviour
{
    private static readonly int s_ArmorKey = "mm_armor".GetStableHashCode();
    private ZNetView nview = null;
    private float maxArmor;
    private float regenRate;
    private float regenDelay;
    private float lastCombatTime = -999f;

    private void Awake() => nview = GetComponent<ZNetView>();

    public void Initialize(float max, float rate, float delay)
    {
        maxArmor = max;
        regenRate = rate;
        regenDelay = delay;
    }

    /// <summary>
    /// Only the ZDO owner regenerates, as it is the one that takes the hits.
    /// </summary>
    private void Update()
    {
        if (nview && nview.IsValid() && nview.IsOwner() && Time.time - lastCombatTime >= regenDelay)
            RestoreArmor(regenRate * Time.deltaTime);
    }

    /// <summary>
    /// Returns the damage left after the buffer has taken what it holds; 40 against 30 armor
    /// leaves 10 and empties the buffer.
    /// </summary>
    public float AbsorbDamage(float damage)
    {
        float current = GetCurrentArmor();
        float absorbed = Mathf.Min(current, damage);
        SetArmor(current - absorbed);
        return damage - absorbed;
    }

    public void OnEnteredCombat() => lastCombatTime = Time.time;

    /// <summary>
    /// Capped at the maximum; a full buffer is not written again.
    /// </summary>
    public void RestoreArmor(float amount)
    {
        float current = GetCurrentArmor();
        if (current < maxArmor) SetArmor(current + amount);
    }

    public float GetMaxArmor() => maxArmor;

    /// <summary>
    /// A creature that has never been hit holds its full buffer.
    /// </summary>
    public float GetCurrentArmor() => nview && nview.IsValid() ? nview.GetZDO().GetFloat(s_ArmorKey, maxArmor) : 0f;

    private void SetArmor(float value)
    {
        if (nview && nview.IsValid()) nview.GetZDO().Set(s_ArmorKey, Mathf.Clamp(value, 0f, maxArmor));
    }

    /// <summary>
    /// Creatures whose settings give them a buffer get the component when they wake, as
    /// ComponentInit adds Rest; first, as Rest takes the buffer when it is added.
    /// </summary>
    [HarmonyPatch(typeof(Tameable), "Awake"), HarmonyPriority(Priority.First)]
    private static class Tameable_Awake_Patch
    {
        private static void Postfix(Tameable __instance)
        {
            if (!__instance.m_nview || !__instance.m_nview.IsValid()) return;
            var config = YAML.Creature.GetConfig(__instance.gameObject.GetPrefabName());
            if (!(config?.ArmorBufferAmount > 0f)) return;
            if (!__instance.TryGetComponent(out Armor armor)) armor = __instance.gameObject.AddComponent<Armor>();
            armor.Initialize(config.ArmorBufferAmount.Value, config.ArmorRegenRate ?? 0f, config.ArmorRegenDelay ?? 0f);
        }
    }
}

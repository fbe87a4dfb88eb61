/*
 * Tracks and spends a saddled creature's stamina for jumps and attacks, reading and writing the
 * value held in the creature's network object. A Harmony postfix on the saddle's Awake attaches
 * the Stamina component. Prefixes on Character.Jump and Humanoid.StartAttack ask that component
 * whether the action is affordable, cancel the game's method when it is not, and deduct the cost
 * when it is. Attack costs and cooldowns come from per-attack YAML values when enabled and
 * positive, otherwise from global config. The attack cooldown timestamp is static, so every
 * managed creature and rider share it.
 */
using System.Linq;
using HarmonyLib;
using MagicalMounts.Registration;
using UnityEngine;

namespace MagicalMounts.Core.MountController
{
  public class Stamina : MonoBehaviour
  {
    private ZNetView m_nview = null;
    private Sadle m_saddle = null;
    internal static bool m_wasStaminaDrained = false;
    internal static float s_lastAttackTime = -999f;

    private void Awake()
    {
      m_saddle = GetComponent<Sadle>();
      // The view is taken from the saddle's character, not from this object; if either is missing
      // the view stays null, and UseStamina and CanAttack then treat the creature as unusable.
      m_nview = m_saddle?.GetCharacter()?.GetComponent<ZNetView>();
    }

    void Update()
    {
      if (m_saddle != null)
      {
        float stamina = m_saddle.GetStamina();
        // Raises the static flag once the saddle's stamina falls below the global attack cost,
        // e.g. with a cost of 20 and stamina of 15.
        if (stamina < Config.AttackStaminaCost.Value)
          m_wasStaminaDrained = true;
      }
    }

    private void UseStamina(float amount)
    {
      // Only the owner of the network object writes stamina, so on other clients the prefixes
      // still check the cost but nothing is deducted here.
      if (!m_saddle || !m_nview || !m_nview.IsValid() || !m_nview.IsOwner()) return;
      float currentStamina = m_saddle.GetStamina();
      // A partial cost is never taken: with 8 stamina and a cost of 10, stamina stays at 8.
      if (currentStamina < amount) return;
      float newStamina = Mathf.Max(0f, currentStamina - amount);
      m_nview.GetZDO()?.Set(ZDOVars.s_stamina, newStamina);
    }

    public bool CanAttack(string attackPrefabName = null)
    {
      if (!Config.AttackStaminaDrain.Value) return true;
      // With drain enabled, a missing or invalid network view blocks the attack instead of letting
      // it through for free.
      if (!m_saddle || !m_nview || !m_nview.IsValid()) return false;
      float currentStamina = m_saddle.GetStamina();
      float cost = GetAttackStaminaCost(attackPrefabName);
      return currentStamina >= cost;
    }

    public bool CanJump()
    {
      if (!Config.JumpStaminaDrain.Value) return true;
      // Without a saddle, stamina counts as 0, so the jump passes only when the configured cost is
      // 0 or less.
      var currentStamina = m_saddle ? m_saddle.GetStamina() : 0f;
      var cost = Config.JumpStaminaCost.Value;
      return currentStamina >= cost;
    }

    public void OnAttackStart(string attackPrefabName = null)
    {
      if (!Config.AttackStaminaDrain.Value) return;
      float cost = GetAttackStaminaCost(attackPrefabName);
      UseStamina(cost);
    }

    public void OnJumpStart()
    {
      if (!Config.JumpStaminaDrain.Value) return;
      UseStamina(Config.JumpStaminaCost.Value);
    }

    private float GetAttackStaminaCost(string attackPrefabName)
    {
      // A per-attack cost replaces the global one only when the option is on, a weapon prefab name
      // is known and the YAML value is above 0; e.g. a YAML cost of 0 falls back to
      // AttackStaminaCost.
      if (Config.UsePerAttackValues.Value && !string.IsNullOrEmpty(attackPrefabName))
      {
        var perAttackCost = YAML.Attack.GetAttackStaminaCost(attackPrefabName);
        if (perAttackCost.HasValue && perAttackCost.Value > 0)
          return perAttackCost.Value;
      }
      return Config.AttackStaminaCost.Value;
    }

    private static float GetAttackCooldown(string attackPrefabName)
    {
      if (Config.UsePerAttackValues.Value && !string.IsNullOrEmpty(attackPrefabName))
      {
        var perAttackCd = YAML.Attack.GetAttackCooldown(attackPrefabName);
        if (perAttackCd.HasValue && perAttackCd.Value > 0)
          return perAttackCd.Value;
      }
      return Config.AttackCooldown.Value;
    }

    // =======================================================================
    // Attack Gate: called from the HumanoidStaminaPatch prefix
    // Checks stamina + cooldown for mounted attacks with animal variant names
    // =======================================================================
    public static bool HandleMountedAttack(Humanoid instance)
    {
      // The return value is the Harmony prefix result: false cancels StartAttack and true lets it
      // run. The weapon's drop prefab name is the key for the per-attack cost and cooldown
      // lookups.
      var currentWeapon = instance.GetCurrentWeapon();
      string prefabName = currentWeapon?.m_dropPrefab?.name;

      // NPC wild creature attacking
      var saddle = instance.GetComponentInChildren<Sadle>();
      // This path covers a humanoid that carries a saddle itself, so the creature is the attacker;
      // here stamina is checked before the cooldown.
      if (saddle != null)
      {
        if (!Core.ShouldManageCreature(saddle)) return true;
        var staminaComp = saddle.GetComponent<Stamina>();
        if (staminaComp != null)
        {
          if (!staminaComp.CanAttack(prefabName)) return false;
          float cooldown = GetAttackCooldown(prefabName);
          // Example: last attack at 10.0 s, cooldown 1.5 s, now 11.0 s gives 1.0 < 1.5, so the
          // attack is refused and no stamina is spent.
          if (Time.time - s_lastAttackTime < cooldown) return false;
          staminaComp.OnAttackStart(prefabName);
          s_lastAttackTime = Time.time;
          return true;
        }
      }

      // Player mounted/riding attack - gate by riding/carried creature
      var player = instance as Player;
      // A riding player is gated by the mount's cooldown and stamina; a missing saddle or Stamina
      // component falls through to the final true and allows the attack.
      if (player != null && player.IsRiding())
      {
        var ridingSaddle = player.m_doodadController as Sadle;
        if (ridingSaddle != null)
        {
          if (!Core.ShouldManageCreature(ridingSaddle)) return true;
        }

        if (ridingSaddle != null)
        {
          var staminaComp = ridingSaddle.GetComponent<Stamina>();
          if (staminaComp != null)
          {
            float cooldown = GetAttackCooldown(prefabName);
            if (Time.time - s_lastAttackTime < cooldown) return false;
            if (!staminaComp.CanAttack(prefabName)) return false;
            staminaComp.OnAttackStart(prefabName);
            s_lastAttackTime = Time.time;
            return true;
          }
        }
      }

      return true;
    }
  }

  /// <summary>
  /// Add Stamina component to Sadle objects
  /// </summary>
  [HarmonyPatch(typeof(Sadle))]
  public static class SaddleStaminaPatch
  {
    /// <summary>
    /// Runs after Sadle.Awake. The component goes on the saddle's own GameObject because
    /// Stamina.Awake finds the saddle with GetComponent. A second copy is never added, and saddles
    /// with no character or outside management get none.
    /// </summary>
    [HarmonyPatch("Awake")]
    [HarmonyPostfix]
    private static void AwakePostfix(Sadle __instance)
    {
      if (__instance == null) return;

      if (!Core.ShouldManageCreature(__instance)) return;
      var character = __instance.GetCharacter();
      if (character == null) return;
      var existing = __instance.GetComponent<Stamina>();
      if (existing != null) return;
      __instance.gameObject.AddComponent<Stamina>();
    }
  }

  /// <summary>
  /// Prevent jumping if not enough stamina
  /// </summary>
  [HarmonyPatch(typeof(Character))]
  public static class CharacterStaminaPatch
  {
    [HarmonyPatch("Jump")]
    [HarmonyPrefix]
    static bool JumpPrefix(Character __instance)
    {
      var saddle = __instance.GetComponentInChildren<Sadle>();
      if (saddle != null)
      {
        if (!Core.ShouldManageCreature(saddle)) return true;
        var staminaComp = saddle.GetComponent<Stamina>();
        if (staminaComp != null)
        {
          // The cost is taken before the original Jump runs, so a jump the game then declines can
          // still have spent stamina.
          if (!staminaComp.CanJump()) return false;
          staminaComp.OnJumpStart();
        }
      }
      return true;
    }
  }

  /// <summary>
  /// Prevent attack from starting if not enough stamina.
  /// Delegates all stamina logic to Stamina.HandleMountedAttack.
  /// </summary>
  [HarmonyPatch(typeof(Humanoid))]
  public static class HumanoidStaminaPatch
  {
    [HarmonyPatch("StartAttack")]
    [HarmonyPrefix]
    private static bool StartAttackPrefix(Humanoid __instance)
    {
      return Stamina.HandleMountedAttack(__instance);
    }
  }
}

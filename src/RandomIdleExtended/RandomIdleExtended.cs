/*
 * Drives an animator float that chooses idle variants. It holds the base idle most of the time and
 * picks a random other variant at the end of a loop, unless a cooldown blocks it. OnStateEnter
 * resets the timers and draws a cooldown. OnStateUpdate tracks the moving and attacking bools,
 * detects when a loop ends, and either plays a special idle or falls back to the base one.
 */
using System;
using UnityEngine;

namespace RandomIdleExtended
{
  public class RandomIdleExtended : StateMachineBehaviour
  {
    [Header("Idle Animations")]
    public int m_animations = 4;

    public string m_valueName = "idle";

    [Header("Cooldown Between Special Idles")]
    [Tooltip("Minimum seconds between special idle animations")]
    public float m_minCooldown;

    [Tooltip("Maximum seconds between special idle animations")]
    public float m_maxCooldown;

    [Tooltip("Seconds to wait after an attack before allowing special idles")]
    public float m_attackCooldown = 5f;

    [Tooltip("Seconds to wait after stopping movement before allowing special idles")]
    public float m_movementCooldown = 2f;

    [Tooltip("Index of the base/neutral idle (usually 0). Set to -1 to disable.")]
    public int m_baseIdleIndex;

    private int m_attackingHash;
    private float m_currentCooldown;
    /// <summary>
    /// These start far in the past so the attack and movement cooldowns do not block special idles
    /// at startup.
    /// </summary>
    private float m_lastAttackTime = -999f;
    private float m_lastLoopTime;
    private float m_lastMovingTime = -999f;

    private int m_movingHash;
    private float m_timeSinceLastSpecialIdle;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      // A hash of zero means the hashes have not been computed yet, and both are set on the first
      // state entry.
      if (m_attackingHash == 0)
      {
        m_attackingHash = Animator.StringToHash("attacking");
        m_movingHash = Animator.StringToHash("moving");
      }

      if (animator.GetBool(m_attackingHash)) m_lastAttackTime = Time.time;

      m_lastLoopTime = stateInfo.normalizedTime % 1f;
      SetBaseIdle(animator);
      // With both cooldown fields left at their default of 0, this is 0, so a special idle may
      // play at every loop end once the other checks pass.
      m_currentCooldown = UnityEngine.Random.Range(m_minCooldown, m_maxCooldown);
      m_timeSinceLastSpecialIdle = 0f;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      m_timeSinceLastSpecialIdle += Time.deltaTime;
      var isMoving = animator.GetBool(m_movingHash);
      var isAttacking = animator.GetBool(m_attackingHash);

      if (isMoving) m_lastMovingTime = Time.time;
      if (isAttacking) m_lastAttackTime = Time.time;

      if (isMoving || isAttacking)
      {
        SetBaseIdle(animator);
        return;
      }

      var normalized = stateInfo.normalizedTime % 1f;
      // normalizedTime modulo 1 drops when the clip wraps, for example from 0.97 to 0.02, and that
      // drop marks a finished loop.
      var isLoopFinished = normalized < m_lastLoopTime;
      m_lastLoopTime = normalized;

      if (!isLoopFinished) return;

      if (!CanPlaySpecialIdle())
      {
        SetBaseIdle(animator);
        return;
      }

      if (m_timeSinceLastSpecialIdle >= m_currentCooldown)
      {
        var specialIdle = GetRandomSpecialIdle();
        animator.SetFloat(m_valueName, specialIdle);
        m_timeSinceLastSpecialIdle = 0f;
        m_currentCooldown = UnityEngine.Random.Range(m_minCooldown, m_maxCooldown);
      }
      else
      {
        SetBaseIdle(animator);
      }
    }

    private bool CanPlaySpecialIdle()
    {
      if (m_attackCooldown > 0f && Time.time - m_lastAttackTime < m_attackCooldown)
        return false;

      if (m_movementCooldown > 0f && Time.time - m_lastMovingTime < m_movementCooldown)
        return false;

      return true;
    }

    private void SetBaseIdle(Animator animator)
    {
      if (m_baseIdleIndex >= 0) animator.SetFloat(m_valueName, m_baseIdleIndex);
    }

    private void PlaySpecialIdle(Animator animator)
    {
      var specialIdle = GetRandomSpecialIdle();
      animator.SetFloat(m_valueName, specialIdle);
    }

    private int GetRandomSpecialIdle()
    {
      // If the base index is disabled or out of range, the result can be any index from 0 to
      // m_animations-1, including the base one.
      if (m_animations <= 1 || m_baseIdleIndex < 0 || m_baseIdleIndex >= m_animations)
        return UnityEngine.Random.Range(0, m_animations);

      int specialIdle;
      do
      {
        specialIdle = UnityEngine.Random.Range(0, m_animations);
      } while (specialIdle == m_baseIdleIndex);

      return specialIdle;
    }
  }
}

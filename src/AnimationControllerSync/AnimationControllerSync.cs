/*
 * Mirrors the horse animator onto the wing animator every frame, so the wings follow the body. The
 * speed floats and the flying bool are copied by name, and each listed horse layer-0 state becomes
 * a wing trigger of the same name.
 */
using UnityEngine;

namespace AnimationControllerSync
{
  public class AnimationControllerSync : MonoBehaviour
  {
    public Animator HorseAnimator;
    public Animator WingAnimator;

    private void Update()
    {
      // Sync movement-related parameters
      if (HorseAnimator == null || WingAnimator == null)
      {
        return;
      }

      var forwardSpeed = HorseAnimator.GetFloat("forward_speed");
      WingAnimator.SetFloat("forward_speed", forwardSpeed);

      var turnSpeed = HorseAnimator.GetFloat("turn_speed");
      WingAnimator.SetFloat("turn_speed", turnSpeed);

      var isFlying = HorseAnimator.GetBool("flying");
      WingAnimator.SetBool("flying", isFlying);

      // Sync triggers
      if (HorseAnimator.GetCurrentAnimatorStateInfo(0).IsName("jump"))
      {
        WingAnimator.SetTrigger("jump");
      }

      if (HorseAnimator.GetCurrentAnimatorStateInfo(0).IsName("stagger"))
      {
        WingAnimator.SetTrigger("stagger");
      }

      if (HorseAnimator.GetCurrentAnimatorStateInfo(0).IsName("consume"))
      {
        WingAnimator.SetTrigger("consume");
      }

      if (HorseAnimator.GetCurrentAnimatorStateInfo(0).IsName("attack_kick"))
      {
        WingAnimator.SetTrigger("attack_kick");
      }

      if (HorseAnimator.GetCurrentAnimatorStateInfo(0).IsName("attack_stomp"))
      {
        WingAnimator.SetTrigger("attack_stomp");
      }

      if (HorseAnimator.GetCurrentAnimatorStateInfo(0).IsName("fly_land"))
      {
        WingAnimator.SetTrigger("fly_land");
      }

      if (HorseAnimator.GetCurrentAnimatorStateInfo(0).IsName("fly_takeoff"))
      {
        WingAnimator.SetTrigger("fly_takeoff");
      }
    }
  }
}

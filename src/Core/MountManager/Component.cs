using UnityEngine;

namespace MagicalMounts.Core.MountManager;

/// <summary>
/// Sits on a summoned mount and looks after its rider. Once the rider is no longer on it, however
/// they got off, BreakMount removes the mount and gives the rider back their camera and body.
/// </summary>
public class Component : MonoBehaviour
{
    // Set by Mount.UseMount: who was seated, the camera distances from before, and the effects
    // played when the mount goes.
    internal Player Rider;
    internal float MaxDistance;
    internal float Distance;
    internal GameObject SFX;
    internal GameObject FX;

    /// <summary>
    /// The managed mount the player is riding, or null.
    /// </summary>
    private static Component Ridden(Player player) =>
        player && player.IsRiding() && player.GetDoodadController() is Sadle sadle ? sadle.GetComponentInParent<Component>() : null;

    public static bool IsRidingBool() => Ridden(Player.m_localPlayer);

    private void Update()
    {
        if (Rider is not null && Ridden(Rider) != this) BreakMount(Rider, MaxDistance, Distance, SFX, FX);
    }

    /// <summary>
    /// Takes the player off this mount and restores the camera distances given. A hidden rider is
    /// shown again with the seated pose cleared. The effects play where the mount stood, and the
    /// mount is removed.
    /// </summary>
    public void BreakMount(Player player, float maxDistance, float currentDistance, GameObject sfx, GameObject fx)
    {
        Rider = null;
        if (player)
        {
            if (Ridden(player) == this) player.AttachStop();
            GameCamera.instance.m_maxDistance = maxDistance;
            GameCamera.instance.m_distance = currentDistance;
            if (player.m_nview.GetZDO().GetBool("MM_HideCharacter"))
            {
                SetHidden(player, false);
                player.m_nview.InvokeRPC(ZNetView.Everybody, "MM_ResetSittingAnimation");
            }
        }
        if (sfx) Instantiate(sfx, transform.position, transform.rotation);
        if (fx) Instantiate(fx, transform.position, transform.rotation);
        ZNetScene.instance.Destroy(gameObject);
    }

    /// <summary>
    /// The flag on the player's ZDO keeps a hidden rider hidden for anyone who loads them later;
    /// the RPC hides or shows them for everyone now.
    /// </summary>
    internal static void SetHidden(Player player, bool hidden)
    {
        player.m_nview.GetZDO().Set("MM_HideCharacter", hidden);
        player.m_nview.InvokeRPC(ZNetView.Everybody, "MM_HideCharacter", hidden);
    }
}

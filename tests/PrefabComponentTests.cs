using UnityEngine;
using Xunit;

namespace MagicalMounts.Tests;

public class PrefabComponentTests
{
    public PrefabComponentTests() => TestHost.Ensure();

    [Fact]
    public void MagicLightFadeDimsTheLightAndDestroysItsObject()
    {
        var go = new GameObject("fx_light");
        var light = go.AddComponent<Light>();
        light.intensity = 2f;
        var fade = go.AddComponent<MagicArsenal.MagicLightFade>();
        fade.life = 0.2f;
        EngineLoop.Step(5);
        Assert.InRange(light.intensity, 0.9f, 1.3f);
        EngineLoop.Step(10);
        Assert.False(go);
    }

    [Fact]
    public void RandomIdleExtendedPicksASpecialIdleAtALoopBoundary()
    {
        var go = new GameObject("mm_horse_idle");
        var animator = go.AddComponent<Animator>();
        var idle = ScriptableObject.CreateInstance<RandomIdleExtended.RandomIdleExtended>();
        idle.m_attackCooldown = 0f;
        idle.m_movementCooldown = 0f;
        animator.AddStateBehaviour("idle", idle);
        animator.Play("idle");
        animator.SetFloat("idle", 5f);
        EngineLoop.Step();
        Assert.Equal(0f, animator.GetFloat("idle"));
        EngineLoop.RunFor(1.1f);
        Assert.InRange(animator.GetFloat("idle"), 1f, 3f);

        animator.SetBool("moving", true);
        EngineLoop.Step();
        Assert.Equal(0f, animator.GetFloat("idle"));
        Object.Destroy(go);
    }

    [Fact]
    public void AnimationControllerSyncCopiesToTheWings()
    {
        var go = new GameObject("mm_pegasus_white_mount");
        var sync = go.AddComponent<AnimationControllerSync.AnimationControllerSync>();
        sync.HorseAnimator = go.AddComponent<Animator>();
        sync.WingAnimator = new GameObject("wings").AddComponent<Animator>();
        sync.HorseAnimator.SetFloat("forward_speed", 3f);
        sync.HorseAnimator.SetFloat("turn_speed", -1f);
        sync.HorseAnimator.SetBool("flying", true);
        sync.HorseAnimator.Play("fly_takeoff");
        EngineLoop.Step();
        Assert.Equal(3f, sync.WingAnimator.GetFloat("forward_speed"));
        Assert.Equal(-1f, sync.WingAnimator.GetFloat("turn_speed"));
        Assert.True(sync.WingAnimator.GetBool("flying"));
        Assert.True(sync.WingAnimator.GetBool("fly_takeoff"));
        Assert.False(sync.WingAnimator.GetBool("jump"));
        Object.Destroy(go);
    }

    [Fact]
    public void CreatureIconKeepsAPinWhilePinsAreOn()
    {
        Registration.Config.Pins.Value = true;
        var go = new GameObject("mm_wolf_white_mount");
        go.SetActive(false);
        go.AddComponent<ZNetView>();
        var character = go.AddComponent<Character>();
        go.AddComponent<Tameable>();
        go.AddComponent<CreatureIcon.CreatureIcon>();
        go.SetActive(true);
        character.SetTamed(true);
        var before = Minimap.instance.m_pins.Count;
        go.transform.position = new Vector3(10f, 0f, 5f);
        EngineLoop.Step();
        Assert.Equal(before + 1, Minimap.instance.m_pins.Count);
        Assert.Equal(go.transform.position, Minimap.instance.m_pins[^1].m_pos);

        Registration.Config.Pins.Value = false;
        EngineLoop.Step();
        Assert.Equal(before, Minimap.instance.m_pins.Count);
        Object.Destroy(go);
    }
}

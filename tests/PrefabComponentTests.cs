/*
 * Checks that the plug-in's components behave as intended where its bundle places them on prefabs.
 * The summon flash dims its light and destroys itself. A creature's idle animation picks a special
 * variant only when a loop ends. A pegasus's wing animator copies the body animator's parameters.
 * A tamed creature gets a map pin that follows the Pins setting. Spawned creatures are destroyed
 * at the end of each test.
 */
using UnityEngine;
using Xunit;

namespace MagicalMounts.Tests;

/// <summary>The plug-in's own components where its bundle puts them.</summary>
public class PrefabComponentTests
{
    public PrefabComponentTests() => TestHost.Ensure();

    [Fact]
    public void TheSummonFlashsLightDimsAndItsObjectGoes()
    {
        var flash = Object.Instantiate(ZNetScene.instance.GetPrefab("fx_mm_horse_summon"));
        var light = flash.GetComponent<Light>();
        // After 5 frames the light is part way down; 10 frames later the whole object has
        // destroyed itself.
        EngineLoop.Step(5);
        Assert.InRange(light.intensity, 0.4f, 0.65f);
        EngineLoop.Step(10);
        Assert.False(flash);
    }

    [Fact]
    public void ACreaturesIdlePicksASpecialIdleAtALoopBoundary()
    {
        var horse = TestWorld.Spawn("mm_horse_white_wild", new Vector3(90f, 0f, 0f));
        var animator = horse.GetComponent<Character>().m_animator;
        // The idle state plays from the spawn: it holds the base idle until a loop ends.
        animator.SetFloat("idle", 5f);
        EngineLoop.Step();
        Assert.Equal(0f, animator.GetFloat("idle"));
        EngineLoop.RunFor(1.1f);
        // After 1.1 s a loop has ended, and one of the special idles from 1 to 3 has been picked.
        Assert.InRange(animator.GetFloat("idle"), 1f, 3f);

        animator.SetBool("moving", true);
        EngineLoop.Step();
        // Moving sets the idle back to 0 at once.
        Assert.Equal(0f, animator.GetFloat("idle"));
        ZNetScene.instance.Destroy(horse);
    }

    [Fact]
    public void APegasusWingsFollowItsBody()
    {
        var pegasus = TestWorld.Spawn("mm_pegasus_white_mount", new Vector3(90f, 0f, 10f));
        var sync = pegasus.GetComponent<AnimationControllerSync.AnimationControllerSync>();
        // The wings follow the creature's own animator, the one the game drives.
        Assert.Same(pegasus.GetComponent<Character>().m_animator, sync.HorseAnimator);
        sync.HorseAnimator.SetFloat("forward_speed", 3f);
        sync.HorseAnimator.SetFloat("turn_speed", -1f);
        sync.HorseAnimator.SetBool("flying", true);
        // The body's take-off state is mirrored on the wings as a bool, while bools for other
        // states, such as jump, stay false.
        sync.HorseAnimator.Play("fly_takeoff");
        EngineLoop.Step();
        Assert.Equal(3f, sync.WingAnimator.GetFloat("forward_speed"));
        Assert.Equal(-1f, sync.WingAnimator.GetFloat("turn_speed"));
        Assert.True(sync.WingAnimator.GetBool("flying"));
        Assert.True(sync.WingAnimator.GetBool("fly_takeoff"));
        Assert.False(sync.WingAnimator.GetBool("jump"));
        ZNetScene.instance.Destroy(pegasus);
    }

    [Fact]
    public void ATamedCreatureKeepsAPinWhilePinsAreOn()
    {
        // Spawned while pins are off, it gets one once they are on; turned off and on, it comes back.
        Registration.Config.Pins.Value = false;
        var wolf = TestWorld.Spawn("mm_wolf_white_mount", new Vector3(10f, 0f, 5f));
        EngineLoop.Step();
        // The pin count is taken after a frame, so the creature's spawn settles first.
        var before = Minimap.instance.m_pins.Count;
        wolf.GetComponent<Character>().SetTamed(true);
        Registration.Config.Pins.Value = true;
        EngineLoop.Step();
        Assert.Equal(before + 1, Minimap.instance.m_pins.Count);
        // The newest pin sits at the wolf's position.
        Assert.Equal(wolf.transform.position, Minimap.instance.m_pins[^1].m_pos);

        Registration.Config.Pins.Value = false;
        EngineLoop.Step();
        Assert.Equal(before, Minimap.instance.m_pins.Count);
        Registration.Config.Pins.Value = true;
        EngineLoop.Step();
        Assert.Equal(before + 1, Minimap.instance.m_pins.Count);
        // Pins are switched back off as at the start, and the wolf is removed so its pin goes with
        // it.
        Registration.Config.Pins.Value = false;
        ZNetScene.instance.Destroy(wolf);
        EngineLoop.Step();
    }
}

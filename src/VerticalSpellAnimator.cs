/*
 * Animates a spell that rises from its own headquarters and drops onto its target. PostSetup puts
 * the spell at the headquarters. Simulate starts the rise and the cloud particles on its first
 * tick, and at the switch point moves the spell to its target and plays the fall. OnExecute shakes
 * the camera, plays the explosion on the clouds and detaches them, so they last two seconds past
 * the spell.
 */
using Lockstep;
using UnityEngine;

public class VerticalSpellAnimator : SpellAnimator
{
    private DamageSpell spell;
    private long halfTime;
    private bool reachedHalf;
    private bool initialized;
    [Tooltip("How high should the spell go")]
    [FixedNumber(false, false, 0, FixedMath.One)] public long maxHeight = FixedMath.One;
    public SoundEvent flyingSound;
    public SoundEvent explosionSound;

    public override void Setup(int team, long delay)
    {
        base.Setup(team, delay);

        spell = transform.parent.parent.GetComponent<DamageSpell>();

        // The switch point is two thirds of the delay: a delay of 3.0 gives 2.0.
        halfTime = delay * 2 / 3;

        flyingSound.Play(gameObject.GetOrAddComponent<AudioSource>());
    }

    public override void PostSetup()
    {
        base.PostSetup();
        spell.position = spell.GetHeadquarters().position;
    }

    public override void Simulate(long delta)
    {
        base.Simulate(delta);
        if (simulationLifetime < halfTime)
        {
            if (!initialized)
            {
                initialized = true;
                skeletonAnimation.state.SetAnimation(0, "start", false);
                // Track 1 loops idle_up under the one-shot start on track 0.
                skeletonAnimation.state.SetAnimation(1, "idle_up", true);
                var clouds = transform.parent.Find("Clouds").gameObject;
                clouds.GetComponent<ParticleSystem>().Play();
            }
        }
        else
        {
            if (!reachedHalf)
            {
                reachedHalf = true;
                spell.position = spell.targetPosition;
                // The flying sound plays again as the fall begins.
                flyingSound.Play(gameObject.GetOrAddComponent<AudioSource>());
                skeletonAnimation.state.SetAnimation(0, "falling", false);
                skeletonAnimation.state.SetAnimation(1, "idle_down", true);
            }
        }
    }

    public override void OnExecute()
    {
        base.OnExecute();
        Camera.main.GetComponent<CameraShake>().ShakeCamera(CameraShake.ShakeType.Big);
        HapticFeedback.instance.Execute(HapticFeedbackMode.THREE_WEAK_BUMPS);

        var clouds = transform.parent.Find("Clouds").gameObject;
        var audioSource = clouds.AddComponent<AudioSource>();
        explosionSound.Play(audioSource);
        clouds.GetComponent<ParticleSystem>().Stop();
        // Detached with the world position kept, so the clouds and the sound outlive the spell
        // until destroyed.
        clouds.transform.SetParent(null, true);
        Destroy(clouds, 2f);
    }

    public override void AnimateForDisplay()
    {
        skeletonAnimation.state.SetAnimation(0, "idle_up", true);
    }
}

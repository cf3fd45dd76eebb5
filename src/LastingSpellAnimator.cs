/*
 * Plays a lasting spell's Spine animation in three phases. Appear starts when the spell executes.
 * A progress animation is then stretched to fill the rest of the spell's duration, and the base
 * disappear handling runs when the spell finishes. The state field records the phase, and Simulate
 * moves it from Appear to Progress.
 */
using Lockstep;
using Spine;
using UnityEngine;

public class LastingSpellAnimator : SpellAnimator
{
    public enum LastingAnimationState
    {
        None,
        Appear,
        Progress,
        Disappear
    }

    public static readonly string ANIMATION_PROGRESS = "progress";

    [ReadOnly]
    public LastingAnimationState lastingAnimState;

    private AreaLastingSpell spell;
    private long fullSpellDuration;

    protected override void Awake()
    {
        base.Awake();
        spell = GetComponentInParent<AreaLastingSpell>();
    }

    public override void Setup(int team, long delay)
    {
        base.Setup(team, delay);
        // Captured here because the spell counts duration down while it runs.
        fullSpellDuration = spell.duration;
    }

    public override void Simulate(long delta)
    {
        base.Simulate(delta);
        // Moves on when there is no appear animation, or when the lifetime in seconds has passed
        // the appear animation's length.
        if (lastingAnimState == LastingAnimationState.Appear && (!HasAnimation(ANIMATION_APPEAR) || simulationLifetime.ToFloat() > skeletonAnimation.skeleton.data.FindAnimation(ANIMATION_APPEAR).Duration))
        {
            lastingAnimState = LastingAnimationState.Progress;
            if (HasAnimation(ANIMATION_PROGRESS))
            {
                skeletonAnimation.state.SetAnimation(0, ANIMATION_PROGRESS, false);
                var durationTime = fullSpellDuration.ToFloat() - (HasAnimation(ANIMATION_APPEAR) ? skeletonAnimation.skeleton.data.FindAnimation(ANIMATION_APPEAR).Duration : 0);
                var animDuration = skeletonAnimation.skeleton.data.FindAnimation(ANIMATION_PROGRESS).Duration;
                // Speeds up or slows progress to fit: a 2 s animation with a 5 s duration and a 1
                // s appear gives 2 / 4 = 0.5.
                var timeScale = animDuration / durationTime;
                skeletonAnimation.timeScale = timeScale;
            }
        }
    }

    public override void OnExecute()
    {
        if (HasAnimation(ANIMATION_APPEAR))
        {
            skeletonAnimation.state.SetAnimation(0, ANIMATION_APPEAR, false);
        }

        lastingAnimState = LastingAnimationState.Appear;
    }

    public override void OnFinished()
    {
        lastingAnimState = LastingAnimationState.Disappear;
        base.OnFinished();
        // Reset after the base starts disappear, so disappear plays at normal speed.
        skeletonAnimation.timeScale = 1;
    }
}

/*
 * Base Spine view for spells, driven through Setup, PostSetup, Simulate, RenderUpdate, OnExecute
 * and OnFinished. It counts simulated lifetime and picks a skin by whether the spell's team is the
 * local player's. On execute it plays appear followed by a looping idle. At the end it can detach
 * its billboard to play disappear before destroying it. Subclasses override these hooks and read
 * the shared lifetime, delay and skeleton fields.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class SpellAnimator : MonoBehaviour
{
    public static readonly string ANIMATION_APPEAR = "appear";
    public static readonly string ANIMATION_IDLE = "idle";
    public static readonly string ANIMATION_DISAPPEAR = "disappear";
    [Tooltip("Should this animator (with billboard) detach from sim object, play disappear animation and destroy after that")]
    public bool detachAndDisappear;
    /// <summary>
    /// The sum of all deltas passed to Simulate.
    /// </summary>
    protected long simulationLifetime;
    protected long delay;
    protected SkeletonAnimation skeletonAnimation;
    private string[] skins = new[] { "red", "blue" };

    protected virtual void Awake()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
    }

    protected virtual void Start()
    {

    }

    public virtual void RenderUpdate(float progress)
    {

    }

    public virtual void Simulate(long delta)
    {
        simulationLifetime += delta;
    }

    public virtual void Setup(int team, long delay)
    {
        this.delay = delay;
        SetSkin(skeletonAnimation, team);
    }

    public virtual void PostSetup()
    {

    }

    public virtual void OnSetup()
    {

    }

    public virtual void OnExecute()
    {
        if (HasAnimation(ANIMATION_APPEAR))
        {
            skeletonAnimation.state.SetAnimation(0, ANIMATION_APPEAR, false);
        }
        if (HasAnimation(ANIMATION_IDLE))
        {
            // Queued with zero delay, so idle loops once appear ends.
            skeletonAnimation.state.AddAnimation(0, ANIMATION_IDLE, true, 0f);
        }
    }

    public virtual void OnFinished()
    {
        if (detachAndDisappear)
        {
            // The parent is the billboard that gets detached.
            var visualBillboard = transform.parent;
            if (HasAnimation(ANIMATION_DISAPPEAR))
            {
                // detach visual from sim object, play animation and destroy
                //  - it's billboard, no need to change position
                visualBillboard.SetParent(null);
                skeletonAnimation.state.SetAnimation(0, ANIMATION_DISAPPEAR, false);
                // Complete fires for every track, but only track 0 finishing, which is the
                // disappear animation, destroys the billboard.
                skeletonAnimation.state.Complete += (trackEntry) =>
                {
                    if (trackEntry.TrackIndex == 0)
                        Destroy(visualBillboard.gameObject);
                };
            }
        }
    }

    public bool HasAnimation(string anim)
    {
        // False when there is no SkeletonAnimation, so callers skip animating.
        return skeletonAnimation && skeletonAnimation.skeleton.data.FindAnimation(anim) != null;
    }

    public virtual void AnimateForDisplay()
    {
        if (skeletonAnimation && skeletonAnimation.skeleton.data.FindSkin("red") != null)
        {
            skeletonAnimation.skeleton.SetSkin("red");
        }
        if (HasAnimation(ANIMATION_APPEAR))
        {
            skeletonAnimation.state.SetAnimation(0, ANIMATION_APPEAR, false);
        }
        if (HasAnimation(ANIMATION_IDLE))
        {
            skeletonAnimation.state.AddAnimation(0, ANIMATION_IDLE, true, 0f);
        }
    }

    protected void SetSkin(SkeletonAnimation skelAnim, int team)
    {
        var myPlayer = GameObject.Find("Simulator").GetComponent<MatchController>().myPlayer;
        // The local player's team gets red and any other team blue; a skin the skeleton lacks is
        // left unchanged.
        var skin = myPlayer == team ? 0 : 1;
        if (skelAnim && skelAnim.skeleton.data.FindSkin(skins[skin]) != null)
        {
            skelAnim.skeleton.SetSkin(skins[skin]);
        }
    }
}

/*
 * Starts a bullet's looping fly animation on Spine track 0, but only when the object has a
 * SkeletonAnimation whose skeleton defines that animation.
 */
using Spine.Unity;
using UnityEngine;

public class BulletAnimator : MonoBehaviour
{
    public string flyAnimation = "idle";

    public void Setup(Bullet bullet)
    {
        SkeletonAnimation skeletonAnimation = GetComponent<SkeletonAnimation>();
        if (skeletonAnimation && skeletonAnimation.skeleton.data.FindAnimation(flyAnimation) != null) {
            skeletonAnimation.state.SetAnimation(0, flyAnimation, true);
        }
    }
}

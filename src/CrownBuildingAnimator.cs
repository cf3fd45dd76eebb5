/*
 * Drives the Spine animation of a crown building. A facing angle becomes a camera-relative angle
 * and maps either to one of twelve attack frames in 30° steps or to idle, depending on the
 * attacking and coolingDown flags. The last direction is kept so UpdateAnimation can replay it
 * after the flags change. Capture and team swaps pick an animation or skin by the team's color id.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

public class CrownBuildingAnimator : SpineAnimator
{
    public bool attacking;
    public bool coolingDown;
    public string lastAnim = string.Empty;
    public float lastDir;

    /// <summary>
    /// The attack array repeats attack_0 at its end, so angles near 360 wrap back to it.
    /// </summary>
    public static Dictionary<Animations, string[]> AnimationArrays = new Dictionary<Animations, string[]>
    {
        {Animations.Attack, new[]{ "attack_0", "attack_30", "attack_60", "attack_90", "attack_120", "attack_150", "attack_180", "attack_210", "attack_240", "attack_270", "attack_300", "attack_330", "attack_0"  } },
        {Animations.Idle, new[]{ "idle", "idle" } }
    };

    public void OnChangedDirection(float angle)
    {
        UpdateToClosestAnimation(angle * Mathf.Rad2Deg);
    }

    public void UpdateToClosestAnimation(float unityDegrees)
    {
        lastDir = unityDegrees;
        var on5 = ToOn5Degrees(unityDegrees);

        // While cooling down and not attacking, the current animation is left as it is.
        if (attacking)
        {
            GenerateAnimation(Animations.Attack, false, on5, false);
        }
        else if(!coolingDown)
        {
            GenerateAnimation(Animations.Idle, false, on5);
        }
    }

    public void UpdateAnimation()
    {
        UpdateToClosestAnimation(lastDir);
    }

    public void OnCapture(int capturer)
    {
        var capturerColor = GameUtil.Instance.GetColorId(capturer);
        skeletonAnimation.state.SetAnimation(0, $"damaged_appear_{capturerColor}", false);
    }

    public void SwapTeamSkin(int team)
    {
        var cBuilding = owner as CrownBuilding;
        var oldSkin = skeletonAnimation.skeleton.Skin.Name;
        var colorId = GameUtil.Instance.GetColorId(team);
        // The skin name is hq_ or tower_ followed by the team's color id.
        var newSkin = cBuilding.headquarters ? "hq_" + colorId : "tower_" + colorId;
        skeletonAnimation.skeleton.SetSkin(newSkin);
    }

    public static float ToOn5Degrees(float unityDegrees)
    {
        // Shifts the angle so that straight up on screen is 0, compensating for camera roll, then
        // wraps it into [-180, 180). C# % keeps the sign, which is why negatives are fixed up.
        // Example: 0° with no camera roll becomes -90.
        var temp = unityDegrees - 90f - Camera.main.transform.eulerAngles.z;
        temp = (temp + 180) % 360;
        if (temp < 0)
        {
            temp += 360;
        }

        return temp - 180;
    }

    void GenerateAnimation(Animations animation, bool flipX, float on5Degrees, bool loop = true)
    {
        //chose animation
        var animArray = AnimationArrays[animation];
        var posDirection = on5Degrees;
        if (on5Degrees < 0)
        {
            posDirection = 360 + on5Degrees;
        }
        var p = 360f / (animArray.Length - 1);
        // With 13 entries p is 30, so angles snap to the nearest 30° frame: 40 gives ceil(25/30) =
        // 1, which is attack_30, and 350 gives index 12, which is attack_0 again.
        var anim = animArray[Mathf.CeilToInt((posDirection - (p / 2)) / p)];

        // The same name is not restarted, so a repeated non-looping attack toward the same frame
        // does not replay.
        if (anim != lastAnim)
        {
            if (HasAnimation(anim))
            {
                SetAnimation(Tracks[animation], anim, loop);
                skeletonAnimation.skeleton.flipX = flipX;
                lastAnim = anim;
            }
            else
            {
                Debug.LogError("missing animation:" + anim);
            }
        }
    }
}

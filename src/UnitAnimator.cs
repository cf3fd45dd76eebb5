/*
 * Chooses a unit's directional Spine animation. A world angle becomes a camera-relative angle in
 * [-180, 180). Its absolute value picks one of five frames in 45° steps, and negative angles
 * mirror the skeleton, so five drawings cover the full circle. The state flags pick the animation
 * set in a fixed priority, and lastDir lets UpdateAnimation replay after a flag changes. Hits add
 * a downward scale punch on top of the base colour flash.
 */
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using UnityEngine;

public class UnitAnimator : SpineAnimator
{
    public bool attacking;
    public bool moving;
    public bool deathAttacking;
    public bool spawning;
    public string lastAnim = string.Empty;
    public float lastDir;
    protected Tweener onHitScaleTweener;
    string specialAttackAnim = string.Empty;

    /// <summary>
    /// Five entries span 0 to 180 degrees; the other half comes from flipping.
    /// </summary>
    public static Dictionary<Animations, string[]> AnimationArrays = new Dictionary<Animations, string[]>
    {
        {Animations.Move, new[]{ "move_0", "move_45", "move_90", "move_135", "move_180"  } },
        {Animations.Attack, new[]{ "attack_0", "attack_45", "attack_90", "attack_135", "attack_180"  } },
        {Animations.SpecialAttack, new[]{ "super_attack_0", "super_attack_45", "super_attack_90", "super_attack_135", "super_attack_180"  } },
        {Animations.DeathAttack, new[]{ "super_attack_0", "super_attack_45", "super_attack_90", "super_attack_135", "super_attack_180"  } },
        {Animations.Idle, new[]{ "idle_0", "idle_45", "idle_90", "idle_135", "idle_180"  } },
        {Animations.OnDamageTaken, new[]{ "damage_blue", "damage_red", "damage_red", "damage_red"  } },
        {Animations.Summoning, new[]{ "summon_0", "summon_45", "summon_90", "summon_135", "summon_180"  } },
        {Animations.Spawn, new[]{ "spawn_0", "spawn_45", "spawn_90", "spawn_135", "spawn_180"  } }
    };

    public void OnChangedDirection(float angle)
    {
        UpdateToClosestAnimation(angle * Mathf.Rad2Deg);
    }

    public void SetSpecialAttackAnimation(string anim)
    {
        specialAttackAnim = anim;
    }

    public void PoseUnit(int team)
    {
        // Team 0 faces 90° and other teams face -90°.
        var angle = team == 0 ? 90 : -90;
        UpdateToClosestAnimation(angle);
    }

    public void UpdateToClosestAnimation(float unityDegrees)
    {
        lastDir = unityDegrees;
        var on5 = ToOn5Degrees(unityDegrees);
        var flipX = on5 < 0;

        // The priority is summoning, spawning, death attack, attack, move, then idle; only move
        // and idle loop.
        if (summoning)
        {
            GenerateAnimation(Animations.Summoning, flipX, on5, false);
        }
        else if (spawning)
        {
            GenerateAnimation(Animations.Spawn, flipX, on5, false);
        }
        else if (deathAttacking)
        {
            GenerateAnimation(Animations.DeathAttack, flipX, on5, false);
        }
        else if (attacking)
        {
            // A set special attack plays on the attack track without direction or flip.
            if (!string.IsNullOrEmpty(specialAttackAnim) && HasAnimation(specialAttackAnim))
            {
                skeletonAnimation.state.SetAnimation(Tracks[Animations.Attack], specialAttackAnim, false);
                lastAnim = specialAttackAnim;
            }
            else
            {
                GenerateAnimation(Animations.Attack, flipX, on5, false);
            }
        }
        else if (moving)
        {
            GenerateAnimation(Animations.Move, flipX, on5);
        }
        else
        {
            GenerateAnimation(Animations.Idle, flipX, on5);
        }
    }

    public void UpdateToClosestAnimationSpecific(float unityDegrees, Animations anims)
    {
        lastDir = unityDegrees;
        var on5 = ToOn5Degrees(unityDegrees);
        var flipX = on5 < 0;
        GenerateAnimation(anims, flipX, on5);
    }

    public void UpdateAnimation()
    {
        UpdateToClosestAnimation(lastDir);
    }

    public static float ToOn5Degrees(float unityDegrees)
    {
        // The same mapping as the crown building: 180° with no camera roll becomes 90, so flipX
        // stays false.
        var temp = unityDegrees - 90f - Camera.main.transform.eulerAngles.z;
        temp = (temp + 180) % 360;
        if (temp < 0)
        {
            temp += 360;
        }

        return temp - 180;
    }

    public override void OnDamageTaken()
    {
        base.OnDamageTaken();
        if (skeletonAnimation)
        {
            if (onHitScaleTweener == null)
            {
                // Bigger units punch less: radius 0.5 gives 0.3 and radius 1 gives 0.05.
                var scaleJump = 0.55f - 0.5f * owner.GetRadius().ToFloat();
                var punchVector = new Vector3(0, -scaleJump, 0);
                // A 0.1 s punch with 3 vibrations and no elasticity, built once with auto-kill off
                // and restarted on later hits.
                onHitScaleTweener = transform.DOPunchScale(punchVector, 0.1f, 3, 0).SetAutoKill(false);
            }
            else
                onHitScaleTweener.Restart();
        }
    }

    protected override void Update()
    {
        base.Update();
        // Z triggers a hit once per press; X triggers one every frame while held.
        if (Input.GetKeyDown(KeyCode.Z) || Input.GetKey(KeyCode.X))
        {
            OnDamageTaken();
        }
    }

    void GenerateAnimation(Animations animation, bool flipX, float on5Degrees, bool loop = true)
    {
        //chose animation
        var animArray = AnimationArrays[animation];
        var abs = Mathf.Abs(on5Degrees);
        var p = 180f / (animArray.Length - 1);
        // p is 45, so abs 0 gives ceil(-0.5) = 0, 30 gives 1 (_45), 112 gives 2 (_90) and 180
        // gives ceil(3.5) = 4 (_180).
        var anim = animArray[Mathf.CeilToInt((abs - (p / 2)) / p)];

        // A change of flip alone re-applies, because the mirrored side uses the same animation
        // name.
        if (anim != lastAnim || skeletonAnimation.skeleton.flipX != flipX)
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

/*
 * Base Spine view for map objects. Each animation kind maps to a Spine track: damage flashes on
 * track 1 and the shield on track 2 layer over the main animations, which share track 0 and
 * replace each other. Setup stores the owner, picks the skin and builds a team-coloured hit block.
 * OnDamageTaken puts that block on the renderer, and a reusable delayed tween swaps back to the
 * shared clear block 0.1 s later.
 */
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

public class SpineAnimator : MonoBehaviour
{
    public enum Animations
    {
        Move,
        Attack,
        SpecialAttack,
        Idle,
        OnDamageTaken,
        SetupShield,
        Summoning,
        Token,
        Appear,
        Disappear,
        Spawn,
        DeathAttack,
    }

    /// <summary>
    /// An animation on the same track replaces the running one; animations on different tracks play
    /// together.
    /// </summary>
    public static Dictionary<Animations, int> Tracks = new Dictionary<Animations, int>
    {
        {Animations.Move, 0},
        {Animations.Attack, 0},
        {Animations.SpecialAttack, 0},
        {Animations.Idle, 0},
        {Animations.Summoning, 0},
        {Animations.Spawn, 0},
        {Animations.Token, 0},
        {Animations.OnDamageTaken, 1},
        {Animations.SetupShield, 2},
        {Animations.Appear, 0},
        {Animations.Disappear, 0},
        {Animations.DeathAttack, 0},
    };

    public bool summoning;
    public Material ghostMaterial;

    /// <summary>
    /// Shared by all instances and created by the first Awake.
    /// </summary>
    private static MaterialPropertyBlock clearColorHitEffectBlock = null;

    protected MapObject owner;
    protected SkeletonAnimation skeletonAnimation;
    private Tween hitColorResetTween;
    private MaterialPropertyBlock ownColorHitEffectBlock;
    private MeshRenderer meshRenderer;
    private string[] skins = new[] {"red", "blue"};

    private void Awake()
    {
        if (clearColorHitEffectBlock == null)
        {
            clearColorHitEffectBlock = new MaterialPropertyBlock();
            clearColorHitEffectBlock.SetColor("_Color", Color.clear);
        }

        skeletonAnimation = GetComponent<SkeletonAnimation>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    protected virtual void Update()
    {
        // Reassigned every frame while a ghost material is set.
        if (ghostMaterial)
            meshRenderer.material = ghostMaterial;
    }

    public virtual void Setup(MapObject owner)
    {
        this.owner = owner;
        var myPlayer = Singleton<GameContext>.Instance.mc.myPlayer;
        SetSkin(owner.team);

        ownColorHitEffectBlock = new MaterialPropertyBlock();
        ownColorHitEffectBlock.SetColor("_Color", GameUtil.Instance.GetTeamHitColor(owner.team, myPlayer));
    }

    public void SetSkin(int team)
    {
        var myPlayer = Singleton<GameContext>.Instance.mc.myPlayer;
        var skin = myPlayer == team ? 0 : 1;
        if (skeletonAnimation.skeleton.data.FindSkin(skins[skin]) != null)
        {
            skeletonAnimation.skeleton.SetSkin(skins[skin]);
        }
    }

    public bool HasAnimation(string anim)
    {
        return skeletonAnimation.skeleton.data.FindAnimation(anim) != null;
    }

    public virtual void OnDamageTaken()
    {
        if (skeletonAnimation)
        {
            meshRenderer.SetPropertyBlock(ownColorHitEffectBlock);
            // The tween is built once with auto-kill off and restarted on later hits, so repeated
            // hits extend one flash rather than stacking resets.
            if (hitColorResetTween == null)
                hitColorResetTween = DOVirtual
                    .DelayedCall(.1f, ResetDamageTakenEffect, false)
                    .SetAutoKill(false);
            else
                hitColorResetTween.Restart();
        }
    }

    private void OnDestroy()
    {
        // Auto-kill is off, so the tween has to be killed here.
        if (hitColorResetTween != null)
            hitColorResetTween.Kill();
    }

    public virtual void OnDie()
    {

    }

    public MeshRenderer GetRenderer()
    {
        return meshRenderer;
    }

    public Bone FindBone(string boneName)
    {
        // An empty or null name returns null without a lookup.
        if (string.IsNullOrEmpty(boneName))
        {
            return null;
        }

        return skeletonAnimation.skeleton.FindBone(boneName);
    }

    public void SetAnimation(int track, string name, bool loop = true)
    {
        skeletonAnimation.state.SetAnimation(track, name, loop);
    }

    void ResetDamageTakenEffect()
    {
        if (meshRenderer != null)
        {
            meshRenderer.SetPropertyBlock(clearColorHitEffectBlock);
        }
    }
}

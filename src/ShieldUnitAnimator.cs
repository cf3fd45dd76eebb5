/*
 * Adds a shield layer to a unit's animation. At setup the shield track shows shield on or off from
 * the ShieldModule's health. Hits on a live shield play a shield damage animation instead of the
 * base hit effects, and OnDestroyedShield switches the layer off.
 */
using UnityEngine;

public class ShieldUnitAnimator : UnitAnimator
{
    public static readonly string ANIMATION_SHIELD_ON = "shield_on";
    public static readonly string ANIMATION_SHIELD_OFF = "shield_off";
    public static readonly string ANIMATION_DAMAGE_SHIELD = "damage_shield";
    private ShieldModule module;

    public override void Setup(MapObject owner)
    {
        base.Setup(owner);
        module = owner.GetComponent<ShieldModule>();

        if (module && module.HasHealth())
        {
            // The shield has its own track, so it layers over movement and damage animations.
            skeletonAnimation.state.SetAnimation(Tracks[Animations.SetupShield], ANIMATION_SHIELD_ON, false);
        }
        else
        {
            skeletonAnimation.state.SetAnimation(Tracks[Animations.SetupShield], ANIMATION_SHIELD_OFF, false);
        }
    }

    public override void OnDamageTaken()
    {
        if (module && module.HasHealth())
        {
            skeletonAnimation.state.SetAnimation(Tracks[Animations.OnDamageTaken], ANIMATION_DAMAGE_SHIELD, false);
        }
        else
        {
            base.OnDamageTaken();
        }
    }

    public void OnDestroyedShield()
    {
        skeletonAnimation.state.SetAnimation(Tracks[Animations.SetupShield], ANIMATION_SHIELD_OFF, true);
    }
}

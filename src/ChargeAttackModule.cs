/*
 * Counts the time the owning unit spends moving between attacks. StartAttack decides whether the
 * attack is charged, and CreateDamage and the animator then read that flag. A charged attack
 * multiplies the damage and plays the special attack animation.
 */
using Lockstep;
using UnityEngine;

/// <summary>
/// After walking for chargeTime the next attack hits chargedDamageMultiplier times harder.
/// </summary>
public class ChargeAttackModule : AttackModule
{
    [FixedNumber]
    public long chargedDamageMultiplier = FixedMath.One * 2;
    [FixedNumber]
    public long chargeTime = FixedMath.One * 2;

    private long chargeTimer;
    private bool chargedAttack;

    public override void Simulate(long delta) {
        Unit unit = owner as Unit;
        // Only steps where the unit's last move was non-zero add time; standing still keeps the
        // timer as it is.
        if (unit && (unit.GetLastMovedDistanceDelta().x != 0 || unit.GetLastMovedDistanceDelta().y != 0)) {
            chargeTimer += delta;
        }
        base.Simulate(delta);
    }

    public override void StartAttack(MapObject target) {
        chargedAttack = chargeTimer >= chargeTime;
        // The timer is reset at every attack start, so each charge needs fresh movement.
        chargeTimer = 0;
        base.StartAttack(target);
    }

    protected override Damage CreateDamage() {
        long normalDamage = damage;
        if (chargedAttack) {
            // Damage is raised only while the base builds the Damage and is then restored, so it
            // never compounds: 100 × 2 = 200 for the charged hit, then back to 100.
            damage = FixedMath.Mul(damage, chargedDamageMultiplier);
        }
        Damage d = base.CreateDamage();
        damage = normalDamage;
        return d;
    }

    protected override void UnitAnimatorStartAttack(UnitAnimator animator, float angle) {
        // An empty name clears the special animation for a normal hit.
        animator.SetSpecialAttackAnimation(chargedAttack ? specialAttackAnimation : string.Empty);
        base.UnitAnimatorStartAttack(animator, angle);
    }
}

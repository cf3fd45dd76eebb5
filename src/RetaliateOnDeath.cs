/*
 * Death effect that hits the killer back with damage equal to a share of the killer's current
 * health.
 */
using Lockstep;
using UnityEngine;

public class RetaliateOnDeath : OnDeathEffect
{
    /// <summary>
    /// A fixed-point share; the default quarter turns 800 health into 200 damage.
    /// </summary>
    [FixedNumber]
    [Tooltip("Share of the killer's health dealt back to it")]
    public long healthMultiplier = FixedMath.One / 4;

    public override void Execute(MapObject killer) {
        if (killer && killer.alive) {
            long damage = FixedMath.Mul(killer.GetHealth(), healthMultiplier);
            owner.simulator.CreateDamage(new Damage(damage, Damage.Type.Unit, killer, owner.team, owner));
        }
    }
}

using Lockstep;
using UnityEngine;

/// <summary>
/// Hits the enemies in its area on impact, then keeps hurting them every second while it lasts.
/// </summary>
public class DirtyBombSpell : AreaLastingSpell
{
    [FixedNumber]
    public long damageOnImpact = FixedMath.One * 150;
    [FixedNumber]
    public long damagePerSecond = FixedMath.One * 40;

    private bool exploded;

    public override void InitStats(int level) {
        base.InitStats(level);
        damageOnImpact = MapObject.BoostByLevel(damageOnImpact, level);
        damagePerSecond = MapObject.BoostByLevel(damagePerSecond, level);
    }

    protected override void ApplyEffectEarly(long delta) {
        if (!exploded) {
            exploded = true;
            simulator.CreateDamage(new Damage(damageOnImpact, Damage.Type.Spell, position, team, radius, null));
        }
        simulator.CreateDamage(new Damage(FixedMath.Mul(damagePerSecond, delta), Damage.Type.Spell, position, team, radius, null));
    }
}

using Lockstep;
using UnityEngine;

/// <summary>
/// Strikes the enemies in its area once when it starts, then slows them while it lasts.
/// </summary>
public class ElectrocuteSpell : SpeedSpell
{
    [FixedNumber]
    public long damage = FixedMath.One * 100;

    private bool struck;

    public override void InitStats(int level) {
        base.InitStats(level);
        damage = MapObject.BoostByLevel(damage, level);
    }

    protected override void ApplyEffectEarly(long delta) {
        if (!struck) {
            struck = true;
            simulator.CreateDamage(new Damage(damage, Damage.Type.Spell, position, team, radius, null));
        }
        base.ApplyEffectEarly(delta);
    }
}

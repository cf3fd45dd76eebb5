using Lockstep;
using UnityEngine;

public class CrownBuilding : Building
{
    // share of a spell's damage that a crown building takes
    public const long SPELL_DAMAGE_REDUCTION = 26214; // 0.4

    [Header("[ Crown Building ]")]
    public bool headquarters;

    public override long GetFinalDamage(Damage damage) {
        long dmg = base.GetFinalDamage(damage);
        if (damage.type == Damage.Type.Spell) {
            dmg = FixedMath.Mul(dmg, SPELL_DAMAGE_REDUCTION);
        }
        return dmg;
    }
}

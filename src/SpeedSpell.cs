/*
 * Lasting area spell. In its early phase each step, it multiplies the speed modifier of every
 * living map object it can affect within its area by speedMultiplier, which is 1.5 by default.
 */
using Lockstep;
using UnityEngine;

public class SpeedSpell : AreaLastingSpell
{
    public bool displayStats = true;
    [FixedNumber]
    public long speedMultiplier = FixedMath.One * 3 / 2;

    protected override void ApplyEffectEarly(long delta) {
        foreach (SimObject obj in simulator.GetSimObjects().Values) {
            MapObject target = obj as MapObject;
            if (target && target.alive && CanAffect(target) && IsInRange(target)) {
                target.speedModifier = FixedMath.Mul(target.speedModifier, speedMultiplier);
            }
        }
    }
}

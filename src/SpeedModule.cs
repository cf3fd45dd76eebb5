/*
 * Aura on a map object. Each EarlySimulate it multiplies the speed modifier of every other living
 * map object within range: allies when buff is true, enemies otherwise. InitStats moves the
 * multiplier away from speedMultiplier by changePerLevel for each level above one, upward for a
 * buff and downward otherwise.
 */
using Lockstep;
using UnityEngine;

public class SpeedModule : MonoBehaviour
{
    [Tooltip("Speeds up allies if true, slows down enemies otherwise")]
    public bool buff = true;
    [FixedNumber]
    public long range = FixedMath.One * 3;
    [FixedNumber]
    [Tooltip("Speed multiplier at level 1")]
    public long speedMultiplier = FixedMath.One * 6 / 5;
    [FixedNumber]
    public long changePerLevel = FixedMath.One / 20;

    private MapObject owner;
    private long modifier;

    void Awake() {
        owner = GetComponent<MapObject>();
        modifier = speedMultiplier;
    }

    public long GetBoostedModifier(int level) {
        // Example with the defaults: at level 3 a buff gives 1.2 + 2 × 0.05 = 1.3 in fixed point.
        long change = changePerLevel * (level - 1);
        return buff ? speedMultiplier + change : speedMultiplier - change;
    }

    public void InitStats(int level) {
        modifier = GetBoostedModifier(level);
    }

    public void EarlySimulate(long delta) {
        foreach (SimObject obj in owner.simulator.GetSimObjects().Values) {
            MapObject target = obj as MapObject;
            // Range is measured to the target's edge by subtracting its radius. Modifiers
            // multiply, so overlapping auras stack until the unit resets them in LateSimulate.
            if (target && target != owner && target.alive && target.IsOnSameTeam(owner.team) == buff
                && owner.position.Distance(target.position) - target.GetRadius() <= range) {
                target.speedModifier = FixedMath.Mul(target.speedModifier, modifier);
            }
        }
    }
}

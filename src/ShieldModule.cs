/*
 * Tracks a map object's shield as fixed-point hit points. InitStats scales them by level, and each
 * TakeDamage subtracts the damage and clamps the result at zero. When the shield reaches zero and
 * visuals are on, the owner's shield animator plays its destroyed animation.
 */
using Lockstep;
using UnityEngine;

public class ShieldModule : MonoBehaviour
{
    [FixedNumber]
    public long health = FixedMath.One * 100;

    private MapObject owner;

    void Awake() {
        owner = GetComponent<MapObject>();
    }

    public bool HasHealth() {
        return health > 0;
    }

    public void InitStats(int level) {
        health = MapObject.BoostByLevel(health, level);
    }

    public void TakeDamage(long damage) {
        health -= damage;
        // Any call that leaves health at or below zero clamps it back to zero and calls
        // OnDestroyedShield, so HasHealth then reads false.
        if (health <= 0) {
            health = 0;
            ShieldUnitAnimator shieldAnimator = owner.animator as ShieldUnitAnimator;
            if (shieldAnimator && owner.simulator.VisualsEnabled()) {
                shieldAnimator.OnDestroyedShield();
            }
        }
    }
}

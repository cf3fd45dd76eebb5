/*
 * Death effect that queues an area damage at the owner's position, for the owner's team, going off
 * after the given delay. Only the damage amount scales with level; radius and delay do not.
 */
using Lockstep;
using UnityEngine;

public class SpawnBombOnDeath : OnDeathEffect
{
    [FixedNumber]
    public long dmg = FixedMath.One * 100;
    [FixedNumber]
    public long radius = FixedMath.One;
    [FixedNumber]
    [Tooltip("Seconds until the bomb goes off")]
    public long delay = FixedMath.One;

    public override void InitStats(int level) {
        dmg = MapObject.BoostByLevel(dmg, level);
    }

    public override void Execute(MapObject killer) {
        // The Simulator counts the delay down each step before executing the damage.
        owner.simulator.CreateDamage(new Damage(dmg, Damage.Type.Unit, owner.position, owner.team, radius, owner, delay));
    }
}

/*
 * A delayed area hit. Each step counts down delay; once it reaches zero, the spell deals spell
 * damage in its radius around the target, plays its effect and finishes. It can also sum the
 * damage a cast would do at a spot, and find its team's headquarters.
 */
using Lockstep;
using UnityEngine;

public class DamageSpell : Spell
{
    [FixedNumber]
    public long damage = FixedMath.One * 300;
    [FixedNumber]
    public long radius = FixedMath.One * 2;

    public override void InitStats(int level) {
        damage = MapObject.BoostByLevel(damage, level);
    }

    // hits every enemy around the target once the delay has passed
    public override void Simulate(long delta) {
        base.Simulate(delta);
        delay -= delta;
        // With delay already at zero the spell fires on its first step.
        if (delay > 0) {
            return;
        }
        simulator.CreateDamage(new Damage(damage, Damage.Type.Spell, targetPosition, team, radius, null));
        // The effect size is the diameter as a float.
        OnExecute(targetPosition.ToVector3(), radius.ToFloat() * 2);
        Finish();
    }

    public override void RenderUpdate(float progress) {
        base.RenderUpdate(progress);
        transform.position = position.ToVector3();
    }

    public override long GetRadius() {
        return radius;
    }

    public long GetPotentialDamageInPosition(int team, Vector2d pos, Simulator sim) {
        long total = 0;
        foreach (SimObject obj in sim.GetSimObjects().Values) {
            MapObject target = obj as MapObject;
            if (target && target.alive && target.DoesTakeDamageFromTeam(team)
                && pos.Distance(target.position) <= radius + target.GetRadius()) {
                // Each hit is capped at the target's health, so 300 damage on 120 health adds 120.
                // The raw damage is summed, not GetFinalDamage, so crown buildings count at full
                // value.
                total += System.Math.Min(damage, target.GetHealth());
            }
        }
        return total;
    }

    public MapObject GetHeadquarters() {
        foreach (SimObject obj in simulator.GetSimObjects().Values) {
            CrownBuilding building = obj as CrownBuilding;
            if (building && building.headquarters && building.team == team) {
                return building;
            }
        }
        // Null when the team has no headquarters.
        return null;
    }
}

/*
 * Spell that waits out its delay and then, in one simulation step, kills the caster team's living
 * units within reach of the target. It refunds their token value as energy and finishes.
 * GetPotentialValueInPosition runs the same test and sum without side effects, so a caller can
 * score a position before casting.
 */
using Lockstep;
using UnityEngine;

/// <summary>
/// Sacrifices the caster's own units around the target and gives their token value back.
/// </summary>
public class SacrificeSpell : Spell
{
    [FixedNumber]
    public long radius = FixedMath.One * 2;

    public override void InitStats(int level) {
        // Radius scales with the spell's level through MapObject.BoostByLevel.
        radius = MapObject.BoostByLevel(radius, level);
    }

    public override void Simulate(long delta) {
        base.Simulate(delta);
        // Until delay reaches zero or below, each step only counts down and returns.
        delay -= delta;
        if (delay > 0) {
            return;
        }
        long tokens = 0;
        foreach (SimObject obj in simulator.GetSimObjects().Values) {
            Unit unit = obj as Unit;
            if (IsSacrificed(unit, team, targetPosition)) {
                // Value is read before the damage is created, while the unit still passes the
                // alive check.
                tokens += GetValue(unit);
                simulator.CreateDamage(new SacrificeDamage(unit.GetHealth(), Damage.Type.Self, unit, team, null));
            }
        }
        ((MatchProcessor)simulator.GetCommandProcessor(team)).AddEnergy(tokens, false);
        OnExecute(targetPosition.ToVector3(), radius.ToFloat() * 2);
        Finish();
    }

    public override long GetRadius() {
        return radius;
    }

    public long GetPotentialValueInPosition(int team, Vector2d pos, Simulator sim) {
        long total = 0;
        foreach (SimObject obj in sim.GetSimObjects().Values) {
            Unit unit = obj as Unit;
            if (IsSacrificed(unit, team, pos)) {
                total += GetValue(unit);
            }
        }
        return total;
    }

    private bool IsSacrificed(Unit unit, int team, Vector2d pos) {
        // Non-unit objects arrive as null from the cast and fail the first check. A unit counts if
        // its edge is within reach: radius 2 and unit radius 0.5 reach 2.5 from the target.
        return unit && unit.alive && unit.team == team && pos.Distance(unit.position) <= radius + unit.GetRadius();
    }

    // summoned units came for free and give nothing back
    private long GetValue(Unit unit) {
        return unit.IsSummoned ? 0 : unit.GetTokenValue();
    }
}

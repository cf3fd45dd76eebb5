/*
 * A spell that stays on a target area for a set time. After a start delay it fires its execute
 * visuals once, then counts its remaining duration down each tick and calls the subclass effect
 * hooks. When the duration runs out it finishes its animator and deletes itself from the
 * simulator. EarlySimulate drives both countdowns, and Simulate gates ApplyEffect on the same
 * duration field. The team filter and the circle-overlap range check serve the effect hooks, and
 * GetPotentialValueInPosition scores a candidate target point with the same rules.
 */
using Lockstep;
using UnityEngine;

public abstract class AreaLastingSpell : Spell
{
    public static readonly long DURATION_INCREASE_PER_LEVEL = FixedMath.One / 2;

    [FixedNumber(false, false, 0, FixedMath.One)] public long radius = FixedMath.One;
    [FixedNumber(false, false, 0, FixedMath.One)] public long duration = FixedMath.One;
    [FixedNumber(false, false, 0, FixedMath.One)] public long durationIncreasePerLevel = DURATION_INCREASE_PER_LEVEL;
    public bool buff = true;

    /// <summary>
    /// Set once the delay has run out, so the delay countdown and OnStarted happen only once.
    /// </summary>
    private bool active;

    public override void Setup(Vector2d targetPos, Map map, int team = 0)
    {
        base.Setup(targetPos, map, team);
        // The spell sits at its target point, and the scale below makes the visual as wide in
        // world units as the radius.
        position = targetPosition;
        transform.position = position.ToVector3(CalculateZOrder());
        var radiusFloat = radius.ToFloat();
        transform.localScale = new Vector3(radiusFloat, radiusFloat, radiusFloat);
    }

    public override void EarlySimulate(long delta)
    {
        if (!active)
        {
            // The delay counts down only until start; OnStarted runs on the first tick it reaches
            // zero or below.
            delay -= delta;
            if (delay <= 0)
            {
                OnStarted();
            }
        }

        if (delay <= 0)
        {
            // duration holds the remaining time, counted down from the value InitStats set,
            // starting on the same tick as OnStarted.
            duration -= delta;
            if (duration <= 0)
            {
                OnFinished();
            }
            else
            {
                ApplyEffectEarly(delta);
            }
        }
    }

    public override void Simulate(long delta)
    {
        base.Simulate(delta);
        // ApplyEffect stops once EarlySimulate has counted the duration to zero or below.
        if (duration > 0)
        {
            ApplyEffect(delta);
        }
    }

    protected void OnStarted()
    {
        active = true;
        // Visuals get the diameter, which is twice the radius.
        OnExecute(position.ToVector3(0), radius.ToFloat() * 2);
    }

    protected virtual void ApplyEffectEarly(long delta)
    {

    }

    protected virtual void ApplyEffect(long delta)
    {

    }

    protected virtual void OnFinished()
    {
        if (spellAnimator && simulator.VisualsEnabled())
        {
            spellAnimator.OnFinished();
        }

        simulator.DeleteObject(id);
    }

    protected virtual bool CanAffect(MapObject obj)
    {
        var sameTeam = obj.IsOnSameTeam(team);
        if (buff)
        {
            return sameTeam;
        }
        return !sameTeam;
    }

    protected bool IsInRange(MapObject target)
    {
        // True when the target's circle touches the area: radius 1, target radius 0.5 and distance
        // 1.4 give 0.9 <= 1.
        return position.Distance(target.position) - target.GetRadius() <= radius;
    }

    public override void InitStats(int level)
    {
        base.InitStats(level);
        // Adds the per-level boost onto whatever duration currently holds; level 1 leaves it
        // unchanged.
        duration = GetBoostedDuration(level);
    }

    protected float CalculateZOrder()
    {
        // The sort value is the position projected onto the camera's on-screen up direction, taken
        // from the camera's z rotation.
        var dir = Vector2.zero;
        if (dir == Vector2.zero)
        {
            var angles = Camera.main.transform.eulerAngles;
            dir.x = -Mathf.Sin(angles.z * Mathf.Deg2Rad);
            dir.y = Mathf.Cos(Camera.main.transform.eulerAngles.z * Mathf.Deg2Rad);
        }

        return position.x.ToFloat() * dir.x + position.y.ToFloat() * dir.y;
    }

    public override long GetRadius()
    {
        return radius;
    }

    public long GetBoostedDuration(int level)
    {
        // level - 1 is a plain int, so ordinary multiplication keeps the fixed-point scale:
        // duration 1.0, boost 0.5 and level 3 give 1.0 + 0.5 * 2 = 2.0.
        return duration + durationIncreasePerLevel * (level - 1);
    }

    public long GetPotentialValueInPosition(int team, Vector2d pos, Simulator simulator = null)
    {
        long totalValue = 0;
        var allUnits = (simulator ?? this.simulator).GetSimObjects().Values;

        foreach (var unit in allUnits)
        {
            var visibleMapObject = unit as MapObject;
            if (visibleMapObject && visibleMapObject.alive)
            {
                // Non-buff spells count units that take damage from team; buffs count units on
                // that team.
                if (buff == false && visibleMapObject.DoesTakeDamageFromTeam(team) || buff == true && visibleMapObject.IsOnSameTeam(team))
                {
                    // Compares squared distances to skip a square root, and FixedMath.Mul keeps
                    // the squared sum in fixed-point scale. A unit counts when its circle overlaps
                    // the area.
                    var distanceToHit = FixedMath.Mul(radius + visibleMapObject.GetRadius(), radius + visibleMapObject.GetRadius());
                    if (pos.SqrDistance(visibleMapObject.position.x, visibleMapObject.position.y) <= distanceToHit)
                    {
                        totalValue += visibleMapObject.GetTokenValue();
                    }
                }
            }
        }

        return totalValue;
    }
}

/*
 * Holds a pending damage event for the lockstep simulation and applies it in Execute, either to
 * one target or to every MapObject near a position. With a target and no positive radius, only
 * that target is hit, and only if it takes damage from the team. Otherwise every object
 * overlapping the circle around position is hit, filtered by team and by targetType.
 * SacrificeDamage keeps the same data but hits objects on its own team, skips the target-type
 * check and compares distance against the radius alone. CollisionData pairs a Unit with a Vector2d
 * distance.
 */
using System.Linq;
using UnityEngine;
using Lockstep;

public class CollisionData
{
    public Unit collider;
    public Vector2d distance;

    public CollisionData(Unit collider, Vector2d distance)
    {
        this.collider = collider;
        this.distance = distance;
    }
}

public class Damage
{
    public enum Type
    {
        Unit,
        Building,
        Spell,
        Self
    };
    
    public Type type;
    /// <summary>
    /// Stored by both constructors; Execute never reads it.
    /// </summary>
    public long delay;
    public int team;
    /// <summary>
    /// Defaults to AirGround and can be narrowed with SetTargetType; only the area branches of
    /// Execute check it, not the single-target hit.
    /// </summary>
    public AttackModule.TargetType targetType = AttackModule.TargetType.AirGround;

    [SerializeField, FixedNumber] public long damage; // Damage this unit does
    [SerializeField, FixedNumber] protected long radius; // How far that damage reaches
    public MapObject target; // The unit that POD was launched at, perhaps none in the case of a spell
    public MapObject owner;
    protected Vector2d position = Vector2d.zero; // The position that the range is calculated from (set by the target sometimes)
    
	/// <summary>
	/// Leaves radius at zero, so Execute hits only the target; target must be non-null because its
	/// position is read here.
	/// </summary>
	public Damage(long damage, Type type, MapObject target, int team, MapObject owner,long delay = 0)
    {
        this.damage = damage;
        this.type = type;
        this.target = target;
        this.team = team;
        this.delay = delay;

        this.position = target.position;
        this.owner = owner;
    }

    /// <summary>
    /// Leaves target unset, so Execute always takes the area branch around the given position.
    /// </summary>
    public Damage(long damage, Type type, Vector2d position, int team, long radius, MapObject owner,long delay = 0)
    {
        this.damage = damage;
        this.type = type;
        this.position = position;
        this.radius = radius;
        this.team = team;
        this.owner = owner;
        this.delay = delay;
	}

    public void SetTargetType(AttackModule.TargetType targetType)
    {
        this.targetType = targetType;
    }

	public virtual void Execute(Simulator simulator)
    {
        // When target tests false, the hit is resolved purely as an area around position.
        if (target)
        {
            if (radius > 0)
            {
                foreach (SimObject obj in simulator.GetSimObjects().Values)
                {
                    if (obj is MapObject)
                    {
                        MapObject mapObj = obj as MapObject;
                        // Overlap test adds the object's own radius: with radius 2, object radius
                        // 1 and distance 2.5, the object is hit.
                        if (mapObj.DoesTakeDamageFromTeam(team) && AttackModule.CanTarget(mapObj, targetType) && position.Distance(mapObj.position) <= (radius + mapObj.GetRadius()))
                        {
                            mapObj.TakeDamage(this);
                        }
                    }
                }
            }
            else if (target.DoesTakeDamageFromTeam(team))
            {
                target.TakeDamage(this);
            }
        }
        else
        {
            // With no target and a zero radius, only objects whose own radius reaches position are
            // hit.
            foreach (SimObject obj in simulator.GetSimObjects().Values)
            {
                if (obj is MapObject)
                {
                    MapObject mapObj = obj as MapObject;
                    if (mapObj.DoesTakeDamageFromTeam(team) && AttackModule.CanTarget(mapObj, targetType) && position.Distance(mapObj.position) <= (radius + mapObj.GetRadius()))
                    {
                        mapObj.TakeDamage(this);
                    }
                }
            }
        }
	}
}

public class SacrificeDamage : Damage
{
    public SacrificeDamage(long damage, Type type, MapObject target, int team, MapObject owner, long delay = 0) : base(damage, type, target, team, owner, delay)
    {
    }

    public SacrificeDamage(long damage, Type type, Vector2d position, int team, long radius, MapObject owner, long delay = 0) : base(damage, type, position, team, radius, owner, delay)
    {
    }

    public override void Execute(Simulator simulator)
    {
        if (target)
        {
            if (radius > 0)
            {
                foreach (SimObject obj in simulator.GetSimObjects().Values)
                {
                    if (obj is MapObject)
                    {
                        MapObject mapObj = obj as MapObject;
                        // Only objects on the same team are hit, measured against radius alone,
                        // with no object radius and no CanTarget check.
                        if (mapObj.team == team &&  position.Distance(mapObj.position) <= radius)
                        {
                            mapObj.TakeDamage(this);
                        }
                    }
                }
            }
            else if (target.team == team)
            {
                target.TakeDamage(this);
            }
        }
        else
        {
            foreach (SimObject obj in simulator.GetSimObjects().Values)
            {
                if (obj is MapObject)
                {
                    MapObject mapObj = obj as MapObject;
                    if (mapObj.team == team &&  position.Distance(mapObj.position) <= radius)
                    {
                        mapObj.TakeDamage(this);
                    }
                }
            }
        }
    }
}

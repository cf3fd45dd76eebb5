/*
 * A map object that walks. Each step it moves toward a chased target or down its lane, records its
 * velocity and updates the move animation. In the collision phase it sums a push out of overlaps
 * with units of its own layer, and in the late phase applies that push where walkable and resets
 * its modifiers. Rendering interpolates between the previous and current step positions, and death
 * raises onDeath after the base handling.
 */
using System;
using Lockstep;
using UnityEngine;

public class Unit : MapObject
{
    [Header("[ Unit ]")]
    [FixedNumber]
    [Tooltip("Walking speed in units per second")]
    public long speed = FixedMath.One;
    [FixedNumber]
    public long radius = FixedMath.One * 2 / 5;

    public event Action<Unit> onDeath;

    public bool IsSummoned { get; set; }

    private bool hasPath;
    private Vector2d pathTarget;
    private Vector2d lastPosition;
    private Vector2d velocity;
    private Vector2d push;
    private float lastAngle;

    public override void Setup(Vector2d startingPos, Map map, int team = 0, bool ignoreZone = false) {
        // The start point is moved to the closest placeable spot before the base setup uses it.
        startingPos = map.FindClosestPlacablePosition(startingPos, gameObject, team, ignoreZone);
        base.Setup(startingPos, map, team, ignoreZone);
        // Without this, the first RenderUpdate would interpolate from the origin.
        lastPosition = position;
    }

    public override void OnCreate(Simulator simulator) {
        base.OnCreate(simulator);
        UnitAnimator unitAnimator = animator as UnitAnimator;
        if (unitAnimator && simulator.VisualsEnabled()) {
            // A unit with a deploy time shows its spawning pose until Deploy clears it.
            unitAnimator.spawning = deployTime > 0;
            unitAnimator.PoseUnit(team);
        }
    }

    public override void Deploy() {
        base.Deploy();
        UnitAnimator unitAnimator = animator as UnitAnimator;
        // Only units that were spawning switch animation here.
        if (unitAnimator && simulator.VisualsEnabled() && unitAnimator.spawning) {
            unitAnimator.spawning = false;
            unitAnimator.UpdateAnimation();
        }
    }

    public void FindPathTo(Vector2d target) {
        // The path target replaces lane movement until ResetPath is called.
        hasPath = true;
        pathTarget = target;
    }

    public void ResetPath() {
        hasPath = false;
    }

    // velocity of the last step, in units per second
    public Vector2d GetLastMovedDistanceDelta() {
        return velocity;
    }

    public ChargeAttackModule GetChargeAttackModule() {
        return GetComponent<ChargeAttackModule>();
    }

    public OnDeathEffect GetOnDeathEffect() {
        return GetComponent<OnDeathEffect>();
    }

    public override long GetRadius() {
        return radius;
    }

    public override void Simulate(long delta) {
        // Saved before moving, so the velocity and the render interpolation both start from this
        // step's starting point.
        lastPosition = position;
        base.Simulate(delta);
        // Moves only once deployed and, when it has an attack module, only while that module
        // allows movement.
        if (deployed && (!GetAttackModule() || GetAttackModule().CanMove())) {
            Move(delta);
        }
        // Displacement divided by delta: 0.1 unit in a 0.1 s step gives 1 unit per second. The
        // collision push applied later in LateSimulate is not included.
        velocity = new Vector2d(FixedMath.Div(position.x - lastPosition.x, delta), FixedMath.Div(position.y - lastPosition.y, delta));
        UpdateMoveAnimation();
    }

    // toward the chased target, else down the lane: the enemy tower on this side, then the HQ
    private void Move(long delta) {
        Vector2d goal;
        if (hasPath) {
            goal = pathTarget;
        } else {
            CrownBuilding building = GetLaneTarget();
            if (!building) {
                return;
            }
            goal = building.position;
        }
        // Air units fly straight to the goal; ground units take the map's next waypoint.
        Vector2d waypoint = type == Type.Air ? goal : map.GetNextWaypoint(position, goal);
        // Example: speed 1 with modifier 1.5 over 0.1 s gives 0.15 units.
        long step = FixedMath.Mul(FixedMath.Mul(speed, speedModifier), delta);
        long dist = position.Distance(waypoint);
        // Snaps to the waypoint instead of overshooting it.
        if (dist <= step) {
            position = waypoint;
        } else {
            // Moves step units along the direction to the waypoint by scaling each axis by step /
            // dist.
            position = position + new Vector2d(FixedMath.Div(FixedMath.Mul(waypoint.x - position.x, step), dist),
                                               FixedMath.Div(FixedMath.Mul(waypoint.y - position.y, step), dist));
        }
    }

    private CrownBuilding GetLaneTarget() {
        CrownBuilding target = null;
        foreach (SimObject obj in simulator.GetSimObjects().Values) {
            CrownBuilding building = obj as CrownBuilding;
            // Only living crown buildings that this team can damage count.
            if (!building || !building.alive || !building.DoesTakeDamageFromTeam(team)) {
                continue;
            }
            // A tower on the unit's side of x = 0 is returned at once; x exactly 0 counts as the
            // positive side.
            if (!building.headquarters && (building.position.x < 0) == (position.x < 0)) {
                return building;
            }
            // Without a same-side tower the HQ wins, with any other tower as a fallback if no HQ
            // is found.
            if (building.headquarters || !target) {
                target = building;
            }
        }
        return target;
    }

    private void UpdateMoveAnimation() {
        UnitAnimator unitAnimator = animator as UnitAnimator;
        if (!unitAnimator || !simulator.VisualsEnabled()) {
            return;
        }
        // Zero velocity means standing; the direction comes from atan2 in radians.
        bool moving = velocity.x != 0 || velocity.y != 0;
        float angle = Mathf.Atan2(velocity.y.ToFloat(), velocity.x.ToFloat());
        // Turns of 0.3 rad or less are not passed on. The animator hears only of starting,
        // stopping or a larger turn.
        if (moving != unitAnimator.moving || (moving && Mathf.Abs(angle - lastAngle) > 0.3f)) {
            unitAnimator.moving = moving;
            if (moving) {
                lastAngle = angle;
                unitAnimator.OnChangedDirection(angle);
            } else {
                unitAnimator.UpdateAnimation();
            }
        }
    }

    // units of one layer (ground or air) push each other apart
    public override void CheckCollisions() {
        // Recomputed each step. Every unit sums its push in this phase before any push is applied
        // in LateSimulate, so unit order does not affect the result.
        push = Vector2d.zero;
        foreach (SimObject obj in simulator.GetSimObjects().Values) {
            Unit other = obj as Unit;
            if (!other || other == this || (other.type == Type.Air) != (type == Type.Air)) {
                continue;
            }
            long dist = position.Distance(other.position);
            // Each unit takes half the overlap, so the pair separates by the full overlap: radii
            // 0.4 and 0.4 at 0.6 apart give 0.1 each.
            long overlap = (radius + other.radius - dist) / 2;
            if (overlap <= 0) {
                continue;
            }
            // Coincident units are split along x by id: the lower id moves left and the higher id
            // moves right.
            if (dist == 0) {
                push.x += id < other.id ? -overlap : overlap;
            } else {
                // The vector away from the other unit is scaled to length overlap; pushes from
                // several neighbours add up.
                push = push + (position - other.position) * FixedMath.Div(overlap, dist);
            }
        }
    }

    public override void LateSimulate(long delta) {
        Vector2d pushed = position + push;
        // A ground unit stays put when its pushed spot is unwalkable; an air unit always takes it.
        if (type == Type.Air || map.grid.ValidateWorldCoordinatesNoFlags(pushed, NodeFlags.Unwalkable)) {
            position = pushed;
        }
        // Reset after movement has used them, so the next step's auras and spells start from a
        // clean value.
        ResetModifiers();
    }

    public override void RenderUpdate(float progress) {
        // A progress of 0 shows the previous step's position and 1 the current one.
        transform.position = Vector3.Lerp(lastPosition.ToVector3(), position.ToVector3(), progress);
    }

    protected override void Die(int damageDealer) {
        // onDeath fires after the base death handling.
        base.Die(damageDealer);
        if (onDeath != null) {
            onDeath(this);
        }
    }
}

/*
 * Sets up a static MapObject on the map grid and can decay it over time. Setup snaps the building
 * to a placeable spot and marks a rectangle of grid nodes around it as unbuildable and a smaller
 * or equal one as unwalkable. Die clears the same two rectangles before the base death runs, so it
 * relies on nodeIndex and the half sizes staying unchanged. When decayTime is set, each deployed
 * tick sends the building damage to itself, scaled so full health drains in decayTime.
 */
using Lockstep;
using UnityEngine;

public class Building : MapObject
{
    [Header("[ Building ]")]
    public Vector2d halfSize = Vector2d.one;
    public Vector2d halfBuildableSize = Vector2d.one;

    /// <summary>
    /// Half extents in grid nodes used for flagging; x and y are truncated to ints, so (1,1) covers
    /// a 3x3 block around the centre node.
    /// </summary>
    [ReadOnly] public Vector2d nodeHalfSize = Vector2d.one;
    [ReadOnly] public Vector2d nodeHalfBuildableSize = Vector2d.one;

    [Tooltip("How long (in seconds) it takes for this object to decay it's health to 0. (Disabled if 0)")]
    [FixedNumber]
    public long decayTime = 0;
    [FixedNumber]
    private long decayHealthPerSecond; // calculated at setup

    public GameObject lastingEffect;

    /// <summary>
    /// Grid node at the building's centre, stored in Setup and reused by Die to clear the same
    /// nodes.
    /// </summary>
    protected int nodeIndex;
    
    public override void Setup(Vector2d startingPos, Map map, int team = 0, bool ignoreZone = false) {
        startingPos = map.FindClosestPlacablePosition(startingPos, gameObject, team, ignoreZone);
        this.nodeIndex = map.grid.GetClosestNodeIndex(startingPos);
        base.Setup(startingPos, map, team, ignoreZone);
        // setup parameters: grid unbuildable and unwalkable area
        int x, y;
        x = nodeHalfBuildableSize.x.ToInt();
        y = nodeHalfBuildableSize.y.ToInt();
        for (int i = map.grid.nodes[nodeIndex].X - x; i <= map.grid.nodes[nodeIndex].X + x; ++i) {
            for (int j = map.grid.nodes[nodeIndex].Y - y; j <= map.grid.nodes[nodeIndex].Y + y; ++j) {
                // Nodes off the grid edge are skipped, so buildings at the border flag only the
                // part that is on the grid.
                if (!map.grid.IsValid(i, j)) {
                    continue;
                }
                map.AddFlagToNode(i, j, NodeFlags.Unbuildable);
            }
        }

        x = nodeHalfSize.x.ToInt();
        y = nodeHalfSize.y.ToInt();
        for (int i = map.grid.nodes[nodeIndex].X - x; i <= map.grid.nodes[nodeIndex].X + x; ++i) {
            for (int j = map.grid.nodes[nodeIndex].Y - y; j <= map.grid.nodes[nodeIndex].Y + y; ++j) {
                if (!map.grid.IsValid(i, j)) {
                    continue;
                }
                map.AddFlagToNode(i, j, NodeFlags.Unwalkable);
            }
        }
        
        // overall decay speed
        if (decayTime > 0) {
            // Max health 100 with a decayTime of 20 gives 5 health per second.
            decayHealthPerSecond = FixedMath.Div(GetMaxHealth(), decayTime);
        }
    }

    public override void Deploy()
    {
        base.Deploy();
        if (lastingEffect != null && simulator.VisualsEnabled()) {
            GameObject go = GameObject.Instantiate(lastingEffect, position.ToVector3(), Quaternion.identity);
            go.transform.parent = transform;
        }
    }

    public override void Simulate(long delta)
    {
        base.Simulate(delta);

        // Decay waits until deployment.
        if (!deployed) return;
        
        // decay
        if (decayHealthPerSecond > 0) {
            // damage self
            Damage d = new Damage(FixedMath.Mul(decayHealthPerSecond, delta), Damage.Type.Self, this, -1, this);
            simulator.CreateDamage(d);
        }
    }

    public override void LateSimulate(long delta) {
        // Modifiers are cleared at the end of every tick, so anything that changes them has to
        // apply them again each tick.
        ResetModifiers();   
    }

    public override long GetRadius()
    {
        // Uses the smaller half extent, so range checks treat the building as a circle that fits
        // inside its footprint.
        return halfSize.Min();
    }

    protected override void Die(int damageDealer) {
        // unblock grid for buildable
        int x = nodeHalfBuildableSize.x.ToInt();
        int y = nodeHalfBuildableSize.y.ToInt();
        for (int i = map.grid.nodes[nodeIndex].X - x; i <= map.grid.nodes[nodeIndex].X + x; ++i) {
            for (int j = map.grid.nodes[nodeIndex].Y - y; j <= map.grid.nodes[nodeIndex].Y + y; ++j) {
                if (!map.grid.IsValid(i, j)) {
                    continue;
                }
                map.RemoveFlagFromNode(i, j, NodeFlags.Unbuildable);
            }
        }

        // unblock grid for unwalkable
        x = nodeHalfSize.x.ToInt();
        y = nodeHalfSize.y.ToInt();
        for (int i = map.grid.nodes[nodeIndex].X - x; i <= map.grid.nodes[nodeIndex].X + x; ++i) {
            for (int j = map.grid.nodes[nodeIndex].Y - y; j <= map.grid.nodes[nodeIndex].Y + y; ++j) {
                if (!map.grid.IsValid(i, j)) {
                    continue;
                }
                map.RemoveFlagFromNode(i, j, NodeFlags.Unwalkable);
            }
        }

        base.Die(damageDealer);
    }
}

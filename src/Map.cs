/*
 * Builds the arena's flag grid once, answers zone and placement questions, and steers ground
 * units. Placement snaps a dropped card to the nearest node that suits its footprint and zone.
 * Steering runs Dijkstra outward from the goal cell into a distance field, caches it per goal, and
 * walks a few cells downhill from the unit to pick the next waypoint. Changing a node's flags
 * through AddFlagToNode or RemoveFlagFromNode drops every cached field, since the fields depend on
 * which cells are walkable.
 */
using System.Collections.Generic;
using Lockstep;
using UnityEngine;

/// <summary>
/// The arena: x from -9 to 9, y from -13 to 13 in half-unit cells. Team 0 holds the bottom half,
/// team 1 the top; the river at y = 0 can only be crossed on the bridges at x = -5.1 and 5.1.
/// </summary>
public class Map
{
    /// <summary>
    /// 37 columns and 53 rows at CELL_SIZE steps give 18 / 0.5 + 1 and 26 / 0.5 + 1 cells, the
    /// spans of -9 to 9 and -13 to 13.
    /// </summary>
    private const int WIDTH = 37;
    private const int HEIGHT = 53;
    private const long CELL_SIZE = FixedMath.One / 2;
    private const long ZONE_BORDER = FixedMath.One;              // a team places cards beyond |y| > 1
    private const long RIVER_HALF_WIDTH = FixedMath.One / 2;
    private const long BRIDGE_MIN_X = FixedMath.One * 9 / 2;     // bridges cover 4.5 <= |x| <= 5.5
    private const long BRIDGE_MAX_X = FixedMath.One * 11 / 2;
    private const int LOOK_AHEAD = 3;
    private static readonly int[] DX = { 0, 0, -1, 1, -1, 1, -1, 1 };
    private static readonly int[] DY = { 1, -1, 0, 0, 1, 1, -1, -1 };

    public Grid grid;
    public Transform objectsParent;

    // distance fields toward a goal cell, dropped whenever the grid changes
    private Dictionary<int, int[]> paths = new Dictionary<int, int[]>();

    public Map() {
        grid = new Grid(WIDTH, HEIGHT, CELL_SIZE);
        for (int x = 0; x < WIDTH; x++) {
            for (int y = 0; y < HEIGHT; y++) {
                Vector2d p = grid.GetPosition(x, y);
                long absX = System.Math.Abs(p.x);
                NodeFlags flags = NodeFlags.Arena;
                // Rows with |y| up to 1 get no zone flag; of these only the river band |y| <= 0.5
                // outside the bridges is blocked, so the strips at 0.5 < |y| <= 1 stay walkable
                // but belong to neither team.
                if (p.y < -ZONE_BORDER) {
                    flags |= NodeFlags.ZoneTeam0;
                } else if (p.y > ZONE_BORDER) {
                    flags |= NodeFlags.ZoneTeam1;
                } else if (System.Math.Abs(p.y) <= RIVER_HALF_WIDTH && (absX < BRIDGE_MIN_X || absX > BRIDGE_MAX_X)) {
                    flags |= NodeFlags.Unwalkable | NodeFlags.Unbuildable;
                }
                grid.SetNodeValue(x, y, flags);
            }
        }
    }

    private static NodeFlags GetZoneFlag(int team) {
        return team == 0 ? NodeFlags.ZoneTeam0 : NodeFlags.ZoneTeam1;
    }

    public bool IsInZone(Vector2d pos, int team) {
        return grid.ValidateWorldCoordinates(pos, GetZoneFlag(team));
    }

    public Vector2d FindClosestPlacablePosition(Vector2d pos, GameObject prefab, int team, bool ignoreZone) {
        int halfX = 0, halfY = 0;
        NodeFlags blocked = NodeFlags.Unwalkable;
        // Buildings give their footprint in nodes directly; a collider's half size is in world
        // units and is divided by CELL_SIZE, so a half size of 1 becomes 2 cells. A prefab with
        // neither counts as one cell that only has to be walkable.
        Building building = prefab.GetComponent<Building>();
        SimCollider simCollider = prefab.GetComponent<SimCollider>();
        if (building) {
            halfX = building.nodeHalfSize.x.ToInt();
            halfY = building.nodeHalfSize.y.ToInt();
            blocked = NodeFlags.Unbuildable;
        } else if (simCollider) {
            halfX = FixedMath.Div(simCollider.halfSize.x, CELL_SIZE).ToInt();
            halfY = FixedMath.Div(simCollider.halfSize.y, CELL_SIZE).ToInt();
            blocked = NodeFlags.Unbuildable;
        }
        NodeFlags zone = ignoreZone ? NodeFlags.Arena : GetZoneFlag(team);
        int index = grid.GetClosestNodeIndex(pos, zone, blocked, halfX, halfY);
        // Keeps the exact drop point when it lies on the grid and its own nearest node is the
        // chosen one, so a valid drop is not moved to a cell centre.
        if (grid.ValidateWorldCoordinates(pos) && index == grid.GetClosestNodeIndex(pos)) {
            return pos; // fits where it was dropped
        }
        return grid.GetPosition(index);
    }

    public void AddFlagToNode(int x, int y, NodeFlags flag) {
        grid.AddFlag(x, y, flag);
        paths.Clear();
    }

    public void RemoveFlagFromNode(int x, int y, NodeFlags flag) {
        grid.RemoveFlag(x, y, flag);
        paths.Clear();
    }

    /// <summary>
    /// Where a ground unit at from heads next on the shortest walkable way to to.
    /// </summary>
    public Vector2d GetNextWaypoint(Vector2d from, Vector2d to) {
        int goal = GetClampedIndex(to);
        int[] dist;
        if (!paths.TryGetValue(goal, out dist)) {
            // Past 64 cached fields the whole cache is emptied rather than single goals being
            // evicted.
            if (paths.Count > 64) {
                paths.Clear();
            }
            dist = BuildDistances(goal);
            paths[goal] = dist;
        }
        int start = GetClampedIndex(from);
        int cur = start;
        // Follows the steepest descent for at most LOOK_AHEAD cells; with strict less-than, ties
        // keep the first neighbour in DX/DY order. A cell with no lower neighbour, including one
        // the field never reached, ends the walk.
        for (int i = 0; i < LOOK_AHEAD && cur != goal; i++) {
            int next = cur;
            for (int k = 0; k < 8; k++) {
                int nx = grid.nodes[cur].X + DX[k];
                int ny = grid.nodes[cur].Y + DY[k];
                if (grid.IsValid(nx, ny) && dist[grid.GetGridIndex(nx, ny)] < dist[next]) {
                    next = grid.GetGridIndex(nx, ny);
                }
            }
            if (next == cur) {
                break;
            }
            cur = next;
        }
        // With no progress or with the goal reached, the unit is sent straight to the exact target
        // instead of a cell centre.
        if (cur == start || cur == goal) {
            return to;
        }
        return grid.GetPosition(cur);
    }

    private int GetClampedIndex(Vector2d pos) {
        int x = System.Math.Clamp(grid.GetXFromPos(pos), 0, WIDTH - 1);
        int y = System.Math.Clamp(grid.GetYFromPos(pos), 0, HEIGHT - 1);
        return grid.GetGridIndex(x, y);
    }

    // Dijkstra from the goal (2 a straight step, 3 a diagonal one). Walkable cells lead only to
    // walkable cells; a blocked goal (a building) is left through its blocked cells.
    private int[] BuildDistances(int goal) {
        int[] dist = new int[grid.nodes.Length];
        for (int i = 0; i < dist.Length; i++) {
            dist[i] = int.MaxValue;
        }
        dist[goal] = 0;
        PriorityQueue<int, int> open = new PriorityQueue<int, int>();
        open.Enqueue(goal, 0);
        int cur, d;
        while (open.TryDequeue(out cur, out d)) {
            // Skips stale queue entries left behind when a cell was later reached more cheaply.
            if (d > dist[cur]) {
                continue;
            }
            bool curBlocked = grid.nodes[cur].HasAny(NodeFlags.Unwalkable);
            for (int k = 0; k < 8; k++) {
                int nx = grid.nodes[cur].X + DX[k];
                int ny = grid.nodes[cur].Y + DY[k];
                if (!grid.IsValid(nx, ny)) {
                    continue;
                }
                int next = grid.GetGridIndex(nx, ny);
                if (!curBlocked && grid.nodes[next].HasAny(NodeFlags.Unwalkable)) {
                    continue;
                }
                // The first four directions are straight and the rest diagonal; costs 2 and 3 make
                // a diagonal 1.5 straight steps, so reaching the cell up and to the right costs 3
                // diagonally against 4 by going right then up.
                int nd = d + (k < 4 ? 2 : 3);
                if (nd < dist[next]) {
                    dist[next] = nd;
                    open.Enqueue(next, nd);
                }
            }
        }
        return dist;
    }
}

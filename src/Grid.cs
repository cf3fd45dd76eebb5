/*
 * Maps a centred, fixed-point world space onto a width-by-height array of nodes stored row by row,
 * and answers flag, penalty and placement queries on it. World positions become cell coordinates
 * through GetXFromPos/GetYFromPos, then a flat index through GetGridIndex, and every lookup goes
 * through that path. Nodes are filled one by one through SetNodeValue after construction. Methods
 * that read a node's stored X/Y (GetPosition(index), GetNodePenalty(index), the footprint scan in
 * IsPlaceable) depend on that slot having been set. GetClosestNodeIndex searches outward in square
 * rings for the nearest cell that fits a flag filter and an optional footprint.
 */
using Lockstep;

public class Grid 
{
    /// <summary>
    /// Flat row-major storage: the cell (x, y) lives at y * width + x, so the length is width *
    /// height.
    /// </summary>
    public Node[] nodes;
    public int width;
    public int height;
    /// <summary>
    /// Fixed-point edge length of one cell, used to scale between grid coordinates and world units.
    /// </summary>
    private long size;
    public Grid(int w, int h, long s)
    {
        width = w;
        height = h;
        size = s;
        Initialize();
    }
    public void Initialize()
    {
        // Replaces the whole array, so any node set earlier is lost; the grid must be filled again
        // after a call.
        nodes  = new Node[width * height];
    }
    /// <summary>
    /// Return grid node flags
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public NodeFlags GetNodeFlags(int x, int y)
    {
        // Only the flat index is bounds-checked here, not x and y separately.
        return GetNodeFlags(GetGridIndex(x,y));
    }
    public NodeFlags GetNodeFlags(int index)
    {
        if(IsIndexValid(index))
        {
            return nodes[index].flags;
        }
        return NodeFlags.Invalid;
    }
    public Node GetNode(Vector2d position)
    {
         // The index is not bounds-checked, so a position off the grid makes the array access
         // throw.
         int index = GetClosestNodeIndex(position);
         return nodes[index];
    }
    /// <summary>
    /// Get node world position.
    /// dont be confused with grid index.
    /// this uses real world position
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public Vector2d GetPosition(int x, int y)
    {
        // Cell coordinates are shifted by half the grid so the grid centre sits at the world
        // origin: with width 10, x = 0 gives -5 * size and x = 5 gives 0; integer division makes
        // width 9 shift by 4.
        return new Vector2d(FixedMath.Mul(size, FixedMath.Create(x - width / 2)), FixedMath.Mul(size, FixedMath.Create(y - height / 2)));
    }
    public Vector2d GetPosition(int index)
    {
        Node node = nodes[index];
        return GetPosition(node.X, node.Y);
    }

    /// <summary>
    /// Grid index x
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public int GetXFromPos(Vector2d position)
    {
        // Inverse of GetPosition: the position is divided by the cell size, rounded to the nearest
        // cell and shifted back, so a world x of 0 on a width-10 grid gives column 5.
        return FixedMath.RoundToInt(FixedMath.Div(position.x, size)) +  width / 2;
    }
    /// <summary>
    /// Grid index y
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public int GetYFromPos(Vector2d position)
    {
        return FixedMath.RoundToInt(FixedMath.Div(position.y, size)) +  height / 2;
    }
    /// <summary>
    /// Closest grid index.
    /// this doesnt validate the bound
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public int GetClosestNodeIndex(Vector2d position)
    {
        // Returns the raw flat index even for positions off the grid; callers must check it with
        // IsIndexValid or IsValid.
        return GetGridIndex(GetXFromPos(position), GetYFromPos(position));
    }

    public int GetClosestNodeIndex(Vector2d position, NodeFlags hasAnyFlags, NodeFlags hasNoFlags, int halfSizeX = 0, int halfSizeY = 0)
    {
        int x = GetXFromPos(position);
        int y = GetYFromPos(position);
        // The cell under the position is returned at once when it fits; otherwise the ring search
        // below starts around that cell, even when it lies off the grid.
        if (ValidateCoordinates(x,y) && IsPlaceable(x, y, halfSizeX, halfSizeY, hasAnyFlags, hasNoFlags))
        {
            return GetGridIndex(x, y);
        }
        else
        {
            // Each pass checks the square ring at distance gridSize: its top row, bottom row, left
            // column and right column. The search stops once the ring lies fully outside the grid
            // on all four sides.
            for (int gridSize = 1;
                (x + gridSize < width - 1 || y + gridSize < height - 1 || x - gridSize >= 0 || y - gridSize >= 0);
                gridSize++)
            {
                // Top
                {
                    int yMove = y + gridSize;
                    int xMove = x;
                    // Cells are tried from the centre column outward, alternating right and left,
                    // so nearer cells in the row win. At xIter 0 the same cell is tested twice.
                    for (int xIter = 0; xIter <= gridSize; xIter++)
                    {
                        xMove = x + xIter;
                        int resultIndex = GetGridIndex(xMove, yMove);

                        if (IsValid(xMove, yMove) &&
                            IsPlaceable(resultIndex, halfSizeX, halfSizeY, hasAnyFlags, hasNoFlags))
                            return resultIndex;

                        xMove = x - xIter;
                        resultIndex = GetGridIndex(xMove, yMove);

                        if (IsValid(xMove, yMove) && IsPlaceable(resultIndex, halfSizeX, halfSizeY, hasAnyFlags, hasNoFlags))
                            return resultIndex;
                    }
                }

                // Bottom
                {
                    // Same scan as the top row, one ring below the start cell.
                    int xMove = x;
                    int yMove = y - gridSize;
                    for (int xIter = 0; xIter <= gridSize; xIter++)
                    {
                        xMove = x + xIter;
                        int resultIndex = GetGridIndex(xMove, yMove);

                        if (IsValid(xMove, yMove) &&
                            IsPlaceable(resultIndex, halfSizeX, halfSizeY, hasAnyFlags, hasNoFlags))
                            return resultIndex;

                        xMove = x - xIter;
                        resultIndex = GetGridIndex(xMove, yMove);

                        if (IsValid(xMove, yMove) &&
                            IsPlaceable(resultIndex, halfSizeX, halfSizeY, hasAnyFlags, hasNoFlags))
                            return resultIndex;
                    }
                }

                // Left
                {
                    // Columns are scanned from the start row outward, up and down in turn; the
                    // corner cells were already tested by the row scans.
                    int xMove = x - gridSize;
                    int yMove = y;
                    for (int yIter = 0; yIter <= gridSize; yIter++)
                    {
                        yMove = y + yIter;
                        int resultIndex = GetGridIndex(xMove, yMove);

                        if (IsValid(xMove, yMove) &&
                            IsPlaceable(resultIndex, halfSizeX, halfSizeY, hasAnyFlags, hasNoFlags))
                            return resultIndex;

                        yMove = y - yIter;
                        resultIndex = GetGridIndex(xMove, yMove);

                        if (IsValid(xMove, yMove) &&
                            IsPlaceable(resultIndex, halfSizeX, halfSizeY, hasAnyFlags, hasNoFlags))
                            return resultIndex;
                    }
                }

                // Right
                {
                    // Mirror of the left column at x + gridSize; it is tested last, so on an equal
                    // ring a right-hand cell loses to the other three sides.
                    int xMove = x + gridSize;
                    int yMove = y;
                    for (int yIter = 0; yIter <= gridSize; yIter++)
                    {
                        yMove = y + yIter;
                        int resultIndex = GetGridIndex(xMove, yMove);

                        if (IsValid(xMove, yMove) &&
                            IsPlaceable(resultIndex, halfSizeX, halfSizeY, hasAnyFlags, hasNoFlags))
                            return resultIndex;

                        yMove = y - yIter;
                        resultIndex = GetGridIndex(xMove, yMove);

                        if (IsValid(xMove, yMove) &&
                            IsPlaceable(resultIndex, halfSizeX, halfSizeY, hasAnyFlags, hasNoFlags))
                            return resultIndex;
                    }
                }
            }

            // Returned when no cell on the grid fits, which cannot be told apart from a match at
            // index 0.
            return 0;
        }
    }
    public bool IsPlaceable(int x, int y, int halfSizeX, int halfSizeY, NodeFlags hasAnyFlags, NodeFlags hasNoFlags)
    {
        if (IsValid(x,y))
        {
            int centerIndex = GetGridIndex(x, y);
            return IsPlaceable(centerIndex, halfSizeX, halfSizeY, hasAnyFlags, hasNoFlags);
        }
        return false;
    }
    public  bool IsPlaceable(int centerIndex, int halfSizeX, int halfSizeY, NodeFlags hasAnyFlags, NodeFlags hasNoFlags)
    {
        // The centre must be inside the array, carry none of hasNoFlags and carry at least one of
        // hasAnyFlags, as judged by Node.HasAny.
        if (!IsIndexValid(centerIndex) ||
            HasAnyFlags(centerIndex, hasNoFlags) ||
            !HasAnyFlags(centerIndex, hasAnyFlags))
            return false;

        if (halfSizeX == 0 || halfSizeY == 0) // if both sizes are not zero, it means we should find the placeable space for whole place
            return true;

        // The footprint spans (2 * halfSizeX + 1) by (2 * halfSizeY + 1) cells around the node's
        // stored X/Y: halfSizeX 1 and halfSizeY 2 test 3 by 5 = 15 cells. Every cell must pass the
        // same flag test, and any cell off the grid fails the whole placement.
        for (int x = nodes[centerIndex].X - halfSizeX; x <= nodes[centerIndex].X + halfSizeX; x++)
        {
            for (int y = nodes[centerIndex].Y - halfSizeY; y <= nodes[centerIndex].Y + halfSizeY; y++)
            {
                if (IsValid(x,y))
                {
                    if (HasAnyFlags(x,y,hasNoFlags) ||
                    !HasAnyFlags(x,y, hasAnyFlags))
                        return false;
                }
                else
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// returns boolean if node has any of the provided set of flags
    /// </summary>
    /// <param name="flags"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool HasAnyFlags(int index, NodeFlags flags)
    {
        // No bounds check; an index outside the array throws.
        return nodes[index].HasAny(flags);
    }
  
    public bool HasAnyFlags(int x, int y, NodeFlags flags)
    {
        return HasAnyFlags(GetGridIndex(x, y), flags);
    }
    public long GetSize()
    {
        return size;
    }
    /// <summary>
    /// Returns the index into the nodes Array for the given grid indices
    /// </summary>
    /// <param name="xGrid"></param>
    /// <param name="yGrid"></param>
    /// <returns></returns>
    public int GetGridIndex(int xGrid, int yGrid)
    {
        // Worked example: with width 10, cell (3, 2) maps to 2 * 10 + 3 = 23. x is not checked
        // against width, so x = 10, y = 0 gives the same index as (0, 1).
        return yGrid * width + xGrid;
    }
    /// <summary>
    /// Sets a custom value in the grid matrix
    /// </summary>
    /// <param name="xGrid"></param>
    /// <param name="yGrid"></param>
    /// <param name="value"></param>
    public void SetNodeValue(int x, int y, NodeFlags value, long w = 0)
    {
        // Writes a new node with its own coordinates, so later index-based lookups can recover X
        // and Y from the array.
        nodes[GetGridIndex(x,y)] = new Node{
            X = x,
            Y = y,
            flags = value,
            penalty = w
    };
    }
    /// <summary>
    /// Add node flag
    /// </summary>
    /// <param name="index"></param>
    /// <param name="flag"></param>
    public void AddFlag(int index, NodeFlags flag)
    {
        // Bitwise OR keeps every flag already set; setting a flag that is already there changes
        // nothing.
        nodes[index].flags |= flag;
    }
    public void AddFlag(int x, int y, NodeFlags flag)
    {
        AddFlag(GetGridIndex(x,y), flag);
    }
    /// <summary>
    /// Remove node flag
    /// </summary>
    /// <param name="index"></param>
    /// <param name="flag"></param>
    public void RemoveFlag(int index, NodeFlags flag)
    {
        // Clears only the given bits and leaves the other flags as they were.
        nodes[index].flags &= ~flag;
    }
    public void RemoveFlag(int x, int y, NodeFlags flag)
    {
        RemoveFlag(GetGridIndex(x,y), flag);
    }
    /// <summary>
    /// Checks whether the provided indices are valid and within the map
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public bool IsValid(int x, int y)
    {
        int index = GetGridIndex(x, y);

        // Checks the coordinates against width and height and the flat index against the array
        // length, so a cell counts as valid only if both hold.
        return ValidateCoordinates(x, y) && IsIndexValid(index);
    }
    public bool IsIndexValid(int index)
    {
        return index < nodes.Length && index >= 0;
    }
/// <summary>
/// Checks whether the provided indices are valid
/// </summary>
    public bool ValidateCoordinates(int x, int y)
    {
        return x >= 0 && y >= 0 && x < width && y < height;
    }

    public bool ValidateWorldCoordinates( Vector2d position)
    {
        return ValidateCoordinates(GetXFromPos(position), GetYFromPos(position));
    }
    public  bool ValidateWorldCoordinatesNoFlags(Vector2d position, NodeFlags hasNoFlags)
    {
        var x = GetXFromPos(position);
        var y = GetYFromPos(position);
        // Converts the position once and checks bounds before the flag lookup, so a position off
        // the grid returns false instead of indexing outside the array.
        return ValidateCoordinates(x,y) && !HasAnyFlags(x,y, hasNoFlags);
    }
    public bool ValidateWorldCoordinates(Vector2d position, NodeFlags hasAnyFlag, NodeFlags hasNoFlags = NodeFlags.Invalid)
    {
        var x = GetXFromPos(position);
        var y = GetYFromPos(position);
        // Passes only when the cell is on the grid, carries none of hasNoFlags and carries at
        // least one of hasAnyFlag; hasNoFlags defaults to Invalid.
        return ValidateCoordinates(x,y) && !HasAnyFlags(x,y, hasNoFlags) && HasAnyFlags(x,y, hasAnyFlag);
    }
    public long GetNodePenalty(int x, int y)
    {
        return nodes[GetGridIndex(x, y)].penalty;
    }
    public long GetNodePenalty(int index)
    {
        // Goes back through the node's stored coordinates to recompute the same index, so the slot
        // must have been set with SetNodeValue.
        return GetNodePenalty(nodes[index].X, nodes[index].Y);
    }
}

/*
 * A sim object with fixed-point half-extents for its collision box and its buildable area, both
 * one unit by default.
 */
using Lockstep;

public class SimCollider : SimObject
{
    public Vector2d halfSize = Vector2d.one;
    public Vector2d halfBuildableSize = Vector2d.one;
}

/// <summary>
/// A map cell: its grid coordinates, NodeFlags bits and a penalty value.
/// </summary>
public struct Node
{
    public int X;
    public int Y;
    public NodeFlags flags;
    public long penalty;

    public bool HasAny(NodeFlags f) {
        return (flags & f) != 0;
    }
}

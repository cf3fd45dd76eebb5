[System.Flags]
public enum NodeFlags
{
    None = 0,
    Invalid = 1,
    Unbuildable = 2,
    Unwalkable = 4,
    Arena = 8,       // every cell of the map
    ZoneTeam0 = 16,  // cells team 0 may place cards on
    ZoneTeam1 = 32
}

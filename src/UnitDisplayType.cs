/// <summary>
/// Names the eight unit categories used for display, melee through building.
/// </summary>
public enum UnitDisplayType
{
    Melee, Ranged, Area, Tank, Swarm, Air, Spell, Building
}

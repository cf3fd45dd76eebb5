/// <summary>
/// Popups that PopupController loads, each named after its prefab in Prefabs/UI/Popups.
/// </summary>
public enum PopupType
{
    Leaderboards,
    Profile,
    UnitLevelUpWindow,
    SquadLeaderboard,
    GoonLeaderboard
}

/// <summary>
/// The platform's ids of the game's leaderboards and achievements.
/// </summary>
public interface IViceSocialIds
{
    string winsLeaderboard { get; }

    string spinsLeaderboard { get; }

    string highestRatingLeaderboard { get; }

    string GetAchievementId(ViceAchievements.Type type);
}

/// <summary>
/// Supplies fixed leaderboard ids for wins, slot spins and highest rating, and maps achievement
/// types to fixed ids, as the IViceSocialIds implementation that ViceSocial creates for its field
/// and reads when reporting. The same twelve achievement types are handled as in
/// ViceSocialGameCenterIds; any other value falls through the switch and returns string.Empty.
/// RecordProgress passes the result straight to Social.ReportProgress, and the leaderboard
/// properties go to score reporting, so these strings decide where every report lands.
/// </summary>
public class ViceSocialGooglePlayIds : IViceSocialIds
{
    public string winsLeaderboard
    {
        get { return "GOOGLE_PLAY_LEADERBOARD_WINS_ID"; }
    }

    public string spinsLeaderboard
    {
        get { return "GOOGLE_PLAY_LEADERBOARD_SPINS_ID"; }
    }

    public string highestRatingLeaderboard
    {
        get { return "GOOGLE_PLAY_LEADERBOARD_HIGHEST_RATING_ID"; }
    }

    public string GetAchievementId(ViceAchievements.Type type)
    {
        string achievementId = string.Empty;

        switch (type)
        {
            case ViceAchievements.Type.MatchWin:
                achievementId = "GOOGLE_PLAY_ACHIEVEMENT_MATCH_WIN_ID";
                break;
            case ViceAchievements.Type.SlotsSpin:
                achievementId = "GOOGLE_PLAY_ACHIEVEMENT_SLOTS_SPIN_ID";
                break;
            case ViceAchievements.Type.CardUpgrade:
                achievementId = "GOOGLE_PLAY_ACHIEVEMENT_CARD_UPGRADE_ID";
                break;
            case ViceAchievements.Type.WinStreak:
                achievementId = "GOOGLE_PLAY_ACHIEVEMENT_WIN_STREAK_ID";
                break;
            case ViceAchievements.Type.CardCollection:
                achievementId = "GOOGLE_PLAY_ACHIEVEMENT_CARD_COLLECTION_ID";
                break;
            case ViceAchievements.Type.SafeOpening:
                achievementId = "GOOGLE_PLAY_ACHIEVEMENT_SAFE_OPENING_ID";
                break;
            case ViceAchievements.Type.GoonCount:
                achievementId = "GOOGLE_PLAY_ACHIEVEMENT_GOON_COUNT_ID";
                break;
            case ViceAchievements.Type.CardGift:
                achievementId = "GOOGLE_PLAY_ACHIEVEMENT_CARD_GIFT_ID";
                break;
            case ViceAchievements.Type.CardExchange:
                achievementId = "GOOGLE_PLAY_ACHIEVEMENT_CARD_EXCHANGE_ID";
                break;
            case ViceAchievements.Type.ReputationDuel:
                achievementId = "GOOGLE_PLAY_ACHIEVEMENT_REPUTATION_DUEL_ID";
                break;
            case ViceAchievements.Type.ReputationRumble:
                achievementId = "GOOGLE_PLAY_ACHIEVEMENT_REPUTATION_RUMBLE_ID";
                break;
            case ViceAchievements.Type.ReputationCoop:
                achievementId = "GOOGLE_PLAY_ACHIEVEMENT_REPUTATION_COOP_ID";
                break;
        }

        return achievementId;
    }
}

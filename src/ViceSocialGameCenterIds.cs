/// <summary>
/// Supplies fixed leaderboard ids for wins, slot spins and highest rating, and maps each
/// achievement type to a fixed id through a switch, as one implementation of IViceSocialIds. Twelve
/// achievement types have an id; any other value falls through the switch and returns string.Empty.
/// Adding an achievement type needs a matching case here, or it gets that empty result. The
/// properties hold no state, so repeated reads return the same string.
/// </summary>
public class ViceSocialGameCenterIds : IViceSocialIds
{
    public string winsLeaderboard
    {
        get { return "vice_3_skulls"; }
    }

    public string spinsLeaderboard
    {
        get { return "slot_spins"; }
    }

    public string highestRatingLeaderboard
    {
        get { return "vice_score"; }
    }

    public string GetAchievementId(ViceAchievements.Type type)
    {
        string achievementId = string.Empty;

        switch (type)
        {
            case ViceAchievements.Type.MatchWin:
                achievementId = "soldier_vc";
                break;
            case ViceAchievements.Type.SlotsSpin:
                achievementId = "capo_vc";
                break;
            case ViceAchievements.Type.CardUpgrade:
                achievementId = "underboss_vc";
                break;
            case ViceAchievements.Type.WinStreak:
                achievementId = "consigliere_vc";
                break;
            case ViceAchievements.Type.CardCollection:
                achievementId = "boss_vc";
                break;
            case ViceAchievements.Type.SafeOpening:
                achievementId = "don_vc";
                break;
            case ViceAchievements.Type.GoonCount:
                achievementId = "protector_vc";
                break;
            case ViceAchievements.Type.CardGift:
                achievementId = "giver_vc";
                break;
            case ViceAchievements.Type.CardExchange:
                achievementId = "changing_vc";
                break;
            case ViceAchievements.Type.ReputationDuel:
                achievementId = "duelist_vc";
                break;
            case ViceAchievements.Type.ReputationRumble:
                achievementId = "rumbler_vc";
                break;
            case ViceAchievements.Type.ReputationCoop:
                achievementId = "cooperator_vc";
                break;
        }

        return achievementId;
    }
}

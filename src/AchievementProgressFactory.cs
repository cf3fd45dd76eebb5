/*
 * Maps an achievement type string to a progress tracker and a localized description for one tier's
 * goal. Both methods switch on the same type names and read goalJson the same way. Most types take
 * it as a plain number, while CardUpgrades takes an object with level and count. A null or
 * unrecognized type yields null from CreateProgressByType and an empty string from
 * GetDescriptionByType.
 */
using LocalizedString;

public class AchievementProgressFactory : Singleton<AchievementProgressFactory>
{
	public IAchievementProgress CreateProgressByType(string type, JSONObject goalJson)
	{
		IAchievementProgress result = null;
		if (type != null)
		{
			// Event-counting types get CountProgress, which sums values. WinStreak gets
			// StreakProgress. GoonCount and the reputation types get MaxProgress, which keeps the
			// highest value seen.
			switch (type)
			{
			case "MatchWins":
			case "SlotSpins":
			case "SafeOpening":
				// The cast truncates the JSON number, so a goal of 10.7 becomes 10.
				result = new CountProgress((int)goalJson.n);
				break;
			case "CardUpgrades":
			{
				int level = (int)goalJson.GetField("level").n;
				int count = (int)goalJson.GetField("count").n;
				result = new CardUpgradeProgress(level, count);
				break;
			}
			case "WinStreak":
				result = new StreakProgress((int)goalJson.n);
				break;
			case "CardsCollection":
				result = new CardCollectionProgress((int)goalJson.n);
				break;
			case "GoonCount":
				result = new MaxProgress((int)goalJson.n);
				break;
			case "CardGift":
			case "CardExchange":
				result = new CountProgress((int)goalJson.n);
				break;
			case "ReputationDuel":
			case "ReputationRumble":
			case "ReputationCoop":
				result = new MaxProgress((int)goalJson.n);
				break;
			}
		}
		return result;
	}

	public string GetDescriptionByType(string type, JSONObject goalJson)
	{
		string result = string.Empty;
		if (type != null)
		{
			switch (type)
			{
			case "MatchWins":
				result = "Win {0} matches".T("ACHIEVEMENT_SOLDIER_DESCRIPTION", (int)goalJson.n);
				break;
			case "SlotSpins":
				result = "Spin any slots {0} times".T("ACHIEVEMENT_CAPO_DESCRIPTION", (int)goalJson.n);
				break;
			case "SafeOpening":
				result = "Open {0} safes".T("ACHIEVEMENT_DON_DESCRIPTION", (int)goalJson.n);
				break;
			case "CardUpgrades":
			{
				int level = (int)goalJson.GetField("level").n;
				int count = (int)goalJson.GetField("count").n;
				// A count of 1 selects the singular text, which uses only the level. Any other
				// count selects the plural text with count then level, so count 3 and level 5 give
				// "Upgrade 3 cards to level 5".
				result = ((count != 1) ? "Upgrade {0} cards to level {1}".T("ACHIEVEMENT_UNDERBOSS_PLURAL_DESCRIPTION", count, level) : "Upgrade a card to level {0}".T("ACHIEVEMENT_UNDERBOSS_SINGULAR_DESCRIPTION", level));
				break;
			}
			case "WinStreak":
				result = "Win {0} battles in a row".T("ACHIEVEMENT_CONSIGLIERE_DESCRIPTION", (int)goalJson.n);
				break;
			case "CardsCollection":
				result = "Collect {0} types of cards".T("ACHIEVEMENT_BOSS_DESCRIPTION", (int)goalJson.n);
				break;
			case "GoonCount":
				result = "Have {0} goons at the same time.".T("ACHIEVEMENT_PROTECTOR_DESCRIPTION", (int)goalJson.n);
				break;
			case "CardGift":
				result = "Gift {0} cards.".T("ACHIEVEMENT_GIVER_DESCRIPTION", (int)goalJson.n);
				break;
			case "CardExchange":
				result = "Exchange {0} cards.".T("ACHIEVEMENT_CHANGING_DESCRIPTION", (int)goalJson.n);
				break;
			case "ReputationDuel":
				result = "Reach {0} reputation in Duel.".T("ACHIEVEMENT_DUELIST_DESCRIPTION", (int)goalJson.n);
				break;
			case "ReputationRumble":
				result = "Reach {0} reputation in Rumble.".T("ACHIEVEMENT_RUMBLER_DESCRIPTION", (int)goalJson.n);
				break;
			case "ReputationCoop":
				result = "Reach {0} reputation in Co-op.".T("ACHIEVEMENT_COOPERATOR_DESCRIPTION", (int)goalJson.n);
				break;
			}
		}
		return result;
	}
}

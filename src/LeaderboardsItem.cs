/*
 * Fills one recycled leaderboard row from a PlayerInfo and opens that player's profile when the
 * row is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsItem : SmartContentItem
{
	private Text rep;
	private Text playerName;
	private Text rank;
	private Text level;

	private string userId = string.Empty;

	private void Awake()
	{
		rank = transform.Find("PlacementText").GetComponent<Text>();
		rep = transform.Find("Reputation/ReputationText").GetComponent<Text>();
		playerName = transform.Find("NameText").GetComponent<Text>();
		level = transform.FindDeepChild("LevelText").GetComponent<Text>();
	}

	public void SetPlayer(LeaderboardsPopup.PlayerInfo info, Color color)
	{
		// A rank of 0 means unranked and shows the localized label instead of a number.
		if (info.rank == 0)
		{
			rank.text = "Unranked".T("LEADERBOARDS_UNRANKED");
		}
		else
		{
			rank.text = info.rank.ToString();
		}

		rep.text = info.rep.ToString();
		playerName.text = info.name;
		level.text = info.level.ToString();
		gameObject.GetComponent<Image>().color = color;
		userId = info.userid;
	}

	public void OnProfileClick()
	{
		// The profile popup is shown at once with just the user id; the callback fills in the full
		// state from playerStates after RequestPlayerState completes.
		var profile = PopupController.main.GetFirstPopup(PopupType.Profile).GetComponent<PlayerProfile>().SetUserId(userId);
		
		GameContext.Instance.Network.RequestPlayerState(userId, () =>
			{
				profile.SetProfile(GameContext.Instance.Network.playerStates[userId]);
			});

		PopupController.main.Show(PopupType.Profile);
	}
}

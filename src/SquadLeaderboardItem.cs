/*
 * Fills one squad leaderboard row from a SquadLeaderboardPopup.PlayerInfo and opens that player's
 * profile when clicked. Awake caches the text fields and icon by child path, so SetPlayer can only
 * run after Awake.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class SquadLeaderboardItem : SmartContentItem
{
    Text rep, playerName, rank, level, cash;

    GameObject reputationIcon;

    [SerializeField] private string userId = string.Empty;

    #region Init
    private void Awake()
    {
        rank = transform.Find("PlacementText").GetComponent<Text>();
        rep = transform.Find("Reputation/ReputationText").GetComponent<Text>();
        playerName = transform.Find("NameText").GetComponent<Text>();
        level = transform.FindDeepChild("LevelText").GetComponent<Text>();
        cash = transform.FindDeepChild("CashText").GetComponent<Text>();
        reputationIcon = transform.FindDeepChild("ReputationIcon").gameObject;
    }
    #endregion

    #region PopulateInfo
    public void SetPlayer(SquadLeaderboardPopup.PlayerInfo info, Color color)
    {
        // A rank of 0 is shown as the localised "Unranked" text instead of a number.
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
        cash.text = info.cash.ToString();

        // The icon shows only in the total view, because in month and week views rep holds wins
        // rather than reputation.
        reputationIcon.SetActive(info.filter == SquadLeaderboardPopup.Filter.Total);

        GetComponent<Image>().color = color;
        userId = info.userid;
    }

    /// <summary>
    /// Shows the profile popup at once. The profile is filled in later, when RequestPlayerState's
    /// callback runs with the state stored for this userId.
    /// </summary>
    public void OnProfileClick()
    {
        var p = PopupController.main.GetFirstPopup(PopupType.Profile).GetComponent<PlayerProfile>();
        var provider = p.SetUserId(userId);

        GameContext.Instance.Network.RequestPlayerState(userId, () =>
        {
            provider.SetProfile(GameContext.Instance.Network.playerStates[userId]);
        });
        PopupController.main.Show(PopupType.Profile);
    }
    #endregion
}

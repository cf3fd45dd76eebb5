using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a player's state (the JSON the back end keeps for each player) in the Profile popup.
/// It may be filled while the popup is still inactive, so it looks its texts up when filling.
/// </summary>
public class PlayerProfile : MonoBehaviour
{
    public string userId = string.Empty;

    public PlayerProfile SetUserId(string userId)
    {
        this.userId = userId;
        return this;
    }

    public void SetProfile(JSONObject state)
    {
        if (state == null)
            return;

        string name = string.Empty, favCard = string.Empty, userCode = string.Empty;
        int level = 0, reputation = 0, highestRep = 0, wins = 0, unlocked = 0, available = 0;
        state.GetField(ref name, "name");
        state.GetField(ref favCard, "favCard");
        state.GetField(ref userCode, "userCode");
        state.GetField(ref level, "level");
        state.GetField(ref reputation, "reputation");
        state.GetField(ref highestRep, "highestRep");
        state.GetField(ref wins, "wins");
        state.GetField(ref unlocked, "unlockedCards");
        state.GetField(ref available, "availableCards");

        SetText("NameText", name);
        SetText("LevelText", level.ToString());
        SetText("ReputationText", reputation.ToString());
        SetText("HighestRepText", highestRep.ToString());
        SetText("WinsText", wins.ToString());
        SetText("FavCardText", favCard);
        SetText("UserCodeText", userCode);
        SetText("CardsText", unlocked + "/" + available);
    }

    /// <summary>
    /// The Kick button: removes this goon from the player's squad.
    /// </summary>
    public void OnKick()
    {
        GameContext.Instance.Network.gfNetwork.KickGoon(userId);
        PopupController.main.Pop();
    }

    private void SetText(string child, string text)
    {
        transform.FindDeepChild(child).GetComponent<Text>().text = text;
    }
}

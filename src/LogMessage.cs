using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A chat log row about a player: shows the player's name from the player states once they are
/// loaded.
/// </summary>
public class LogMessage : MonoBehaviour
{
    public string userId;

    public void OnPlayerStatesUpdated()
    {
        JSONObject state;
        if (GameContext.Instance.Network.playerStates.TryGetValue(userId, out state) && state != null)
        {
            transform.FindDeepChild("Sender").GetComponent<Text>().text = state["name"].str;
        }
    }
}

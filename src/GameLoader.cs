using UnityEngine;

public class GameLoader
{
    /// <summary>
    /// Leaves the matchmaking queue and lets the searching popup play its exit.
    /// </summary>
    public void CancelSearchingForMatch()
    {
        GameContext.Instance.Network.CancelMatchmaking();

        UI ui = GameContext.Instance.ui;
        if (ui != null && ui.searchingForMatchPopup != null)
        {
            ui.searchingForMatchPopup.GetComponent<SearchingOpponents>().PlayExitAnimation();
        }
    }
}

/*
 * Opens the leaderboards popup for the game type held in type when the button is clicked, and
 * clears the glow highlight if StartShining turned it on.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardButton : MonoBehaviour
{
	public bool isShining = false;

	private Button btn;

	public MatchController.GameType type = MatchController.GameType.Versus;

	private void Start()
	{
		SetLeaderboardType();
	}

	public void UpdateType(MatchController.GameType type)
	{
		this.type = type;
	}

	public void SetLeaderboardType()
	{
		btn = gameObject.GetComponent<Button>();

		btn.onClick.AddListener(() =>
		{
			// The popup's type is set before Show, and the lambda reads type at click time, so
			// UpdateType affects later clicks.
			PopupController.main.GetFirstPopup(PopupType.Leaderboards).GetComponent<LeaderboardsPopup>().type = type;
			PopupController.main.Show(PopupType.Leaderboards);
			if (isShining)
			{
				transform.FindDeepChild("Glow").gameObject.SetActive(false);
				GameContext.Instance.Player.isLeaderboardsShining = false;
			}
		});
	}

	public void StartShining()
	{
		isShining = true;
		transform.FindDeepChild("Glow").gameObject.SetActive(true);
	}
}

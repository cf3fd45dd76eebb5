using UnityEngine;

/// <summary>
/// Shows one completed tier (Achievement fills it in). Closing it gives the player the tier's chips
/// and experience.
/// </summary>
public class AchievementPopup : MonoBehaviour
{
    public string achievementId;

    public int chipsReward;

    public int experienceReward;

    public int tier;

    public void OnClose()
    {
        Player player = Singleton<GameContext>.Instance.Player;
        player.AddChips(chipsReward);
        player.AddXp(experienceReward);
        player.SaveState();
        Destroy(gameObject);
    }
}

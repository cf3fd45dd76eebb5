/*
 * Displays one slot-line reward. Reset picks a sprite name, loads that sprite from the UI
 * spritesheet and shows the reward's total amount.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a spin's prize: its icon and amount.
/// </summary>
public class RewardPopup : MonoBehaviour
{
    public LineReward reward;

    public void Reset()
    {
        string icon;
        // The four safe rewards use the shared safe icons in SafeBase; every other reward type
        // uses its enum name in lower case as the sprite name.
        switch (reward.rewardType)
        {
            case SlotsRewardProvider.RewardType.RegularSafe:
                icon = SafeBase.Icons[Safe.Type.Regular];
                break;
            case SlotsRewardProvider.RewardType.ReinforcedSafe:
                icon = SafeBase.Icons[Safe.Type.Reinforced];
                break;
            case SlotsRewardProvider.RewardType.TitaniumSafe:
                icon = SafeBase.Icons[Safe.Type.Titanium];
                break;
            case SlotsRewardProvider.RewardType.GoldenSafe:
                icon = SafeBase.Icons[Safe.Type.Golden];
                break;
            default:
                icon = reward.rewardType.ToString().ToLower();
                break;
        }
        // A new Spritesheet is made on each Reset, so calling it after changing reward refreshes
        // both the icon and the amount.
        transform.Find("Icon").GetComponent<Image>().sprite = new Spritesheet(Spritesheet.Name.UI).GetSprite(icon);
        transform.Find("Amount").GetComponent<Text>().text = reward.GetTotalAmount().ToString();
    }
}

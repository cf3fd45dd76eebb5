using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a card's level-up: its name and image, the level before and after, and the cards held
/// before against those the new level needs.
/// </summary>
public class UnitLevelUpPopup : MonoBehaviour
{
    public void SetCard(Card card, int beforeCount, int beforeLevel, int beforeCountMax)
    {
        transform.FindDeepChild("NameText").GetComponent<Text>().text = card.GetName();
        transform.FindDeepChild("UnitImage").GetComponent<Image>().sprite = card.GetIcon();
        transform.FindDeepChild("LevelBeforeText").GetComponent<Text>().text = "Level".T("CARD_LEVEL") + " " + beforeLevel;
        transform.FindDeepChild("LevelAfterText").GetComponent<Text>().text = "Level".T("CARD_LEVEL") + " " + card.level;
        transform.FindDeepChild("CountBeforeText").GetComponent<Text>().text = beforeCount + "/" + beforeCountMax;
        transform.FindDeepChild("CountAfterText").GetComponent<Text>().text = CardDisplayUtil.GetCardCountString(card.data.rarity, card.count, card.level + 1);
    }
}

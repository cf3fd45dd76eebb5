using System.Collections.Generic;

public class ShopHelper
{
    public enum CardAmount { One }

    private static readonly Dictionary<CardAmount, int> Amounts = new Dictionary<CardAmount, int> {
        { CardAmount.One, 1 }
    };

    // Cash price of buying that many of the card, from its rarity.
    public string GetCardPriceString(string cardId, CardAmount amount)
    {
        Rarity rarity = Singleton<GameContext>.Instance.Player.cards[cardId].data.rarity;
        return (UpgradeUtils.CardToCashConversion[rarity] * Amounts[amount]).ToString();
    }
}

using System.Collections.Generic;

/// <summary>
/// Pays the 3-reel machine's prize to the player, then tells the listeners what was won (an empty
/// list for a lost spin).
/// </summary>
public class SlotsRewardProvider3Reels : SlotsRewardProvider
{
    public delegate void SpinResultsDelegate(List<LineReward> rewards);

    public event SpinResultsDelegate onSpinResults;

    private static readonly Dictionary<RewardType, Safe.Type> safeTypes = new Dictionary<RewardType, Safe.Type>
    {
        { RewardType.RegularSafe, Safe.Type.Regular },
        { RewardType.ReinforcedSafe, Safe.Type.Reinforced },
        { RewardType.TitaniumSafe, Safe.Type.Titanium },
        { RewardType.GoldenSafe, Safe.Type.Golden }
    };

    /// <summary>
    /// Cash and chips are added, a safe reward adds that many safes, a card reward adds the given
    /// cards (card id -> amount) or, when none are given, that many random cards of its rarity.
    /// </summary>
    public void GiveReward(RewardType type, int amount, Dictionary<string, int> cards)
    {
        Player player = Singleton<GameContext>.Instance.Player;
        string rewardId = string.Empty;
        foreach (KeyValuePair<string, RewardType> id in LineReward.RewardIds)
        {
            if (id.Value == type)
            {
                rewardId = id.Key;
            }
        }
        LineReward reward = new LineReward(1, -1, rewardId, amount, 1);
        if (type == RewardType.Cash)
        {
            player.AddCash(amount);
        }
        else if (type == RewardType.Chips)
        {
            player.AddChips(amount);
        }
        else if (type == RewardType.GoldenChips)
        {
            player.AddGoldenChips(amount);
        }
        else if (reward.IsSafeReward())
        {
            for (int i = 0; i < amount; i++)
            {
                player.safeController.safes.Add(new Safe(safeTypes[type], player.city, Safe.Status.Locked));
            }
        }
        else if (reward.IsCardReward())
        {
            if (cards == null)
            {
                cards = new Dictionary<string, int>();
                for (int i = 0; i < amount; i++)
                {
                    string cardId = SafeUtils.GetRandomCardTypeFromRarity(reward.GetCardRarity(), player.city);
                    cards[cardId] = cards.ContainsKey(cardId) ? cards[cardId] + 1 : 1;
                }
            }
            foreach (KeyValuePair<string, int> card in cards)
            {
                player.cards[card.Key].AddCards(card.Value);
            }
            reward.cards = cards;
        }
        if (onSpinResults != null)
        {
            onSpinResults(new List<LineReward> { reward });
        }
    }

    public void OnLost()
    {
        if (onSpinResults != null)
        {
            onSpinResults(new List<LineReward>());
        }
    }
}

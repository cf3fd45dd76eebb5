using System.Collections.Generic;

/// <summary>
/// One prize of a spin, named by its reward string ("cash", "rchips", "gchips", "rsafe",
/// "rfsafe", "tsafe", "gsafe", "ccard", "rcard", "ecard", "lcard", "ucard").
/// </summary>
public class LineReward
{
    public static readonly Dictionary<string, SlotsRewardProvider.RewardType> RewardIds = new Dictionary<string, SlotsRewardProvider.RewardType>
    {
        { "cash", SlotsRewardProvider.RewardType.Cash },
        { "rchips", SlotsRewardProvider.RewardType.Chips },
        { "gchips", SlotsRewardProvider.RewardType.GoldenChips },
        { "rsafe", SlotsRewardProvider.RewardType.RegularSafe },
        { "rfsafe", SlotsRewardProvider.RewardType.ReinforcedSafe },
        { "tsafe", SlotsRewardProvider.RewardType.TitaniumSafe },
        { "gsafe", SlotsRewardProvider.RewardType.GoldenSafe },
        { "ccard", SlotsRewardProvider.RewardType.CommonCard },
        { "rcard", SlotsRewardProvider.RewardType.RareCard },
        { "ecard", SlotsRewardProvider.RewardType.EpicCard },
        { "lcard", SlotsRewardProvider.RewardType.LegendaryCard },
        { "ucard", SlotsRewardProvider.RewardType.UniqueCard }
    };

    public SlotsRewardProvider.RewardType rewardType;

    public int amount;

    public int multiplier;

    // Card id -> amount, for card rewards.
    public Dictionary<string, int> cards = new Dictionary<string, int>();

    // line and symbolCount say where the prize was won (the 3-reel machine passes 1, -1).
    public LineReward(int line, int symbolCount, string rewardId, int amount, int multiplier)
    {
        rewardType = RewardIds[rewardId];
        this.amount = amount;
        this.multiplier = multiplier;
    }

    public bool IsSafeReward()
    {
        return rewardType >= SlotsRewardProvider.RewardType.RegularSafe && rewardType <= SlotsRewardProvider.RewardType.GoldenSafe;
    }

    public bool IsCardReward()
    {
        return rewardType >= SlotsRewardProvider.RewardType.CommonCard && rewardType <= SlotsRewardProvider.RewardType.UniqueCard;
    }

    public int GetTotalAmount()
    {
        return amount * multiplier;
    }

    public Rarity GetCardRarity()
    {
        return (Rarity)(rewardType - SlotsRewardProvider.RewardType.CommonCard);
    }
}

using UnityEngine;

/// <summary>
/// Base of the slot machines' reward providers: the kinds of prize a spin can give.
/// </summary>
public class SlotsRewardProvider : MonoBehaviour
{
    public enum RewardType
    {
        None,
        Cash,
        Chips,
        GoldenChips,
        RegularSafe,
        ReinforcedSafe,
        TitaniumSafe,
        GoldenSafe,
        CommonCard,
        RareCard,
        EpicCard,
        LegendaryCard,
        UniqueCard
    }
}

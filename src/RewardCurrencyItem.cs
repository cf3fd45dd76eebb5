using UnityEngine;

/// <summary>
/// A win summary item for one currency and the amount it shows.
/// </summary>
public class RewardCurrencyItem
{
    public int amount;

    public GameObject item;

    public RewardCurrencyItem(int amount, GameObject item)
    {
        this.amount = amount;
        this.item = item;
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A win summary item for cards: the number won, the distinct cards shown and the container of
/// their icons (the item's child "Container").
/// </summary>
public class RewardCardsItem
{
    public int amount;

    public GameObject item;

    public HashSet<string> cardsCollection = new HashSet<string>();

    public GameObject cardsContainer;

    public RewardCardsItem(int amount, GameObject item)
    {
        this.amount = amount;
        this.item = item;
        cardsContainer = item.transform.Find("Container").gameObject;
    }
}

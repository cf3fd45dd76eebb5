using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A card shown in a list: binds a card and its controller, draws the parts the update types
/// select (this base draws the image and rarity), and tells the controller of clicks.
/// </summary>
public class BasicCardInfo : MonoBehaviour
{
    [Flags]
    public enum UpdateTypes
    {
        Level = 1,
        Cost = 2,
        Count = 4,
        Image = 8,
        Rarity = 16,
        All = Level | Cost | Count | Image | Rarity
    }

    public Card card;

    public CrewController controller;

    public bool deckCard;

    public bool selected;

    public bool upgradeAvailable;

    public UpdateTypes updateTypes = UpdateTypes.All;

    public void SetCard(Card card, CrewController controller, bool deckCard, UpdateTypes updateTypes)
    {
        this.card = card;
        this.controller = controller;
        this.deckCard = deckCard;
        this.updateTypes = updateTypes;
        UpdateInfo();
    }

    public virtual void UpdateInfo()
    {
        if ((updateTypes & UpdateTypes.Image) != 0)
        {
            transform.FindDeepChild("UnitImage").GetComponent<Image>().sprite = card.GetIcon();
        }
        if ((updateTypes & UpdateTypes.Rarity) != 0)
        {
            transform.FindDeepChild("RarityFrame").GetComponent<Image>().color = CardDisplayUtil.GetRarityColor(card.data.rarity);
        }
    }

    public virtual void OnSelected(bool reorder = true)
    {
        selected = true;
    }

    public virtual void OnDeselect()
    {
        selected = false;
    }

    public virtual void SetAnimationValue(string animation, int value)
    {
    }

    /// <summary>
    /// The card's button: selects it and tells the controller.
    /// </summary>
    public void OnClick()
    {
        OnSelected();
        controller.OnCardSelection(this);
    }

    /// <summary>
    /// The card's info button.
    /// </summary>
    public void OnInfoClick()
    {
        controller.OnInfo(this);
    }
}

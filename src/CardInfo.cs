/*
 * Drives one crew card's view: UpdateInfo refreshes the level, cost and count text chosen by the
 * updateTypes flags, then always refreshes upgrade visuals and the price plate. UpdateCount works
 * out upgradeAvailable, which SetUpgradeVisuals reads to cycle the fill hue and show the upgrade
 * icon. Selecting a card drives its Animator and clears its new-card badge. The badge is the
 * "NotifsRed" child that CrewController.CreateCrewCard adds. Selection also moves the card to the
 * end of the sibling order.
 */
using System;
using Lockstep;
using LocalizedString;
using UnityEngine;
using UnityEngine.UI;

public class CardInfo : BasicCardInfo {
    public CardInfo() : base() {
    }

    /// <summary>
    /// Each flag is tested as a bit in updateTypes, so any mix of Level, Cost and Count can be
    /// refreshed in one call.
    /// </summary>
    public override void UpdateInfo(){
        base.UpdateInfo();
        if ((updateTypes & (UpdateTypes.Level)) != 0) {
            UpdateLevel(card.level);
        }
        if ((updateTypes & (UpdateTypes.Cost)) != 0) {
            UpdateCost(card.data.summonCost.ToInt());
        }
        if ((updateTypes & (UpdateTypes.Count)) != 0) {
            UpdateCount(card.count, card.data.rarity, card.level, card.GetUpgCount());
        }
        // These two run whatever the flags are, so the upgrade icon and price always match
        // upgradeAvailable and the shop's current price.
        SetUpgradeVisuals();
        UpdatePurchaseCost();
    }

    public override void OnSelected(bool reorder = true){
        base.OnSelected(reorder);
        transform.GetComponentInChildren<Animator>().SetBool("selected", selected);
        // The badge is cleared once: isNew is reset and the child destroyed, and the menu buttons
        // recount their notifications to match.
        if (card.isNew) {
            card.isNew = false;
            Destroy(transform.FindDeepChild("NotifsRed").gameObject);
            Singleton<GameContext>.Instance.ui.GetMenuButtons().UpdateNotifications();
        }
        if (!reorder) {
            return;
        }
        // A deck card moves its parent slot instead of itself, so the whole slot is drawn over its
        // neighbours.
        if (deckCard) {
            transform.parent.SetAsLastSibling();
        } else {
            transform.SetAsLastSibling();
        }
    }

    public override void OnDeselect(){
        base.OnDeselect();
        transform.GetComponentInChildren<Animator>().SetBool("selected", selected);
        transform.GetComponentInChildren<Animator>().SetInteger("buttons", 0);
        SetAnimationValue("buttons", 0);
    }

    public override void SetAnimationValue(string animation, int value){
        transform.GetComponentInChildren<Animator>().SetInteger(animation, value);
    }

    public void UpdateLevel(int level){
        transform.FindDeepChild("LevelTxt").GetComponent<Text>().text = "Level".T("CARD_LEVEL") + " " + level;
    }

    public void UpdateCost(int cost){
        transform.FindDeepChild("Cost").GetComponent<Text>().text = cost.ToString();
    }

    /// <summary>
    /// upgradeAvailable is reset first, so it stays false when the count text child is absent.
    /// Example: count 10 with upgradeCount 20 gives a slider value of 0.5 and no upgrade. An
    /// upgradeCount of 0 shows "Max" with the slider full.
    /// </summary>
    public void UpdateCount(int count, Rarity rarity, int level, int upgradeCount){
        var upgradeCountTxt = transform.FindDeepChild("XpSlider/CardCount");
        upgradeAvailable = false;
        var slider = transform.FindDeepChild("XpSlider").GetComponent<Slider>();
        if (upgradeCountTxt) {
            if (upgradeCount == 0) {
                upgradeCountTxt.GetComponent<Text>().text = "Max".T("COUNT_MAX");
                slider.value = 1;
            } else {
                upgradeCountTxt.GetComponent<Text>().text = CardDisplayUtil.GetCardCountString(
                    rarity,
                    count,
                    level + 1
                );
                slider.value = (float)count / upgradeCount;
            }
            // A full slider alone is not enough, because the card must also have a next level to
            // reach.
            upgradeAvailable = slider.value >= 1f;
            upgradeAvailable = upgradeAvailable && card.HasNextLevel();
        }
        SetUpgradeVisuals();
        // An empty bar hides its fill area, so a slider value of 0 shows no fill.
        var fillArea = transform.FindDeepChild("XpSlider/Fill Area");
        if (fillArea) {
            fillArea.gameObject.SetActive(slider.value > 0);
        }
    }

    private void UpdatePurchaseCost(){
        var priceText = this.transform.Find("PricePlate/PriceText");
        if (priceText) {
            priceText.GetComponent<Text>().text = Singleton<GameContext>.
                Instance.Player.shopHelper.GetCardPriceString(card.id, ShopHelper.CardAmount.One);
        }
    }

    /// <summary>
    /// Hue cycling is only set while the fill area is active. The icon follows upgradeAvailable
    /// whenever it exists.
    /// </summary>
    public void SetUpgradeVisuals(){
        var xpUp = transform.FindDeepChild("XpSlider/UpgradeIcon");
        var fillArea = transform.FindDeepChild("XpSlider/Fill Area");
        if (fillArea && fillArea.gameObject.activeSelf) {
            var hsv = fillArea.GetComponentInChildren<HSVController>();
            if (hsv) {
                hsv.CycleHue = upgradeAvailable;
            }
        }
        if (xpUp) {
            xpUp.gameObject.SetActive(upgradeAvailable);
        }
    }
}

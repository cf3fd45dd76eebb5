/*
 * Popup showing one card's details, its upgrade cost and progress, and its hire and upgrade
 * buttons. SetCard must run before the popup is enabled, because OnEnable caches the child widgets
 * once and then fills them all from card. UpgradeCard spends the upgrade and refreshes both this
 * panel and the source card view. It then opens the level-up popup with the values from before the
 * upgrade. OnHire passes the action to the card's controller through OnUse, and Close deselects
 * the crew panel; both then pop this popup.
 */
using Lockstep;
using LocalizedString;
using UnityEngine;
using UnityEngine.UI;

public class CrewInfoPopup : CardStatsHandler
{
    private Text title;

    private Text description;

    private Text rarity;

    private Text type;

    private Text count;

    private Text summonCost;

    private Text cashCost;

    private Outline cashCostOutline;

    private UnityEngine.UI.Shadow cashCostShadow;

    private Text xpReward;

    private Slider xpSlider;

    private Image image;

    private Image imageBg;

    private Image rarityBg;

    private GameObject hireBtn;

    private GameObject upgradeBtn;

    private GameObject fillArea;

    private GameObject upgradeIcon;

    private GameObject upgradeForInfo;

    private bool initialized;

    private bool showButtons = true;

    /// <summary>
    /// These colours tint the cash cost text, outline and shadow by whether the player can pay for
    /// the next level.
    /// </summary>
    private Color notEnoughTextColor = new Color(0.945f, 0.455f, 0.447f);

    private Color notEnoughOutlineColor = new Color(0.42f, 0.09f, 0.02f);

    private Color enoughOutlineColor = new Color(0.03f, 0.38f, 0.19f);

    /// <summary>
    /// The order matters here, because UpdatePanel writes to the widgets that Init looks up.
    /// </summary>
    private void OnEnable()
    {
        Init();
        UpdatePanel();
    }

    private void Init()
    {
        // The initialized flag makes the FindDeepChild lookups run only on the first enable; later
        // enables reuse the cached references.
        if (!initialized)
        {
			hireBtn = transform.FindDeepChild("HireButton").gameObject;
			upgradeBtn = transform.FindDeepChild("UpgradeButton").gameObject;
			title = transform.FindDeepChild("TitleText").GetComponent<Text>();
			description = transform.FindDeepChild("DescriptionText").GetComponent<Text>();
			rarity = transform.FindDeepChild("RarityValueText").GetComponent<Text>();
			type = transform.FindDeepChild("TypeValueText").GetComponent<Text>();
			summonCost = transform.FindDeepChild("SummonCostText").GetComponent<Text>();
			cashCost = transform.FindDeepChild("CashCostText").GetComponent<Text>();
			cashCostOutline = transform.FindDeepChild("CashCostText").GetComponent<Outline>();
			cashCostShadow = transform.FindDeepChild("CashCostText").GetComponent<UnityEngine.UI.Shadow>();
			xpReward = transform.FindDeepChild("xpRewardText").GetComponent<Text>();
			count = transform.FindDeepChild("CardCount").GetComponent<Text>();
			imageBg = transform.FindDeepChild("ImageBackground").GetComponent<Image>();
			rarityBg = transform.FindDeepChild("RarityPanel").GetComponent<Image>();
			image = transform.FindDeepChild("UnitImage").GetComponent<Image>();
			xpSlider = transform.FindDeepChild("XpSlider").GetComponent<Slider>();
			fillArea = transform.FindDeepChild("XpSlider/Fill Area").gameObject;
			upgradeIcon = transform.FindDeepChild("XpSlider/UpgradeIcon").gameObject;
            upgradeForInfo = transform.FindDeepChild("UpgradeForText").gameObject;
			// This assigns the inherited stats field rather than a field of this class.
			stats = transform.FindDeepChild("StatsGrid").gameObject;
            initialized = true;
        }
    }

    /// <summary>
    /// Both the view and its Card are stored. cardInfo is needed later to refresh the view and to
    /// reach its controller.
    /// </summary>
    public void SetCard(BasicCardInfo card, bool showButtons = true)
    {
        cardInfo = card;
        this.card = cardInfo.card;
        this.showButtons = showButtons;
    }

    /// <summary>
    /// The cash check uses the upgrade entry for level + 1, which is the level this upgrade
    /// reaches.
    /// </summary>
    public void UpgradeCard()
    {
        UpgradeUtils.Upgrade upgrade = card.GetUpgrade(card.level + 1);
        if (card.CanUpgrade(false) && Singleton<GameContext>.Instance.Player.HaveCash(upgrade.reqCash, true))
        {
            // The count, level and upgrade count are read before Upgrade changes them, so the
            // level-up popup can show the earlier state.
            int beforeCount = card.count;
            int beforeLevel = card.level;
            int beforeCountMax = card.GetUpgCount();
            card.Upgrade();
            AudioManager.Instance.PlaySound(AudioManager.SoundClip.GettingCardFanfares);
            cardInfo.UpdateInfo();
            UpdateCost();
            UpdateStats(-1);
            UpdateButtons();
            PopupController.main.Show(PopupType.UnitLevelUpWindow);
            PopupController.main.GetFirstPopup(PopupType.UnitLevelUpWindow).GetComponent<UnitLevelUpPopup>().SetCard(card, beforeCount, beforeLevel, beforeCountMax);
            Singleton<GameContext>.Instance.ui.SetDirty();
            Singleton<GameContext>.Instance.ui.Refresh(UI.RefreshTypes.Default);
        }
    }

    private void UpdatePanel()
    {
        title.text = "Level".T("CARD_LEVEL") + " " + card.level + " " + card.data.title;
        description.text = card.data.description;
        summonCost.text =card.data.summonCost.ToInt().ToString();
        rarity.text = CardDisplayUtil.GetRarityName(card.data.rarity);
        rarityBg.color = CardDisplayUtil.GetRarityColor(card.data.rarity);
        imageBg.color = CardDisplayUtil.GetRarityColor(card.data.rarity);
        type.text = CardDisplayUtil.GetUnitDisplayTypeName(card.data.displayType);
        image.sprite = card.data.icon;
        UpdateCost();
        UpdateStats(-1);
        UpdateButtons();
        // At the top level the fill area is forced on and every upgrade control is hidden.
        // Otherwise the button and the "upgrade for" text are shown again.
        if (!card.HasNextLevel())
        {
            fillArea.SetActive(true);
            upgradeBtn.SetActive(false);
            upgradeForInfo.SetActive(false);
            upgradeIcon.SetActive(false);
        }
        else
        {
            upgradeBtn.SetActive(true);
            upgradeForInfo.SetActive(true);
        }
    }

    /// <summary>
    /// All values describe the step to level + 1: the card count, cash cost and XP reward for
    /// reaching it.
    /// </summary>
    private void UpdateCost()
    {
        Rarity rarity = card.data.rarity;
        int nextLevel = card.level + 1;
        count.text = CardDisplayUtil.GetCardCountString(rarity, card.count, nextLevel);
        string cashCountString = CardDisplayUtil.GetCashCountString(rarity, nextLevel);
        bool enoughCash;
        // When the table has no entry for the next level, the cost colours are left as they were
        // last set.
        if (UpgradeUtils.UpgradeTables[rarity].ContainsKey(nextLevel))
        {
            enoughCash = Singleton<GameContext>.Instance.Player.HaveCash(UpgradeUtils.UpgradeTables[rarity][nextLevel].reqCash);
            cashCost.color = ((!enoughCash) ? notEnoughTextColor : Color.white);
            cashCostOutline.effectColor = ((!enoughCash) ? notEnoughOutlineColor : enoughOutlineColor);
            cashCostShadow.effectColor = ((!enoughCash) ? notEnoughOutlineColor : enoughOutlineColor);
        }
        cashCost.text = cashCountString;
        xpReward.text = CardDisplayUtil.GetXPCount(rarity, nextLevel);
        // The ratio is capped at 1. For example, 25 cards toward an upgrade count of 20 gives
        // 1.25, which shows as a full bar. An upgrade count of 0 also shows full.
        if (card.GetUpgCount() != 0)
        {
            xpSlider.value = Mathf.Min((float)card.count / card.GetUpgCount(), 1f);
        }
        else
        {
            xpSlider.value = 1f;
        }
        bool upgrade = xpSlider.value >= 1f && card.HasNextLevel();
        if (upgradeIcon)
        {
            upgradeIcon.gameObject.SetActive(upgrade);
            HSVController hsv = GetComponentInChildren<HSVController>();
            if (hsv)
            {
                hsv.CycleHue = upgrade;
            }
        }
        // The fill hides only when the player holds none of this card.
        fillArea.SetActive(card.count != 0);
    }

    /// <summary>
    /// The upgrade button stays visible but only accepts clicks when CanUpgrade(false) allows it.
    /// </summary>
    private void UpdateButtons()
    {
        bool showHire = showButtons;
        Player player = Singleton<GameContext>.Instance.Player;
        // decks is indexed by deck, then slot. Hire is hidden if the card sits in any slot of the
        // active deck, and also when showButtons is false.
        for (int i = 0; i < player.decks.GetLength(1); i++)
        {
            if (player.decks[player.activeDeck, i] == card.id)
            {
                showHire = false;
                break;
            }
        }
        upgradeBtn.GetComponent<Button>().interactable = card.CanUpgrade(false);
        hireBtn.SetActive(showHire);
    }

    /// <summary>
    /// The popup closes after the controller handles the use.
    /// </summary>
    public void OnHire()
    {
        cardInfo.controller.OnUse();
        GetComponent<Popup>().Pop();
    }

    /// <summary>
    /// The crew panel is deselected before the popup closes, so no card is left selected behind it.
    /// </summary>
    public void Close()
    {
        Singleton<GameContext>.Instance.ui.CrewPanel.Deselect();
        GetComponent<Popup>().Pop();
    }
}

/*
 * Runs a screen for giving cards to another player: Setup stores the recipient and shows the name,
 * and each enable rebuilds the grid from the local player's cards that the recipient has unlocked,
 * capped by rarity. Clicking a card puts a highlighted copy into a separate container. A send
 * button deducts the capped amount, sends it over the network, grants any configured cash and XP
 * reward and starts a cooldown. LateUpdate keeps the countdown text current and turns the send
 * buttons back on once the cooldown has passed. canSend is shared by the grid, the selected copy
 * and the timer.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SendCardsController : MonoBehaviour
{
    private Text nameText;
    private Text timerText;

    private GameObject selectedCardContainer;
    private GameObject cardsPanel;
    private UnityEngine.Object cardItemPrefab;
    private GridLayoutGroup cardsLayout;

    private Transform content;

    private int shownGreenChips;
    
    private string userId;
    /// <summary>
    /// Stays false until UpdateTime finds the cooldown over; new cards and copies take its current
    /// value for their send buttons.
    /// </summary>
    bool canSend;
    private int lastTime;

    /// <summary>
    /// The cooldown length, in the same units as GameContext.Instance.Time; the config value
    /// sending_cards_interval replaces 1000 when the config is initialized.
    /// </summary>
    private int sendingCardsInterval = 1000;

    /// <summary>
    /// The reward for sending each rarity, filled from config; rarities without an entry give
    /// nothing.
    /// </summary>
    private Dictionary<Rarity, Rewards> rewards = new Dictionary<Rarity, Rewards>();

    struct Rewards
    {
        public int cash;
        public int xp;

        public Rewards(int cash, int xp)
        {
            this.cash = cash;
            this.xp = xp;
        }
    }

    /// <summary>
    /// The most cards of each rarity that one send can give; Legendary and Unique are set to 0, so
    /// they are never listed.
    /// </summary>
    private Dictionary<Rarity, int> MAX_CARDS_RARITY = new Dictionary<Rarity, int>
    {
        { Rarity.Common, 10 },
        { Rarity.Rare, 3 },
        { Rarity.Epic, 1 },
        { Rarity.Legendary, 0 },
        { Rarity.Unique, 0 }
    };

    private void Awake()
    {
        Init();
    }

    bool initialized;

    /// <summary>
    /// The guard makes it run once, whether Awake or Setup calls it first, so the references exist
    /// in either order.
    /// </summary>
    void Init()
    {
        if (initialized) return;
        initialized = true;

        nameText = transform.FindDeepChild("InfoPanel/Name").GetComponent<Text>();
        timerText = transform.FindDeepChild("InfoPanel/TimerText").GetComponent<Text>();

        cardsPanel = transform.FindDeepChild("Cards").gameObject;
        selectedCardContainer = transform.FindDeepChild("SelectedCardContainer").gameObject;
        cardItemPrefab = GSResources.Load("Prefabs/UI/Godfather/SendCard");
        content = transform.FindDeepChild("Content");
        cardsLayout = cardsPanel.GetComponent<GridLayoutGroup>();

        if (GameContext.Instance.Config.isInitialized)
        {
            sendingCardsInterval = GameContext.Instance.Config.GetCustomInt("sending_cards_interval");
        }

        rewards.Clear();
        if (GameContext.Instance.Config.isInitialized)
        {
            var rewardString = GameContext.Instance.Config.GetCustom("sending_cards_reward");
            if (!string.IsNullOrEmpty(rewardString))
            {
                var json = JSONObject.Create(rewardString);
                if (json != null)
                {
                    // Config keys are lowercased enum names; for example, Rarity.Rare reads "rare"
                    // and its cash and xp fields.
                    var rarities = Enum.GetNames(typeof(Rarity));
                    foreach (var nameRarity in rarities)
                    {
                        var key = nameRarity.ToLower();
                        if (json.HasField(key))
                        {
                            Rewards reward = new Rewards((int)json[key]["cash"].n, (int)json[key]["xp"].n);
                            rewards.Add((Rarity)Enum.Parse(typeof(Rarity), nameRarity), reward);
                        }
                    }
                }
            }
        }
    }

    private void OnEnable()
    {
        for (var i = 0; i < selectedCardContainer.transform.childCount; i++)
        {
            Destroy(selectedCardContainer.transform.GetChild(i).gameObject);
        }

        for (var i = 0; i < cardsPanel.transform.childCount; i++)
        {
            Destroy(cardsPanel.transform.GetChild(i).gameObject);
        }
        // Destroy only takes effect at the end of the frame, so DetachChildren empties the panel
        // now; without it, the row count below would include the cards being removed.
        cardsPanel.transform.DetachChildren();
        PopulateCards();

        // For example, 9 cards give 9/4 + 1 = 3 rows, and 8 cards also give 3. The content height
        // is 696 plus the cell height and twice the spacing per row, but never less than the
        // screen height.
        var rows = (cardsPanel.transform.childCount / 4) + 1;
        var pSize = Mathf.Max(696 + cardsLayout.cellSize.y * rows + cardsLayout.spacing.y * 2 * rows, Screen.currentResolution.height);
        content.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, pSize);
    }

    public void Setup(string userId)
    {
        Init();
        // PopulateCards, run from OnEnable, uses this id to find the recipient's cards.
        this.userId = userId;
        if (GameContext.Instance.Network.playerStates.ContainsKey(userId))
        {
            var jPlayer = GameContext.Instance.Network.playerStates[userId];
            if (jPlayer != null)
            {
                nameText.text = "To: {0}".T("SEND_CARDS_TO", jPlayer.GetField("name").str);
            }
        }
    }

    private void LateUpdate()
    {
        UpdateTime();
    }

    private void PopulateCards()
    {
        JSONObject player = null;
        
        if (GameContext.Instance.Network.playerStates.ContainsKey(userId))
        {
            player = GameContext.Instance.Network.playerStates[userId];
        }

        // Without the recipient's state or its cards field, the grid stays empty.
        if (player == null || player.HasField("cards") == false)
        {
            return;
        }

        foreach (var kvp in GameContext.Instance.Player.cards)
        {
            var playerCard = player["cards"][kvp.Key];

            // A card is offered only if the local player owns at least one and the recipient has
            // it unlocked.
            if (kvp.Value.count > 0 && playerCard != null && playerCard["unlocked"].b)
            {
                int needed = GetMaxAvailableCards(kvp.Value);

                if (needed == 0) continue;

                var item = (GameObject)Instantiate(cardItemPrefab, cardsPanel.transform, false);
                item.transform.localScale = Vector3.one;
                var cardInfo = item.GetComponent<CardInfo>();
                cardInfo.SetCard(kvp.Value, null, false, BasicCardInfo.UpdateTypes.Image | BasicCardInfo.UpdateTypes.Rarity | BasicCardInfo.UpdateTypes.Count);

                item.GetComponent<Button>().onClick.AddListener(OnCardClick);

                var go = item.transform.Find("SendButton");
                go.Find("Text").GetComponent<Text>().text = "Send {0}".T("SEND_CARDS_SEND", needed);
                // Buttons start with the current canSend, so they stay off during the cooldown.
                go.GetComponent<Button>().interactable = canSend;
            }
        }
    }

    public void OnCardClick()
    {
        // The clicked card comes from the EventSystem's selected object, so this one handler
        // serves both grid cards and copies.
        GameObject currentCard = EventSystem.current.currentSelectedGameObject;
        // Clicking a copy that is no longer marked selected removes it and acts as if its original
        // grid card were clicked, which then makes a fresh copy.
        if (currentCard.transform.parent.gameObject == selectedCardContainer && currentCard.GetComponent<Animator>().GetBool("IsSelected") == false)
        {
            currentCard.SetActive(false);
            var originalCard = currentCard.GetComponent<SelectedCardTrigger>().unselectedCard;
            Destroy(currentCard);
            currentCard = originalCard;
        }


        // All copies are cleared first, so a clicked copy that was still marked selected ends up
        // deselected and no new copy is made.
        for (var i = 0; i < selectedCardContainer.transform.childCount; i++)
        {
            selectedCardContainer.transform.GetChild(i).GetComponent<Animator>().SetBool("IsSelected", false);
        }

        if (currentCard.transform.parent.gameObject != selectedCardContainer)
        {
            // With worldPositionStays set to true, the copy stays where the original was on screen
            // while it moves under the container.
            GameObject selectedCard = Instantiate(currentCard, selectedCardContainer.transform, true);
            selectedCard.transform.Find("PaperBackground").gameObject.SetActive(true);
            selectedCard.transform.Find("DuctTape").gameObject.SetActive(true);
            selectedCard.GetComponent<Button>().onClick.AddListener(OnCardClick);
            selectedCard.GetComponent<Animator>().SetBool("IsSelected", true);
            // This link lets a later click on the copy return to the original card.
            selectedCard.GetComponent<SelectedCardTrigger>().unselectedCard = currentCard;
            selectedCard.transform.FindDeepChild("SendButton").GetComponent<Button>().interactable = canSend;
            
            // The original hides its background and tape while the copy shows them.
            currentCard.transform.Find("PaperBackground").gameObject.SetActive(false);
            currentCard.transform.Find("DuctTape").gameObject.SetActive(false);
            currentCard.transform.Find("DuctTape").gameObject.SetActive(false);
        }
    }
    
    public void OnSendCards()
    {
        // The selected object is the send button, so its parent carries the CardInfo; with nothing
        // selected, or a parent that isn't a card, nothing happens.
        GameObject currentCard = EventSystem.current.currentSelectedGameObject;

        if (currentCard == null) return;

        var cardInfo = currentCard.transform.parent.GetComponent<CardInfo>();

        if (cardInfo == null)
        {
            return;
        }

        // Sends the same capped amount the button label showed; for example, 12 commons send 10
        // and leave 2.
        int needed = GetMaxAvailableCards(cardInfo.card);

        // The count is reduced locally before the network call, and the entry is destroyed once it
        // reaches 0.
        cardInfo.card.count -= needed;

        GameContext.Instance.Network.gfNetwork.SendCards(cardInfo.card.id, needed, userId);

        Rarity rarity = cardInfo.card.data.rarity;
        if (rewards.ContainsKey(rarity))
        {
            var reward = rewards[rarity];
            GameContext.Instance.Player.AddCash(reward.cash);
            GameContext.Instance.Player.AddXp(reward.xp);
        }

        ViceAchievements.Instance.RecordProgress(ViceAchievements.Type.CardGift, new CountProgressValue(needed));

        cardInfo.UpdateInfo();

        if (cardInfo.card.count == 0)
        {
            Destroy(cardInfo.gameObject);
        }

        // Stamping the send time restarts the cooldown that UpdateTime counts down, and every send
        // button stays disabled until it ends.
        GameContext.Instance.Player.sentCardsTimestamp = GameContext.Instance.Time;
        canSend = false;
        SetAllSendButtonsInteractible(canSend);

        GameContext.Instance.GA.LogEvent(GAWrapper.EventCategory.Cards, "Sent", rarity.ToString(), needed);
        GameContext.Instance.Player.SaveState();

        if (needed == 1)
        {
            GameContext.Instance.ui.ShowMessage("Card sent!".T("MESSAGE_CARD_SENT"));
        }
        else
        {
            GameContext.Instance.ui.ShowMessage("Cards sent!".T("MESSAGE_CARDS_SENT"));
        }
    }

    private void UpdateTime()
    {
        int currentTime = GameContext.Instance.Time;
        if (lastTime == currentTime)
        {
            return;
        }

        // Time left is the last send plus the interval minus now; for example, a send at 5000 with
        // interval 1000 leaves 600 at 5400, and from 6000 on the value is not positive and sending
        // is allowed again.
        int sendCardsTime = GameContext.Instance.Player.sentCardsTimestamp - currentTime + sendingCardsInterval;

        if (sendCardsTime > 0)
        {
            timerText.text = SafeUtils.GetPrettyTime(sendCardsTime);
        }
        else
        {
            timerText.text = "Ready";
            canSend = true;
            SetAllSendButtonsInteractible(canSend);
        }
    }

    private int GetMaxAvailableCards(Card card)
    {
        // For example, 2 rares give min(2, 3) = 2, while any Legendary gives 0.
        return Mathf.Min(card.count, MAX_CARDS_RARITY[card.data.rarity]);
    }

    private void SetAllSendButtonsInteractible(bool interactible)
    {
        // Covers each grid card, and in the container only the first copy.
        foreach (Transform item in cardsPanel.transform)
        {
            item.FindDeepChild("SendButton").GetComponent<Button>().interactable = interactible;
        }

        if (selectedCardContainer.transform.childCount > 0)
        {
            var selectedCard = selectedCardContainer.transform.GetChild(0);
            selectedCard.FindDeepChild("SendButton").GetComponent<Button>().interactable = interactible;
        }
    }
}

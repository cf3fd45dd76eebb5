/*
 * Exercises the crew card screens by driving real UI prefabs loaded from Resources and asserting
 * on their text, active flags and the player's card, cash and xp state. Each test starts from
 * AchievementTests.Fresh, builds the menu and popup roots with Menu, then creates card views
 * through CrewController.CreateCrewCard and clicks their buttons directly. The tests cover the
 * new-card badge, the card info popup (stats, upgrades and hiring), and sending spare cards to a
 * backend squad member, including the wait between sends.
 */
using System.Linq;
using Lockstep;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class CardsTests
{
    /// <summary>
    /// Test double whose OnUse only counts calls, so a test can check that the hire button reached
    /// the crew exactly once.
    /// </summary>
    class Crew : CrewController
    {
        public int used;

        public override void OnUse()
        {
            used++;
        }
    }

    /// <summary>
    /// Instantiates a Resources prefab under parent; passing false keeps the prefab's local layout
    /// rather than its world position.
    /// </summary>
    static GameObject Make(string view, Transform parent)
    {
        return Object.Instantiate(Resources.Load<GameObject>(view), parent, false);
    }

    // The menu UI (with its button bar) and the popups under the Canvas.
    static Transform Menu()
    {
        // Requires a GameObject named "Canvas" to exist already; Find returns null otherwise and
        // this line throws.
        Transform canvas = GameObject.Find("Canvas").transform;
        GameObject ui = new GameObject("UI");
        ui.transform.SetParent(canvas, false);
        // The button bar is created before UI is added, so it is already a child when UI's Awake
        // runs, which AddComponent calls at once.
        Make("Prefabs/UI/MenuButtons", ui.transform);
        ui.AddComponent<UI>();
        new GameObject("Popups").AddComponent<PopupController>().transform.SetParent(canvas, false);
        return ui.transform;
    }

    /// <summary>
    /// Returns a bare crew with only the new-card notification prefab set, which is enough to
    /// create card views for the info popup tests.
    /// </summary>
    static Crew NewCrew()
    {
        Crew crew = new GameObject("Crew").AddComponent<Crew>();
        crew.newCardNotifPrefab = Resources.Load<GameObject>("Prefabs/UI/Crew/NewCardNotif");
        return crew;
    }

    static CrewInfoPopup OpenInfo(CrewController crew, Card card)
    {
        BasicCardInfo info = crew.CreateCrewCard(card, Resources.Load<GameObject>("Prefabs/UI/Crew/CrewCard"), crew.transform).GetComponent<BasicCardInfo>();
        CrewInfoPopup popup = Make("Prefabs/UI/Popups/CrewInfoPopup", GameObject.Find("Canvas").transform).GetComponent<CrewInfoPopup>();
        popup.SetCard(info);
        popup.gameObject.SetActive(true);
        return popup;
    }

    static string[] StatNames(CrewInfoPopup popup)
    {
        // Returns the NameText of every StatsGrid row in child order, so Contains checks only
        // whether a stat is present, not where it is.
        return popup.transform.Find("StatsGrid").Cast<Transform>().Select(s => AchievementTests.Text(s, "NameText")).ToArray();
    }

    [Fact]
    public void CrewCardShowsTheCardAndSelectingClearsItsNewBadge()
    {
        Player player = AchievementTests.Fresh();
        Transform ui = Menu();
        CrewController crew = Make("Prefabs/UI/Crew/CrewPanel", ui).GetComponent<CrewController>();
        Card card = player.cards["TheBlade"];
        card.count = 2;
        card.isNew = true;
        // A single new card should make the crew button badge show "1" once the notifications are
        // refreshed.
        GameContext.Instance.ui.GetMenuButtons().UpdateNotifications();
        Transform badge = ui.FindDeepChild("CrewButton/Notification");
        Assert.True(badge.gameObject.activeSelf);
        Assert.Equal("1", AchievementTests.Text(badge, "Count"));

        Transform parent = crew.transform.Find("Cards");
        GameObject obj = crew.CreateCrewCard(card, crew.unlockedCardPrefab, parent);
        Assert.Same(parent, obj.transform.parent);
        Transform t = obj.transform;
        Assert.Equal("Level 1", AchievementTests.Text(t, "LevelTxt"));
        Assert.Equal(card.data.summonCost.ToInt().ToString(), AchievementTests.Text(t, "Cost"));
        // Two owned out of two needed makes the card upgradable, so it shows "2/2", a cash price
        // of 5 and the upgrade icon.
        Assert.Equal("2/2", AchievementTests.Text(t, "CardCount"));
        Assert.Equal("5", AchievementTests.Text(t, "PriceText"));
        Assert.True(t.FindDeepChild("UpgradeIcon").gameObject.activeSelf);
        Assert.True(t.GetComponentInChildren<HSVController>().CycleHue);
        Assert.Equal(CardDisplayUtil.GetRarityColor(Rarity.Common), t.Find("RarityFrame").GetComponent<Image>().color);
        Assert.NotNull(t.FindDeepChild("UnitImage/NotifsRed"));

        // Clicking selects the card, clears its isNew flag and refreshes the menu badge, which
        // hides because no other card is new.
        obj.GetComponent<Button>().onClick.Invoke();
        Assert.True(obj.GetComponent<CardInfo>().selected);
        Assert.True(obj.GetComponent<Animator>().GetBool("selected"));
        Assert.False(card.isNew);
        Assert.False(badge.gameObject.activeSelf);
        // The red notification is destroyed rather than hidden, and Unity destroys objects only at
        // the end of a frame, so one tick is needed before it is gone.
        Engine.Tick(0.1f);
        Assert.Null(t.FindDeepChild("NotifsRed"));

        // With 1 of 2 cards and no isNew flag, the new view has neither an upgrade icon nor a red
        // notification.
        player.cards["HoundsPack"].count = 1;
        t = crew.CreateCrewCard(player.cards["HoundsPack"], crew.unlockedCardPrefab, parent).transform;
        Assert.Equal("1/2", AchievementTests.Text(t, "CardCount"));
        Assert.False(t.FindDeepChild("UpgradeIcon").gameObject.activeSelf);
        Assert.Null(t.FindDeepChild("NotifsRed"));
    }

    [Fact]
    public void InfoPopupShowsStatsUpgradesWithCashAndHires()
    {
        Player player = AchievementTests.Fresh();
        Menu();
        Crew crew = NewCrew();
        string health = CardDisplayUtil.GetStatName(CardStatsHandler.Stats.Health);
        string damage = CardDisplayUtil.GetStatName(CardStatsHandler.Stats.Damage);
        string duration = CardDisplayUtil.GetStatName(CardStatsHandler.Stats.Duration);
        string radius = CardDisplayUtil.GetStatName(CardStatsHandler.Stats.Radius);

        CrewInfoPopup popup = OpenInfo(crew, player.cards["Hounds"]);
        Assert.Contains(health, StatNames(popup));
        Assert.Contains(duration, StatNames(popup));
        popup = OpenInfo(crew, player.cards["AirStrike"]);
        Assert.Contains(radius, StatNames(popup));
        Assert.Equal(CardDisplayUtil.GetRarityName(Rarity.Epic), AchievementTests.Text(popup.transform, "RarityValueText"));

        Card blade = player.cards["TheBlade"];
        blade.count = 2;
        popup = OpenInfo(crew, blade);
        Transform t = popup.transform;
        Assert.Equal("Level 1 " + blade.data.title, AchievementTests.Text(t, "TitleText"));
        Assert.Equal(CardDisplayUtil.GetUnitDisplayTypeName(blade.data.displayType), AchievementTests.Text(t, "TypeValueText"));
        Assert.Equal(blade.data.summonCost.ToInt().ToString(), AchievementTests.Text(t, "SummonCostText"));
        Assert.Equal("5", AchievementTests.Text(t, "CashCostText"));
        Transform stat = t.Find("StatsGrid").Cast<Transform>().First(s => AchievementTests.Text(s, "NameText") == health);
        // Health shows the level-1 value followed by a green "+" gain for the next level, so only
        // the prefix is compared.
        string hp = FixedMath.GetString(MapObject.BoostByLevel(blade.GetPrefab().GetComponent<Unit>().GetMaxHealth(), 1), 0);
        Assert.StartsWith(hp + "  <color=green>+", AchievementTests.Text(stat, "ValueText"));
        Assert.Contains(damage, StatNames(popup));

        // Upgrading spends both cards and the 5 cash shown on the popup: 100 − 5 = 95, with level
        // 1 becoming level 2.
        t.Find("UpgradeButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(2, blade.level);
        Assert.Equal(0, blade.count);
        Assert.Equal(95, player.cash);
        // The card view created under the crew refreshes too, not only the popup.
        Assert.Equal("Level 2", AchievementTests.Text(crew.transform.GetChild(2), "LevelTxt"));
        ChargeAttackModule charging = blade.GetPrefab().GetComponent<ChargeAttackModule>();
        string chargeName = CardDisplayUtil.GetStatName(CardStatsHandler.Stats.ChargeAttackDamage);
        // Last picks the final charge attack row. Its value is the multiplier times the damage
        // boosted to level 2, shown with two decimals.
        stat = t.Find("StatsGrid").Cast<Transform>().Last(s => AchievementTests.Text(s, "NameText") == chargeName);
        Assert.Equal(FixedMath.GetString(FixedMath.Mul(charging.chargedDamageMultiplier, MapObject.BoostByLevel(charging.damage, 2)), 2), AchievementTests.Text(stat, "ValueText"));
        // The upgrade also opens the level-up window, which shows the state before the upgrade
        // (level 1, 2/2) next to level 2.
        Transform levelUp = PopupController.main.GetFirstPopup(PopupType.UnitLevelUpWindow).transform;
        Assert.True(levelUp.gameObject.activeSelf);
        Assert.Equal("Level 1", AchievementTests.Text(levelUp, "LevelBeforeText"));
        Assert.Equal("Level 2", AchievementTests.Text(levelUp, "LevelAfterText"));
        Assert.Equal("2/2", AchievementTests.Text(levelUp, "CountBeforeText"));

        // Ten cards but no cash: the upgrade must leave level, count and cash untouched.
        blade.count = 10;
        player.cash = 0;
        t.Find("UpgradeButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(2, blade.level);
        Assert.Equal(10, blade.count);
        Assert.Equal(0, player.cash);

        // The hire button calls the crew's OnUse once and closes the popup.
        popup = OpenInfo(crew, player.cards["AirStrike"]);
        Assert.True(popup.transform.Find("HireButton").gameObject.activeSelf);
        popup.transform.Find("HireButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, crew.used);
        Assert.False(popup.gameObject.activeSelf);
    }

    [Fact]
    public void SendCardsToASquadMemberPaysRecordsAndWaitsForTheInterval()
    {
        Player player = AchievementTests.Fresh();
        Transform ui = Menu();
        // "Boss" lists ConnyAndHyde as not unlocked, so only TheBlade and AirStrike appear as
        // sendable items even though all three have cards.
        BackendServer.main.AddPlayer("gf1", "Boss", 100).state = new JSONObject(
            "{\"cards\":{\"TheBlade\":{\"unlocked\":true},\"AirStrike\":{\"unlocked\":true},\"ConnyAndHyde\":{\"unlocked\":false}}}");
        GameContext.Instance.Network.RequestPlayerState("gf1", () => { });
        player.cards["TheBlade"].count = 12;
        player.cards["AirStrike"].count = 3;
        player.cards["ConnyAndHyde"].count = 5;
        EventSystem events = new GameObject("EventSystem").AddComponent<EventSystem>();

        SendCardsController send = Make("Prefabs/UI/Godfather/SendCards", ui).GetComponent<SendCardsController>();
        send.Setup("gf1");
        send.gameObject.SetActive(true);
        Engine.Tick(0.1f);
        Transform t = send.transform;
        Assert.Equal("To: Boss", AchievementTests.Text(t, "InfoPanel/Name"));
        Assert.Equal("Ready", AchievementTests.Text(t, "InfoPanel/TimerText"));
        Transform[] items = t.FindDeepChild("Cards").Cast<Transform>().ToArray();
        // A common card sends 10 at a time and an epic card sends 1. Sorting makes the check
        // independent of item order.
        Assert.Equal(new[] { "Send 1", "Send 10" }, items.Select(i => AchievementTests.Text(i, "SendButton/Text")).OrderBy(s => s));
        Transform blade = items.Single(i => i.GetComponent<CardInfo>().card.id == "TheBlade");
        Assert.Equal("12/2", AchievementTests.Text(blade, "CardCount"));
        Assert.True(blade.Find("SendButton").GetComponent<Button>().interactable);

        // Sending 10 of 12 blades leaves 2. It records a gift to gf1, pays 5 cash (100 → 105) and
        // 1 xp, raises the Giver_0 achievement, stamps the send time and saves the player.
        Press(events, blade.Find("SendButton"));
        Assert.Equal(2, player.cards["TheBlade"].count);
        Assert.Equal("2/2", AchievementTests.Text(blade, "CardCount"));
        BackendServer.Gift gift = BackendServer.main.gifts.Last();
        Assert.Equal(new object[] { "TheBlade", 10, "gf1" }, new object[] { gift.cardId, gift.amount, gift.to });
        Assert.Equal(105, player.cash);
        Assert.Equal(1, player.xp);
        Assert.Equal("Giver_0", Object.FindObjectOfType<AchievementPopup>().achievementId);
        Assert.Equal("Cards sent!", GameContext.Instance.ui.LastMessage);
        Assert.InRange(GameContext.Instance.Time - player.sentCardsTimestamp, 0, 1);
        Assert.NotEmpty(PlayerPrefs.GetString(Player.SAVE_KEY));
        // After a send every item's button is disabled until the interval passes.
        Assert.All(items, i => Assert.False(i.Find("SendButton").GetComponent<Button>().interactable));

        Engine.Tick(0.1f);
        // The interval is 28800 seconds. Depending on how much time has passed since the send, the
        // timer shows either 28800 or 28799.
        Assert.Contains(AchievementTests.Text(t, "InfoPanel/TimerText"), new[] { SafeUtils.GetPrettyTime(28800), SafeUtils.GetPrettyTime(28799) });
        // Moving the stored timestamp back a full interval makes the next tick report "Ready" and
        // enable the buttons again.
        player.sentCardsTimestamp -= 28800;
        Engine.Tick(0.1f);
        Assert.Equal("Ready", AchievementTests.Text(t, "InfoPanel/TimerText"));
        Assert.True(blade.Find("SendButton").GetComponent<Button>().interactable);

        // the enlarged copy of a picked card sends the cards of the card it was copied from
        Transform airStrike = items.Single(i => i != blade);
        // Pressing an item puts an enlarged copy in SelectedCardContainer. Its SendButton must
        // send AirStrike (3 → 2) and then disable itself.
        Press(events, airStrike);
        Transform copy = t.FindDeepChild("SelectedCardContainer").GetChild(0);
        Press(events, copy.Find("SendButton"));
        Assert.Equal(2, player.cards["AirStrike"].count);
        gift = BackendServer.main.gifts.Last();
        Assert.Equal(new object[] { "AirStrike", 1, "gf1" }, new object[] { gift.cardId, gift.amount, gift.to });
        Assert.Equal(605, player.cash); // an epic card pays 500
        Assert.False(copy.Find("SendButton").GetComponent<Button>().interactable);
    }

    /// <summary>
    /// Mimics a real click by also making the button the EventSystem's selected object, which a
    /// plain onClick.Invoke does not do.
    /// </summary>
    static void Press(EventSystem events, Transform button)
    {
        events.currentSelectedGameObject = button.gameObject;
        button.GetComponent<Button>().onClick.Invoke();
    }
}

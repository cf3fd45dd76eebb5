/*
 * Follows a safe from the received-safe popup through the three-reel slot machine to its payout,
 * and also checks the reward provider, the win summary layout and the slots window's switch.
 * Setting BackendServer.main.nextSpin before the Spin button is pressed fixes the spin's outcome.
 * The machine reports its line rewards through a callback, which the tests capture into a list and
 * poll while ticking the engine. Players come from AchievementTests.Fresh, and the saved player
 * state is read back from PlayerPrefs.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SlotsTests
{
    static Transform Canvas()
    {
        // The canvas is looked up by name on every call, since tests rebuild the scene.
        return GameObject.Find("Canvas").transform;
    }

    // The received-safe popup's Spin button opens the slots with that safe bid.
    static Slots3Reels OpenSlots(Safe bid, SlotsRewardProvider3Reels.SpinResultsDelegate callback)
    {
        ReceivedSafeReward.ShowPopup(bid, callback);
        Canvas().Find("ReceivedSafePopup(Clone)/Background/Spin").GetComponent<Button>().onClick.Invoke();
        Engine.Tick(0.1f);
        // The tick lets the machine open before it is searched for among the canvas's children.
        return Canvas().GetComponentInChildren<Slots3Reels>();
    }

    // Clears the canvas, presses Spin and ticks until the spin's results are out.
    static List<LineReward> Spin(Safe bid, int? answer)
    {
        // Popups left by an earlier spin are destroyed and a tick passes, so the lookup in
        // OpenSlots finds the new machine rather than a stale one.
        foreach (Transform child in Canvas())
        {
            Object.Destroy(child.gameObject);
        }
        Engine.Tick(0.1f);
        List<LineReward> won = null;
        Slots3Reels slots = OpenSlots(bid, r => won = r);
        // The answer is set after the machine opens and before the press that uses it.
        BackendServer.main.nextSpin = answer;
        slots.transform.Find("Spin Now Btn").GetComponent<Button>().onClick.Invoke();
        // Waits at most 60 ticks of 0.1 s, six seconds; won stays null if no result arrives.
        for (int i = 0; i < 60 && won == null; i++)
        {
            Engine.Tick(0.1f);
        }
        return won;
    }

    [Fact]
    public void ReceivedSafePopupShowsTheSafeCancelClosesSpinOpensSlots()
    {
        AchievementTests.Fresh();
        ReceivedSafeReward.ShowPopup(new Safe(Safe.Type.Golden, 0, Safe.Status.Locked), null);
        Transform popup = Canvas().Find("ReceivedSafePopup(Clone)");
        // The slots popup is already on the canvas at this point, but inactive.
        GameObject slots = Canvas().Find("SlotsSafePopup(Clone)").gameObject;
        Transform background = popup.Find("Background");
        Assert.Equal("safe_golden", background.Find("SafeIcon").GetComponent<Image>().sprite.name);
        Assert.Equal("You received a Golden safe", AchievementTests.Text(background, "Title"));
        Assert.Contains("win some cash or chips", AchievementTests.Text(background, "Text"));
        Assert.False(slots.activeSelf);

        // Spin hides the received popup and activates the slots.
        background.Find("Spin").GetComponent<Button>().onClick.Invoke();
        Assert.False(popup.gameObject.activeSelf);
        Assert.True(slots.activeSelf);
        Engine.Tick(0.1f);
        // The jackpot label is filled after a tick.
        Assert.Equal(BackendServer.main.jackpot.ToString(), AchievementTests.Text(slots.transform, "Jackpot Amount Label"));

        slots.transform.FindDeepChild("Return Button").GetComponent<Button>().onClick.Invoke();
        Engine.Tick(0.1f);
        // A regular safe's text differs from a golden safe's.
        ReceivedSafeReward.ShowPopup(new Safe(Safe.Type.Regular, 0, Safe.Status.Locked), null);
        Transform text = Canvas().Find("ReceivedSafePopup(Clone)/Background/Text");
        Assert.Contains("win a better one", text.GetComponent<Text>().text);
        Canvas().Find("ReceivedSafePopup(Clone)/Background/Cancel").GetComponent<Button>().onClick.Invoke();
        Engine.Tick(0.1f);
        // After Return and then Cancel, nothing is left on the canvas.
        Assert.Equal(0, Canvas().childCount);
    }

    [Fact]
    public void SpinStopsOnTheWinningLinePaysRecordsAndCloses()
    {
        // The config's numbers read the same on a device whose locale writes a decimal comma.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Player player = AchievementTests.Fresh();
        // With the godfather tutorial part done, the backend's answer decides the spin.
        player.ftue.Add(FtueFlow.FtuePart.Godfather);
        Safe bid = new Safe(Safe.Type.Regular, 0, Safe.Status.Locked);
        player.safeController.safes.Add(bid);
        List<LineReward> won = null;
        Slots3Reels slots = OpenSlots(bid, r => won = r);
        // Answer 6 stops every reel on symbol 6.
        BackendServer.main.nextSpin = 6;
        slots.transform.Find("Spin Now Btn").GetComponent<Button>().onClick.Invoke();
        // Pressing Spin pays 2 cash and 1 XP at once, before the reels stop; the cash totals here
        // and in the next test each grow by 2 per press.
        Assert.Equal(102, player.cash);
        Assert.Equal(1, player.xp);
        SlotReel[] reels = slots.GetComponentsInChildren<SlotReel>();
        Assert.All(reels, r => Assert.True(r.isSpinning));
        // The reels are still turning 1.5 seconds later.
        Engine.Tick(1.5f);
        Assert.All(reels, r => Assert.True(r.isSpinning));
        for (int i = 0; i < 40 && won == null; i++)
        {
            Engine.Tick(0.1f);
        }

        Assert.All(reels, r => Assert.Equal(6, r.items[r.targetItem]));
        // The chip win is half the safe's card count, rounded: for example, 9 cards give
        // Mathf.RoundToInt(4.5) = 4, because it rounds halves to even.
        int chips = Mathf.RoundToInt(SafeUtils.GetNumCardsInContentList(bid.GetFirstContentList()) * 0.5f);
        Assert.Equal(chips, player.chips);
        Assert.Equal(SlotsRewardProvider.RewardType.Chips, won.Single().rewardType);
        Transform popup = slots.transform.Find("Reward Popup");
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal(chips.ToString(), AchievementTests.Text(popup, "Amount"));
        Assert.Equal("chips", popup.Find("Icon").GetComponent<Image>().sprite.name);
        Assert.Equal(1, slots.transform.Find("Particles").childCount);
        // The safe is used up.
        Assert.DoesNotContain(bid, player.safeController.safes);
        Assert.Equal(1, player.infoStats.num3SlotSpins);
        // The spin count and the Capo achievement progress are both saved.
        JSONObject saved = new JSONObject(PlayerPrefs.GetString(Player.SAVE_KEY));
        Assert.Equal(1, (int)saved["num3SlotSpins"].n);
        Assert.Equal(1, (int)saved["achievements"]["Capo"]["progress"][0]["count"].n);

        // After about 2.6 seconds the machine's window has closed.
        Engine.Tick(2.5f);
        Engine.Tick(0.1f);
        Assert.False(slots.transform.parent.gameObject.activeSelf);
        // CurrentCulture is per-thread state, so it is set back for the tests that follow.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    [Fact]
    public void LostJackpotAndFirstTimeAnswers()
    {
        Player player = AchievementTests.Fresh();
        player.ftue.Add(FtueFlow.FtuePart.Godfather);
        // Answer -1 is a losing spin: there is no reward, the popup stays hidden, and the three
        // reels do not all show the same symbol.
        List<LineReward> won = Spin(new Safe(Safe.Type.Reinforced, 0, Safe.Status.Locked), -1);
        Assert.Empty(won);
        Assert.Equal(102, player.cash);
        Slots3Reels slots = Canvas().GetComponentInChildren<Slots3Reels>();
        Assert.False(slots.transform.Find("Reward Popup").gameObject.activeSelf);
        int[] symbols = slots.GetComponentsInChildren<SlotReel>().Select(r => r.items[r.targetItem]).ToArray();
        Assert.False(symbols[0] == symbols[1] && symbols[1] == symbols[2]);

        // The jackpot is set to 5000, and answer 0 pays exactly that amount.
        int jackpot = BackendServer.main.jackpot = 5000;
        won = Spin(new Safe(Safe.Type.Titanium, 0, Safe.Status.Locked), 0);
        Assert.Equal(jackpot, won.Single().amount);
        // 102 from the first spin, plus 2 for this press, plus the jackpot.
        Assert.Equal(102 + 2 + jackpot, player.cash);

        // Before the tutorial's godfather part, the first battles' spins win cash whatever the answer.
        player.ftue.Clear();
        // Cash is noted before the spin so the gain can be checked as 2 plus the reported amount.
        int cash = player.cash;
        won = Spin(new Safe(Safe.Type.Regular, 0, Safe.Status.Locked), -1);
        Assert.Equal(SlotsRewardProvider.RewardType.Cash, won.Single().rewardType);
        Assert.Equal(cash + 2 + won[0].amount, player.cash);
    }

    [Fact]
    public void ProviderGivesSafesCardsAndGoldenChips()
    {
        Player player = AchievementTests.Fresh();
        // Safes are given for the player's current city, here 1.
        player.city = 1;
        SlotsRewardProvider3Reels provider = new GameObject("Slots").AddComponent<SlotsRewardProvider3Reels>();
        List<LineReward> won = null;
        provider.onSpinResults += r => won = r;

        // The reward is checked through onSpinResults as well as on the player.
        provider.GiveReward(SlotsRewardProvider.RewardType.TitaniumSafe, 2, null);
        Assert.Equal(2, player.safeController.safes.Count(s => s.type == Safe.Type.Titanium && s.city == 1));
        Assert.True(won.Single().IsSafeReward());

        provider.GiveReward(SlotsRewardProvider.RewardType.RareCard, 3, null);
        // Three rare cards are spread over any card ids; the player's rare counts total three, so
        // the fresh player starts with none.
        Assert.Equal(3, won[0].cards.Values.Sum());
        Assert.All(won[0].cards.Keys, id => Assert.Equal(Rarity.Rare, player.cards[id].data.rarity));
        Assert.Equal(3, player.cards.Values.Where(c => c.data.rarity == Rarity.Rare).Sum(c => c.count));

        provider.GiveReward(SlotsRewardProvider.RewardType.GoldenChips, 4, null);
        Assert.Equal(4, player.goldenChips);
        Assert.Equal(SlotsRewardProvider.RewardType.GoldenChips, won.Single().rewardType);
    }

    static LineReward Cards(string type, params string[] cards)
    {
        // The amount is the number of cards, and each card is counted once.
        LineReward reward = new LineReward(1, -1, type, cards.Length, 1);
        reward.cards = cards.ToDictionary(c => c, c => 1);
        return reward;
    }

    static int ActiveChildren(Transform t)
    {
        // Pooled objects stay in place when unused, so only active children count.
        return t.Cast<Transform>().Count(c => c.gameObject.activeSelf);
    }

    [Fact]
    public void WinSummaryShowsCompactsRevealsWithBonusAndPools()
    {
        Player player = AchievementTests.Fresh();
        WinSummary summary = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Slots/WinSummary"), Canvas(), false).GetComponent<WinSummary>();
        Transform panel = summary.transform.FindDeepChild("Win Panel");
        // Cash rewards merge into one item: 100 × 2 + 50 × 1 = 250, with the last argument
        // multiplying the amount.
        summary.AddReward(new LineReward(1, -1, "cash", 100, 2));
        summary.AddReward(new LineReward(1, -1, "cash", 50, 1));
        summary.AddReward(new LineReward(1, -1, "rchips", 7, 1));
        Transform cash = panel.Find("WinCashItem(Clone)");
        Assert.Equal("250", AchievementTests.Text(cash, "Amount"));
        Assert.Equal("7", AchievementTests.Text(panel.Find("WinChipsItem(Clone)"), "Amount"));

        summary.AddReward(Cards("ccard", "TheBlade", "HoundsPack"));
        Transform cards = panel.Find("Cards(Clone)");
        Transform container = cards.Find("Container");
        Assert.Equal(2, ActiveChildren(container));
        // Each card icon takes its rarity's colour.
        Assert.Equal(CardDisplayUtil.GetRarityColor(Rarity.Common), container.GetChild(0).GetComponent<Image>().color);

        // 7 px too wide: the card gaps close up first.
        summary.AddReward(Cards("rcard", "ConnyAndHyde"));
        Assert.Equal(-2f, container.GetComponent<HorizontalLayoutGroup>().spacing, 3);
        // Too wide for gaps alone: every rarity merges into one row of the three rarest icons.
        summary.AddReward(Cards("ecard", "AirStrike", "JohnyTheFlame"));
        Assert.Equal(1, panel.Cast<Transform>().Count(c => c.name == "Cards(Clone)" && c.gameObject.activeSelf));
        // The merged row shows the total card count: 2 + 1 + 2 = 5.
        Assert.Equal("5", AchievementTests.Text(cards, "Amount"));
        Assert.Equal(3, ActiveChildren(container));
        Rarity[] shown = { Rarity.Epic, Rarity.Rare, Rarity.Common };
        // The colours are sorted before comparing, so only the set of rarities matters, not their
        // order.
        Assert.Equal(shown.Select(CardDisplayUtil.GetRarityColor).OrderBy(c => c.r + c.g + c.b), container.Cast<Transform>()
            .Where(c => c.gameObject.activeSelf).Select(c => c.GetComponent<Image>().color).OrderBy(c => c.r + c.g + c.b));
        // Then only the safes can close up, down to full overlap.
        summary.AddReward(new LineReward(1, -1, "rsafe", 6, 1));
        Transform safes = panel.Find("Safes/Container");
        Assert.Equal(6, ActiveChildren(safes));
        // At a spacing of -60, the six safe icons overlap fully.
        Assert.Equal(-60f, safes.GetComponent<HorizontalLayoutGroup>().spacing);

        player.gf.godfatherId = "gf1";
        // The godfather's reputation, 500, is read from the network's player states to set the
        // cash bonus.
        GameContext.Instance.Network.playerStates["gf1"] = new JSONObject("{\"reputation\":500}");
        // The rush hides the icons first and reveals them on later ticks.
        summary.LaunchRushAnimation();
        Assert.False(cash.Find("Icon").gameObject.activeSelf);
        Assert.False(safes.GetChild(5).gameObject.activeSelf);
        Engine.Tick(0.04f);
        Assert.True(cash.Find("Icon").gameObject.activeSelf);
        // The cash amount stays hidden while its icon is shown.
        Assert.False(cash.Find("Amount").gameObject.activeSelf);
        SlotsGodfatherBonus bonus = cash.GetComponent<SlotsGodfatherBonus>();
        Assert.False(bonus.hasGodfatherBonus);
        Engine.Tick(0.5f);
        Assert.True(safes.GetChild(5).gameObject.activeSelf);
        Assert.True(bonus.hasGodfatherBonus);
        // Half a second later the last safe is shown, and the cash item carries the bonus for
        // reputation 500.
        Assert.Equal(player.gf.GetCashMultiplierFromRep(500), bonus.godfatherBonus);
        Assert.Same(cash.Find("Amount").GetComponent<Text>(), cash.GetComponent<SlotsGodfatherTax>().amountText);
        Assert.True(cash.GetComponent<Animator>().enabled);

        summary.Clear();
        // Clear deactivates the items instead of destroying them, so adding again reuses the same
        // objects.
        Assert.Equal(0, ActiveChildren(panel));
        int objects = panel.childCount;
        summary.AddReward(new LineReward(1, -1, "cash", 10, 1));
        Assert.Equal(objects, panel.childCount);
        Assert.True(cash.gameObject.activeSelf);
        Assert.Equal("10", AchievementTests.Text(cash, "Amount"));

        // The next spins: the safes' spacing is back, an unknown currency clears, no pooled card is handed out twice.
        summary.AddReward(Cards("ccard", "TheBlade"));
        summary.AddReward(new LineReward(1, -1, "rsafe", 1, 1));
        // With one safe, the spacing is 5 again.
        Assert.Equal(5f, safes.GetComponent<HorizontalLayoutGroup>().spacing);
        LineReward other = new LineReward(1, -1, "cash", 1, 1);
        other.rewardType = SlotsRewardProvider.RewardType.None;
        summary.AddReward(other);
        summary.Clear();
        summary.AddReward(Cards("ccard", "TheBlade", "HoundsPack", "ConnyAndHyde", "AirStrike", "JohnyTheFlame"));
        // Five different cards after Clear show five icons.
        Assert.Equal(5, ActiveChildren(container));
    }

    [Fact]
    public void SwitchTriggerSwitchesTheFiveReelMachine()
    {
        // The window is opened through the WindowController of a fresh scene.
        LeaderboardTests.NewScene();
        WindowController.main.Show(WindowType.Slots);
        Engine.Tick(0.1f);
        Transform slots = Canvas().Find("Slots");
        for (int press = 1; press <= 4; press++)
        {
            slots.Find("SwitchType").GetComponent<Button>().onClick.Invoke();
            // Each press flips which of the two machine types is active: odd presses show the
            // second and even presses the first.
            Assert.Equal(new[] { press % 2 == 0, press % 2 == 1 }, slots.Find("Types").Cast<Transform>().Select(t => t.gameObject.activeSelf));
        }
    }
}

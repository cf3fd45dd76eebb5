/*
 * Tests card upgrade tables, safe drop tables and prices, time formatting, tutorial safes, the
 * data inspector, card upgrades and saving the player's state. UpgradeUtils and SafeUtils keep
 * parsed tables in static state. Tests that add config rows therefore restore them in finally
 * blocks, by clearing the rows and reparsing or by writing the old price back, so later tests see
 * the file-based data. Fresh resets the engine and PlayerPrefs before a test reads
 * GameContext.Instance.Player.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StateTests
{
    /// <summary>
    /// Clearing PlayerPrefs as well as the engine keeps the player from loading a state saved by an
    /// earlier test.
    /// </summary>
    static Player Fresh() {
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        return GameContext.Instance.Player;
    }

    [Fact]
    public void UpgradeTableFromFileAndConfigRows() {
        Fresh();
        UpgradeUtils.ParseUpgradeTable();
        // The tables parsed from the file hold five rarities. Common goes up to level 10 and
        // Unique up to level 3.
        Assert.Equal(5, UpgradeUtils.UpgradeTables.Count);
        Assert.Equal(10, UpgradeUtils.UpgradeTables[Rarity.Common].Keys.Max());
        Assert.Equal(3, UpgradeUtils.UpgradeTables[Rarity.Unique].Keys.Max());
        Card card = new Card("x", GameContext.Instance.Player.cards["TheBlade"].data);
        // A fresh TheBlade card reports 2 and its level-2 upgrade costs 5 cash. At level 10 it
        // reports 0 and has no next level.
        Assert.Equal(2, card.GetUpgCount());
        Assert.Equal(5, card.GetUpgrade(2).reqCash);
        card.level = 10;
        Assert.Equal(0, card.GetUpgCount());
        Assert.False(card.HasNextLevel());

        JSONObject rows = GameContext.Instance.Config.GetCardUpgradeConfig();
        // Config values are strings. Once this common level-2 row exists, the parse keeps only one
        // rarity table, and the row's cash 9 and xp 7 replace the file values.
        rows.Add(new JSONObject("{\"type\":\"common\",\"level\":\"2\",\"xp\":\"7\",\"cash\":\"9\",\"cards\":\"3\"}"));
        try {
            UpgradeUtils.ParseUpgradeTable();
            card.level = 1;
            Assert.Equal(3, card.GetUpgCount());
            Assert.Equal(9, card.GetUpgrade(2).reqCash);
            Assert.Equal(7, card.GetUpgrade(2).xpReward);
            Assert.Single(UpgradeUtils.UpgradeTables);
        } finally {
            // Clearing the rows and reparsing brings back the file-based tables.
            rows.list.Clear();
            UpgradeUtils.ParseUpgradeTable();
        }
    }

    [Fact]
    public void SafeTablesPricesGoldCardsAndRolls() {
        Fresh();
        SafeUtils.ParseDropTable();
        Assert.Equal(6, SafeUtils.DropTables.Count);
        JSONObject prices = GameContext.Instance.Config.GetSafePricesConfig();
        // A price row for city 1 and tsafe overrides the Titanium price. The finally block writes
        // 64 straight back into Prices rather than refilling.
        prices.Add(new JSONObject("{\"city\":\"1\",\"type\":\"tsafe\",\"price\":\"70\"}"));
        try {
            SafeUtils.FillPrices();
            Assert.Equal(70, SafeUtils.GetSafePrice(Safe.Type.Titanium, 1));
        } finally {
            prices.list.Clear();
            SafeUtils.Prices[1][Safe.Type.Titanium] = 64;
        }
        // Golden at city 99 costs 830, and Regular at city 0 costs 0.
        Assert.Equal(830, SafeUtils.GetSafePrice(Safe.Type.Golden, 99));
        Assert.Equal(0, SafeUtils.GetSafePrice(Safe.Type.Regular, 0));

        Assert.Equal("20 - 25", SafeUtils.GetGoldRangeString(Safe.Type.Regular, 0));
        // Regular at city 7 holds between 32 and 40 gold, as the pair (min, max).
        Assert.Equal(new KeyValuePair<int, int>(32, 40), SafeUtils.GetMinMaxGoldInSafe(Safe.Type.Regular, 7));
        Assert.Equal(8, SafeUtils.GetNumCardsInContentList(Safe.Type.Regular, 1));

        Dictionary<Rarity, int> min = SafeUtils.GetMinimumCards(Safe.Type.Regular, 0);
        Assert.Equal(4, min[Rarity.Common]);
        Assert.Equal(1, min[Rarity.Rare]);
        Assert.Equal(0, min[Rarity.Epic]);

        // chances are made cumulative from the end: [0.9, 0.1] -> [1.0, 0.1]
        List<SafeUtils.SafeContentList> content = SafeUtils.DropTables[Safe.Type.Regular][0].content;
        Assert.Equal(1f, content[0].chance, 3);
        Assert.Equal(0.1f, content[1].chance, 3);
        // A fixed seed makes the 1000 rolls repeat. The second list's 0.1 chance should give about
        // 100 hits, and 50 to 150 allows for spread.
        Random.InitState(5);
        int rare = Enumerable.Range(0, 1000).Count(i => SafeUtils.RollContentList(content) == content[1]);
        Assert.InRange(rare, 50, 150);
        // the null chance of Skull city 1 reads as 1
        Assert.Equal(1f, SafeUtils.DropTables[Safe.Type.Skull][1].content[0].list[2].chance);

        // A content entry of two legendary cards with chance 1 at city 1 rolls two VinnyTheBat.
        Assert.Equal(new KeyValuePair<string, int>("VinnyTheBat", 2),
            SafeUtils.RollSafeContent(new SafeUtils.SafeContent(2, Rarity.Legendary, 1f), 1));
        string common = SafeUtils.GetRandomCardTypeFromRarity(Rarity.Common, 0);
        Assert.Contains(common, new[] { "TheBlade", "TonyTheShotgun", "HoundsPack" });

        // Over 2000 draws Skull never appears, and Regular, Reinforced and Titanium come out in
        // falling order of frequency.
        List<Safe.Type> types = Enumerable.Range(0, 2000).Select(i => SafeUtils.GetRandomSafeType()).ToList();
        Assert.DoesNotContain(Safe.Type.Skull, types);
        Assert.True(types.Count(t => t == Safe.Type.Regular) > types.Count(t => t == Safe.Type.Reinforced));
        Assert.True(types.Count(t => t == Safe.Type.Reinforced) > types.Count(t => t == Safe.Type.Titanium));
    }

    [Fact]
    public void DropTableFromConfigRowsSortsByChance() {
        Fresh();
        JSONObject rows = GameContext.Instance.Config.GetSafeContentConfig();
        rows.Add(new JSONObject("{\"type\":\"rsafe\",\"city\":\"0\",\"chance\":\"0.2\",\"list\":\"[3, common][1, Rare, 0.5]\"}"));
        rows.Add(new JSONObject("{\"type\":\"rsafe\",\"city\":\"0\",\"chance\":\"0.8\",\"list\":\"[5, common]\"}"));
        // The xsafe row gives no table of its own, as Single shows after the parse.
        rows.Add(new JSONObject("{\"type\":\"xsafe\",\"city\":\"0\",\"chance\":\"1\",\"list\":\"[1, common]\"}"));
        try {
            SafeUtils.ParseDropTable();
            Assert.Single(SafeUtils.DropTables);
            List<SafeUtils.SafeContentList> content = SafeUtils.DropTables[Safe.Type.Regular][0].content;
            // Lists are sorted by chance, so the 0.8 row comes first and becomes 1.0 once the
            // chances are made cumulative. The 0.2 row follows with its 0.2 unchanged.
            Assert.Equal(1f, content[0].chance, 3);
            Assert.Equal(5, SafeUtils.GetNumCardsInContentList(content[0]));
            Assert.Equal(0.2f, content[1].chance, 3);
            // "[1, Rare, 0.5]" is parsed as a count, a rarity and a chance.
            Assert.Equal(new SafeUtils.SafeContent(1, Rarity.Rare, 0.5f), content[1].list[1]);
        } finally {
            rows.list.Clear();
            SafeUtils.ParseDropTable();
        }
    }

    [Fact]
    public void TimeStrings() {
        // 3725 s is 1 h 2 min 5 s. Below one hour the hours field is dropped, so 125 s gives
        // "02:05".
        Assert.Equal("01:02:05", SafeUtils.GetPrettyTime(3725));
        Assert.Equal("02:05", SafeUtils.GetPrettyTime(125));
        // Only the largest whole unit is kept: 90000 s is 25 h, so it shows as "1d".
        Assert.Equal("1d", SafeUtils.GetHighestFormattedTime(90000));
        Assert.Equal("2h", SafeUtils.GetHighestFormattedTime(7200));
        Assert.Equal("2m", SafeUtils.GetHighestFormattedTime(125));
        Assert.Equal("5s", SafeUtils.GetHighestFormattedTime(5));
        Assert.Equal("1h 02m 05s", SafeUtils.GetFormattedTime(3725));
    }

    [Fact]
    public void TutorialSafeOpensTimesAndRoundTrips() {
        Player player = Fresh();
        int strikes = player.cards["AirStrike"].count;
        int flames = player.cards["JohnyTheFlame"].count;
        int cash = player.cash;
        // Opening the battle-1 tutorial safe adds two AirStrike and one JohnyTheFlame, unlocks
        // AirStrike, and adds its 20 to 25 gold to cash.
        Dictionary<string, int> won = new TutorialSafe(Safe.Status.Locked, 1).Open();
        Assert.Equal(strikes + 2, player.cards["AirStrike"].count);
        Assert.Equal(flames + 1, player.cards["JohnyTheFlame"].count);
        Assert.True(player.cards["AirStrike"].unlocked);
        Assert.InRange(won["Gold"], 20, 25);
        Assert.Equal(cash + won["Gold"], player.cash);

        TutorialSafe safe = new TutorialSafe(Safe.Status.Locked, 2);
        // A locked safe has no remaining time.
        Assert.Equal(0, safe.GetRemainingUnlockTime());
        safe.status = Safe.Status.Unlocking;
        safe.startTime = GameContext.Instance.Time + 100;
        // With startTime 100 s ahead, the remaining time reads 99 or 100, allowing for the clock
        // moving during the call.
        Assert.InRange(safe.GetRemainingUnlockTime(), 99, 100);
        Assert.Equal(8, SafeUtils.GetNumCardsInContentList(safe.GetFirstContentList()));

        // The safe is serialized to text and parsed back, so the round trip goes through its
        // string form.
        TutorialSafe copy = new TutorialSafe(new JSONObject(safe.Serialize().ToString()));
        Assert.Equal(2, copy.tutorialBattle);
        Assert.Equal(Safe.Status.Unlocking, copy.status);
        Assert.Equal(safe.startTime, copy.startTime);
        Assert.Equal(Safe.Type.Regular, copy.type);
    }

    [Fact]
    public void DataInspectorListsThePlayersCards() {
        Player player = Fresh();
        ViceDataInspector inspector = new GameObject("Inspector").AddComponent<ViceDataInspector>();
        inspector.UpdateCardsList();
        Assert.Same(player, inspector.player);
        // UpdateCardsList fills one entry for each of the player's card ids, nine in all.
        Assert.Equal(player.cards.Keys.OrderBy(k => k), inspector.cards.Select(c => c.id).OrderBy(k => k));
        Assert.Equal(9, inspector.cards.Count);
    }

    [Fact]
    public void CardUpgradePaysCashAndCardsAndGainsTheLevel() {
        Player player = Fresh();
        Card card = player.cards["ConnyAndHyde"];
        card.level = 1;
        card.count = 5;
        player.cash = 60;
        int xp = player.xp;
        Assert.True(card.HasNextLevel());
        Assert.True(card.CanUpgrade(true));
        // From level 1 the upgrade takes 2 of the 5 cards and 50 of the 60 cash, and gives 6 xp.
        card.Upgrade();
        Assert.Equal(2, card.level);
        Assert.Equal(3, card.count);
        Assert.Equal(10, player.cash);
        Assert.Equal(xp + 6, player.xp);
        // 3 of 4 cards; then enough cards but too little cash
        Assert.False(card.CanUpgrade(false));
        card.count = 4;
        Assert.True(card.CanUpgrade(false));
        // Passing true also checks cash, and 10 left is too little. Passing false checks only
        // cards.
        Assert.False(card.CanUpgrade(true));
        // Level 8 has no upgrade to level 9, so even 1000 cards cannot upgrade it.
        card.level = 8;
        card.count = 1000;
        Assert.False(card.CanUpgrade(false));
        Assert.Null(card.GetUpgrade(9));
        // These fields belong to GameContext's player, so the card and cash are set back before
        // the next test.
        card.level = 1;
        card.count = 0;
        player.cash = 100;
    }

    [Fact]
    public void SavedStateIsWhereANewContextStarts() {
        Fresh();
        // A separate Player is filled and saved. Since PlayerPrefs was cleared, the new
        // GameContext can only load this save.
        Player player = new Player();
        player.cash = 777;
        player.cards["TheBlade"].level = 3;
        player.cards["TheBlade"].count = 7;
        player.cards["AirStrike"].unlocked = true;
        player.decks[0, 3] = "AirStrike";
        player.ftue.Add(FtueFlow.FtuePart.Godfather);
        player.safeController.safes.Add(new Safe(Safe.Type.Golden, 1, Safe.Status.Locked));
        player.safeController.safes.Add(new TutorialSafe(Safe.Status.Locked, 1));
        player.SaveState();

        Player loaded = new GameContext().Player;
        Assert.NotSame(player, loaded);
        Assert.Equal(777, loaded.cash);
        Assert.Equal(3, loaded.cards["TheBlade"].level);
        Assert.Equal(7, loaded.cards["TheBlade"].count);
        Assert.Equal(player.cards.Values.Select(c => c.unlocked), loaded.cards.Values.Select(c => c.unlocked));
        Assert.Equal("AirStrike", loaded.decks[0, 3]);
        Assert.Contains(FtueFlow.FtuePart.Godfather, loaded.ftue);
        Assert.Equal(Safe.Type.Golden, loaded.safeController.safes[0].type);
        Assert.Equal(1, ((TutorialSafe)loaded.safeController.safes[1]).tutorialBattle);
        Assert.NotNull(loaded.achievements);
    }
}

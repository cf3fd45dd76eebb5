/*
 * Tests the leaderboard, squad and goon ranking popups, several small screens and popup stacking
 * against an in-memory BackendServer. NewScene resets the engine and preferences, makes "me" the
 * local user and pins the server clock to Now. That way each period tab counts wins against a
 * fixed instant. Tests then add players, squads or goons to the server, open a popup through a
 * button or PopupController, click its tabs and read each shown row back as "name rank value"
 * through Rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests
{
    /// <summary>
    /// A fixed Unix time handed to the server, so the week and month tabs always select the same
    /// wins.
    /// </summary>
    static readonly int Now = (int)new DateTimeOffset(2026, 12, 16, 12, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();   // a Wednesday

    /// <summary>
    /// Noon UTC of day n in the month that Now falls in. Day(16) equals Now and Day(1) is that
    /// month's first day. Day(-10) lands 11 days before Day(1), in the previous month.
    /// </summary>
    static int Day(int day)
    {
        return (int)new DateTimeOffset(2026, 12, 1, 12, 0, 0, TimeSpan.Zero).AddDays(day - 1).ToUnixTimeSeconds();
    }

    /// <summary>
    /// The "userid" preference marks the server's "me" player as the local one, which decides the
    /// own-row element and friend lookups. The Canvas carries UI, PopupController and
    /// WindowController so popups, windows and messages have a host.
    /// </summary>
    internal static BackendServer NewScene()
    {
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("userid", "me");
        GameContext.Instance.Player.name = "Me";
        BackendServer.main = new BackendServer { time = Now };
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<UI>();
        canvas.AddComponent<PopupController>();
        canvas.AddComponent<WindowController>();
        return BackendServer.main;
    }

    static Transform Popup(PopupType type)
    {
        return PopupController.main.GetFirstPopup(type).transform;
    }

    static void Click(Transform root, string name)
    {
        root.FindDeepChild(name).GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// Expects a Text component on the found child; a missing child or component makes the call
    /// throw.
    /// </summary>
    internal static string Label(Transform root, string name)
    {
        return root.FindDeepChild(name).GetComponent<Text>().text;
    }

    // "name rank rep" of each shown row, top to bottom
    static string Rows(Transform popup)
    {
        // Only active rows count, so pooled rows that are hidden never appear in the joined
        // string.
        return string.Join(", ", popup.FindDeepChild("Content").Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => Label(t, "NameText") + " " + Label(t, "PlacementText") + " " + Label(t, "ReputationText")));
    }

    /// <summary>
    /// Creates a Button with a T component beside it under the Canvas. Each test ticks once before
    /// clicking it.
    /// </summary>
    static GameObject AddButton<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(GameObject.Find("Canvas").transform, false);
        go.AddComponent<Button>();
        go.AddComponent<T>();
        return go;
    }

    [Fact]
    public void LeaderboardsShowWorldFriendsLocalAndProfile()
    {
        BackendServer server = NewScene();
        // The local player has one friend, f1, so the Friends tab shows just Me and Fred.
        server.AddPlayer("me", "Me", 1500, 10, 5).friends.Add("f1");
        server.AddPlayer("a", "Alice", 2000, 30, 9).city = "Rome";
        server.players["a"].country = "IT";
        server.AddPlayer("b", "Bob", 1800, 20, 7).city = "Milan";
        server.players["b"].country = "IT";
        server.AddPlayer("f1", "Fred", 1000, 3, 2).country = "FR";
        server.places.Add(new BackendServer.Place { country = "IT", city = "Rome", latitude = 41.9f, longitude = 12.5f });
        server.places.Add(new BackendServer.Place { country = "IT", city = "Milan", latitude = 45.5f, longitude = 9.2f });

        GameObject button = AddButton<LeaderboardButton>("LeaderboardButton");
        Engine.Tick(0.1f);
        button.GetComponent<Button>().onClick.Invoke();

        Transform popup = Popup(PopupType.Leaderboards);
        Assert.True(popup.gameObject.activeSelf);
        // The world list ranks by reputation. The own row repeats the local player's rank, 3, and
        // loading the list copies the local wins, 10, into the Player.
        Assert.Equal("Alice 1 2000, Bob 2 1800, Me 3 1500, Fred 4 1000", Rows(popup));
        Transform mine = popup.FindDeepChild("MyLeaderboardElement");
        Assert.True(mine.gameObject.activeSelf);
        Assert.Equal("3", Label(mine, "PlacementText"));
        Assert.Equal(10, GameContext.Instance.Player.wins);

        Click(popup, "Friends");
        Assert.Equal("Me 1 1500, Fred 2 1000", Rows(popup));
        Assert.True(popup.FindDeepChild("InviteBtn").gameObject.activeSelf);
        Assert.False(mine.gameObject.activeSelf);

        // With location disabled, the Country tab shows an error and no rows, and it must not
        // leave the spinner running.
        Input.location.isEnabledByUser = false;
        Click(popup, "Country");
        Assert.Equal("Unable to find your location!", GameContext.Instance.ui.LastMessage);
        Assert.Equal("", Rows(popup));
        Assert.False(popup.FindDeepChild("Spinner").gameObject.activeSelf);

        Input.location.isEnabledByUser = true;
        // This point is nearest Rome, so City lists Alice and the local player. Country is then IT
        // and adds Bob but not Fred (FR). The latitude is stored as lastLocation.x.
        Input.location.lastData = new LocationInfo { latitude = 41.8f, longitude = 12.4f };
        Click(popup, "City");
        Engine.Tick(0.1f);
        Assert.Equal("Alice 1 2000, Me 2 1500", Rows(popup));
        Click(popup, "Country");
        Assert.Equal("Alice 1 2000, Bob 2 1800, Me 3 1500", Rows(popup));
        Assert.Equal(41.8f, GameContext.Instance.Player.lastLocation.x);

        // Clicking a row opens that player's profile with name, level and reputation.
        popup.FindDeepChild("Content").GetChild(0).GetComponent<Button>().onClick.Invoke();
        Transform profile = Popup(PopupType.Profile);
        Assert.True(profile.gameObject.activeSelf);
        Assert.Equal("Alice", Label(profile, "NameText"));
        Assert.Equal("9", Label(profile, "LevelText"));
        Assert.Equal("2000", Label(profile, "ReputationText"));
        Input.location.isEnabledByUser = false;
    }

    static void AddSquads(BackendServer server)
    {
        server.AddPlayer("me", "Me", 1500);
        server.AddPlayer("a", "Alice", 2000);
        server.AddPlayer("b", "Bob", 1800);
        // Wins per period, counted against Now. Day(-10) falls outside both tabs, and Day(2) and
        // Day(3) fall in the month but outside the week. So Bob has 3 for the month and 1 for the
        // week, Me has 2 for both, and Alice has 0.
        server.squads.Add(new BackendServer.Squad { userid = "a", reputation = 500, cash = 50, wins = { Day(-10) } });
        server.squads.Add(new BackendServer.Squad { userid = "b", reputation = 100, cash = 10, wins = { Day(2), Day(3), Day(15) } });
        server.squads.Add(new BackendServer.Squad { userid = "me", reputation = 300, cash = 30, wins = { Day(-10), Day(15), Day(16) } });
    }

    [Fact]
    public void SquadLeaderboardTabsQueryTheirPeriods()
    {
        BackendServer server = NewScene();
        AddSquads(server);
        GameObject button = AddButton<ChangePopupButton>("SquadButton");
        button.GetComponent<ChangePopupButton>().onClickShow = PopupType.SquadLeaderboard;
        Engine.Tick(0.1f);
        button.GetComponent<Button>().onClick.Invoke();

        Transform popup = Popup(PopupType.SquadLeaderboard);
        // The default tab ranks squads by reputation, and the own row also shows squad cash, 30.
        Assert.Equal("Alice 1 500, Me 2 300, Bob 3 100", Rows(popup));
        Assert.Equal("Rep", Label(popup, "CategoryTitles/Reputation"));
        Assert.Equal("30", Label(popup.FindDeepChild("MyLeaderboardElement"), "CashText"));

        Click(popup, "Month");
        // The month tab switches the value to wins: the column title becomes "Wins", rows hide the
        // reputation icon, and the local Player's wins become Bob's 3.
        Assert.Equal("Bob 1 3, Me 2 2, Alice 3 0", Rows(popup));
        Assert.Equal(3, GameContext.Instance.Player.wins);
        Assert.Equal("Wins", Label(popup, "CategoryTitles/Reputation"));
        Assert.False(popup.FindDeepChild("Content").GetChild(0).FindDeepChild("ReputationIcon").gameObject.activeSelf);

        Click(popup, "Week");
        Assert.Equal("Me 1 2, Bob 2 1, Alice 3 0", Rows(popup));
    }

    [Fact]
    public void GoonLeaderboardShowsMonthAndWeekWithOwnRow()
    {
        BackendServer server = NewScene();
        server.AddPlayer("me", "Me", 1500);
        server.AddPlayer("g1", "Gina", 900);
        server.AddPlayer("g2", "Gus", 800);
        // Gina's wins are all early in the month: 3 on the month tab and 0 on the week tab. Gus
        // and Me keep 1 and 2 on both.
        server.goons.Add(new BackendServer.Goon { userid = "g1", squad = "a", cash = 7, wins = { Day(2), Day(3), Day(4) } });
        server.goons.Add(new BackendServer.Goon { userid = "g2", squad = "a", cash = 5, wins = { Day(16) } });
        server.goons.Add(new BackendServer.Goon { userid = "me", squad = "a", cash = 3, wins = { Day(15), Day(16) } });

        PopupController.main.Show(PopupType.GoonLeaderboard);
        Transform popup = Popup(PopupType.GoonLeaderboard);
        Assert.Equal("Gina 1 3, Me 2 2, Gus 3 1", Rows(popup));
        Transform mine = popup.FindDeepChild("MyLeaderboardElement");
        Assert.True(mine.gameObject.activeSelf);
        Assert.Equal("2", Label(mine, "PlacementText"));

        // The own-row element is reused and its rank follows the tab: 2 for the month, 1 for the
        // week.
        Click(popup, "Week");
        Assert.Equal("Me 1 2, Gus 2 1, Gina 3 0", Rows(popup));
        Assert.Equal("1", Label(mine, "PlacementText"));
    }

    [Fact]
    public void SmallScreensOpenTheirTargets()
    {
        BackendServer server = NewScene();
        server.AddPlayer("me", "Me", 1500);
        server.AddPlayer("z", "Zed", 900, 4, 4);
        server.searching.Add("me");

        // Each window button must leave exactly one window under the Canvas, named after its
        // WindowType.
        foreach (WindowType type in Enum.GetValues(typeof(WindowType)))
        {
            GameObject windowButton = AddButton<ChangeWindowButton>(type + "Button");
            windowButton.GetComponent<ChangeWindowButton>().onClickShow = type;
            Engine.Tick(0.1f);
            windowButton.GetComponent<Button>().onClick.Invoke();
            Assert.All(Enum.GetNames(typeof(WindowType)), n => Assert.Equal(n == type.ToString(), GameObject.Find("Canvas/" + n) != null));
        }

        Transform canvas = GameObject.Find("Canvas").transform;
        SearchResult result = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/SearchResult"), canvas, false).GetComponent<SearchResult>();
        // A result with a gfid shows the godfather icon. With UpdateInfo(1) its background image
        // stays disabled, and clicking it opens Zed's profile.
        result.ParseJson(new JSONObject("{\"name\":\"Zed\",\"level\":4,\"reputation\":900,\"userid\":\"z\",\"gfid\":\"a\"}"));
        result.UpdateInfo(1);
        Assert.Equal("Zed", Label(result.transform, "NameText"));
        Assert.Equal("4", Label(result.transform, "XpText"));
        Assert.True(result.transform.FindDeepChild("GodfatherIcon").gameObject.activeSelf);
        Assert.False(result.transform.Find("BG").GetComponent<Image>().enabled);
        result.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Zed", Label(Popup(PopupType.Profile), "NameText"));

        new GameObject("Recorder").AddComponent<RecordingController>();
        // The record panel follows deviceSupportsRecording only when the popup is enabled, so the
        // flag is set before each SetActive.
        RecordingController.deviceSupportsRecording = false;
        GameObject searching = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Popups/SearchingForMatch"), canvas, false);
        Assert.False(searching.transform.Find("RecordPanel").gameObject.activeSelf);
        searching.SetActive(false);
        RecordingController.deviceSupportsRecording = true;
        searching.SetActive(true);
        Assert.True(searching.transform.Find("RecordPanel").gameObject.activeSelf);
        RecordingController.deviceSupportsRecording = false;
        GameContext.Instance.ui.searchingForMatchPopup = searching;
        // Cancelling removes the local user from the server's search queue, plays the Exit state
        // and hides the panel. After half a second the popup is inactive and the Menu window is
        // back under the Canvas.
        Click(searching.transform, "CancelBtn");
        Assert.Empty(server.searching);
        Assert.True(searching.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Exit"));
        Assert.False(searching.transform.Find("RecordPanel").gameObject.activeSelf);
        Engine.Tick(0.5f);
        Assert.False(searching.activeSelf);
        Assert.NotNull(GameObject.Find("Canvas/Menu"));

        SliderLabel slider = new GameObject("Slider").AddComponent<SliderLabel>();
        slider.label = slider.gameObject.AddComponent<Text>();
        slider.onValueChanged = new SliderRangeEvent();
        List<string> reported = new List<string>();
        slider.onValueChanged.AddListener((min, max) => reported.Add(min + "-" + max + " " + slider.label.text));
        // Values are scaled by stepMultiplier: 3 gives 30. Value 0 reports 0-0 with the label
        // "All". In range mode the same 3 reports 20-30 and labels it as a span.
        slider.stepMultiplier = 10;
        slider.OnValueChanged(0);
        slider.OnValueChanged(3);
        slider.isRange = true;
        slider.OnValueChanged(3);
        Assert.Equal(new[] { "0-0 All", "30-30 30", "20-30 20-30" }, reported);
    }

    [Fact]
    public void ReopenedLeaderboardAsksAgainAndPopClosesOnlyTheTop()
    {
        BackendServer server = NewScene();
        server.AddPlayer("me", "Me", 1500);
        PopupController.main.Show(PopupType.Leaderboards);
        Transform popup = Popup(PopupType.Leaderboards);
        Assert.Equal("Me 1 1500", Rows(popup));

        // Pop hides only the most recently shown popup, the profile, and leaves the leaderboard
        // open under it.
        PopupController.main.Show(PopupType.Profile);
        PopupController.main.Pop();
        Assert.False(Popup(PopupType.Profile).gameObject.activeSelf);
        Assert.True(popup.gameObject.activeSelf);

        // After a second Pop, showing the same popup again queries the server again, so Alice,
        // added while it was closed, appears in the reused rows.
        PopupController.main.Pop();
        server.AddPlayer("a", "Alice", 2000);
        PopupController.main.Show(PopupType.Leaderboards);
        Assert.Equal("Alice 1 2000, Me 2 1500", Rows(popup));
    }

    [Fact]
    public void OwnRowBelowTheLimitStaysOutOfTheList()
    {
        BackendServer server = NewScene();
        // 250 players rank above the local player, whose 100 reputation places them 251st.
        for (int i = 0; i < 250; i++)
            server.AddPlayer("p" + i, "P" + i, 3000 - i);
        server.AddPlayer("me", "Me", 100);

        PopupController.main.Show(PopupType.Leaderboards);
        Transform popup = Popup(PopupType.Leaderboards);
        // The list stops at 200 rows, so the own rank appears only in MyLeaderboardElement.
        Assert.Equal(200, popup.FindDeepChild("Content").Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Assert.DoesNotContain("Me", Rows(popup));
        Assert.Equal("251", Label(popup.FindDeepChild("MyLeaderboardElement"), "PlacementText"));
    }
}

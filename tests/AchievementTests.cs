/*
 * Checks achievements, their popups and Google Play reporting in a fresh scene. Fresh clears the
 * engine and PlayerPrefs, drops the GameContext, ViceAchievements and ViceSocial singletons,
 * parses the upgrade and drop tables and adds a Canvas. Tests then record progress, find
 * AchievementPopup objects in the scene and read PlayGamesPlatform's static scores and progress.
 * Resetting singletons without clearing PlayerPrefs stands for a new session that loads what was
 * saved.
 */
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AchievementTests
{
    /// <summary>
    /// Nulls Singleton&lt;T&gt;'s private static instance field by reflection, so the next Instance
    /// access builds a new T. If the field is not found, GetField gives null and SetValue throws.
    /// </summary>
    internal static void Reset<T>() where T : class, new()
    {
        typeof(Singleton<T>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    // A new scene with a Canvas, a new player and new achievements.
    internal static Player Fresh()
    {
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        Reset<GameContext>();
        Reset<ViceAchievements>();
        Reset<ViceSocial>();
        UpgradeUtils.ParseUpgradeTable();
        SafeUtils.ParseDropTable();
        // Popups are parented to this object, which the first test checks by the name Canvas.
        new GameObject("Canvas").AddComponent<RectTransform>();
        return GameContext.Instance.Player;
    }

    internal static string Text(Transform t, string child)
    {
        return t.FindDeepChild(child).GetComponent<Text>().text;
    }

    static void Spins(int n)
    {
        for (int i = 0; i < n; i++)
        {
            ViceAchievements.Instance.RecordProgress(ViceAchievements.Type.SlotsSpin, new CountProgressValue(1));
        }
    }

    [Fact]
    public void ReportsCompleteTiersPopupPaysAndStateSurvivesSaveAndLoad()
    {
        Player player = Fresh();
        // The first tier needs 5 spins: four show no popup, and the fifth opens one with one white
        // skull.
        Spins(4);
        Assert.Empty(Object.FindObjectsOfType<AchievementPopup>());
        Spins(1);
        AchievementPopup popup = Object.FindObjectOfType<AchievementPopup>();
        Transform t = popup.transform;
        Assert.Equal("Canvas", t.parent.name);
        Assert.Equal("Capo", Text(t, "Title"));
        Assert.Equal("Spin any slots 5 times", Text(t, "Description"));
        Assert.Equal("achievement_capo", t.Find("Icon").GetComponent<Image>().sprite.name);
        Assert.Equal("50", Text(t, "Chips"));
        Assert.Equal("5", Text(t, "XP"));
        Assert.Equal("Capo_0", popup.achievementId);
        Assert.Equal(Color.white, t.Find("Skull1").GetComponent<Image>().color);
        Assert.NotEqual(Color.white, t.Find("Skull2").GetComponent<Image>().color);

        // Rewards are paid on close: chips and xp read 50 and 5 only after the button and one tick
        // have removed the popup.
        t.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
        Engine.Tick(0.1f);
        Assert.Null(Object.FindObjectOfType<AchievementPopup>());
        Assert.Equal(50, player.chips);
        Assert.Equal(5, player.xp);

        // OnClose saved the player; a new session loads the achievements with it.
        Reset<GameContext>();
        Reset<ViceAchievements>();
        Assert.Equal(50, GameContext.Instance.Player.chips);
        // The 5 saved spins plus 20 more reach the 25 tier. Serialize then shows 2 skulls and a
        // count of 25 in entry 2 of the progress array.
        Spins(19);
        Assert.Empty(Object.FindObjectsOfType<AchievementPopup>());
        Spins(1);
        t = Object.FindObjectOfType<AchievementPopup>().transform;
        Assert.Equal("Spin any slots 25 times", Text(t, "Description"));
        Assert.Equal(Color.white, t.Find("Skull2").GetComponent<Image>().color);
        Assert.NotEqual(Color.white, t.Find("Skull3").GetComponent<Image>().color);
        JSONObject state = ViceAchievements.Instance.Serialize()["Capo"];
        Assert.Equal(2, (int)state["skulls"].n);
        Assert.Equal(25, (int)state["progress"][2]["count"].n);
    }

    [Fact]
    public void SignInHandsIdToBackEndAndScoresAreReported()
    {
        Player player = Fresh();
        // PlayGamesPlatform keeps these tables in static fields that outlive a test, which is also
        // why signInSucceeds is set back in finally.
        PlayGamesPlatform.scores.Clear();
        PlayGamesPlatform.progress.Clear();
        ViceSocial social = Singleton<ViceSocial>.Instance;
        // A win recorded before Init reaches no leaderboard.
        social.RecordWin();
        Assert.Empty(PlayGamesPlatform.scores);

        social.Init();
        Assert.True(social.isAuthenticated);
        string userid = GameContext.Instance.Network.GetCredentials().userid;
        // Init signs in, and the back end stores the Play account id under the player's userid
        // with the key GP.
        Assert.Equal(PlayGamesPlatform.accountId, BackendServer.main.players[userid].social["GP"]);

        social.RecordWin();
        social.RecordWin();
        social.RecordSpin();
        player.highestRep = 1234;
        social.RecordHighestRating();
        Assert.Equal(2, PlayGamesPlatform.scores["GOOGLE_PLAY_LEADERBOARD_WINS_ID"]);
        Assert.Equal(1, PlayGamesPlatform.scores["GOOGLE_PLAY_LEADERBOARD_SPINS_ID"]);
        Assert.Equal(1234, PlayGamesPlatform.scores["GOOGLE_PLAY_LEADERBOARD_HIGHEST_RATING_ID"]);

        // An achievement report goes on as percent of its last tier (100 spins).
        Spins(10);
        // 10 of 100 spins is reported as 10 percent, checked to 3 decimals.
        Assert.Equal(10.0, PlayGamesPlatform.progress["GOOGLE_PLAY_ACHIEVEMENT_SLOTS_SPIN_ID"], 3);

        Reset<ViceSocial>();
        // With sign-in failing, a new ViceSocial stays signed out, and a spin leaves the spins
        // score at 1.
        PlayGamesPlatform.signInSucceeds = false;
        try
        {
            Singleton<ViceSocial>.Instance.Init();
            Assert.False(Singleton<ViceSocial>.Instance.isAuthenticated);
            Singleton<ViceSocial>.Instance.RecordSpin();
            Assert.Equal(1, PlayGamesPlatform.scores["GOOGLE_PLAY_LEADERBOARD_SPINS_ID"]);
        }
        finally
        {
            PlayGamesPlatform.signInSucceeds = true;
        }
    }

    [Fact]
    public void SettingsLeaderboardButtonSignsInThenOpensLeaderboard()
    {
        Fresh();
        GameObject panel = new GameObject("Social");
        new GameObject("Leaderboard").AddComponent<Button>().transform.SetParent(panel.transform, false);
        panel.AddComponent<SettingsSocialPanel>();
        Button button = panel.transform.Find("Leaderboard").GetComponent<Button>();
        // The count is static and can carry over from other tests, so the checks are against this
        // starting value.
        int shown = PlayGamesPlatform.leaderboardUIShown;

        // The first click only signs in; the leaderboard opens on the second click.
        button.onClick.Invoke();
        Assert.True(Singleton<ViceSocial>.Instance.isAuthenticated);
        Assert.Equal(shown, PlayGamesPlatform.leaderboardUIShown);
        button.onClick.Invoke();
        Assert.Equal(shown + 1, PlayGamesPlatform.leaderboardUIShown);
    }

    [Fact]
    public void StreakCountsOnlyWinsInARowAndOneReportCanCompleteSeveralTiers()
    {
        Fresh();
        // Two wins, a loss, then two wins leave a streak of 2, short of the first tier at 3; the
        // next win reaches it.
        int[] results = { 1, 1, 0, 1, 1 };
        foreach (int win in results)
        {
            ViceAchievements.Instance.RecordProgress(ViceAchievements.Type.WinStreak, new CountProgressValue(win));
        }
        Assert.Empty(Object.FindObjectsOfType<AchievementPopup>());
        ViceAchievements.Instance.RecordProgress(ViceAchievements.Type.WinStreak, new CountProgressValue(1));
        Assert.Equal("Consigliere_0", Object.FindObjectOfType<AchievementPopup>().achievementId);
        // A loss after the tier is complete leaves its recorded count at 3.
        ViceAchievements.Instance.RecordProgress(ViceAchievements.Type.WinStreak, new CountProgressValue(0));
        Assert.Equal(3, (int)ViceAchievements.Instance.Serialize()["Consigliere"]["progress"][0]["count"].n);
        Object.FindObjectOfType<AchievementPopup>().OnClose();
        Engine.Tick(0.1f);

        // 60 gifts at once complete the 10 and 50 tiers; the lower tier's popup stays on top.
        ViceAchievements.Instance.RecordProgress(ViceAchievements.Type.CardGift, new CountProgressValue(60));
        AchievementPopup[] gifts = Object.FindObjectsOfType<AchievementPopup>().Where(p => p.achievementId.StartsWith("Giver")).ToArray();
        Assert.Equal(2, gifts.Length);
        AchievementPopup first = gifts.Single(p => p.tier == 0), second = gifts.Single(p => p.tier == 1);
        // Unity draws later siblings over earlier ones, so tier 0 must have the higher index. Both
        // tiers count, giving 2 skulls.
        Assert.True(first.transform.GetSiblingIndex() > second.transform.GetSiblingIndex());
        Assert.Equal(2, (int)ViceAchievements.Instance.Serialize()["Giver"]["skulls"].n);
    }
}

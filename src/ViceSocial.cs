/*
 * Connects to Google Play Games and reports wins, spins, rating and achievement progress. Init
 * activates the platform and starts sign-in; ProcessAuthentication records the result and, on
 * success, passes the user to the game network. Every reporting call does nothing until sign-in
 * has succeeded.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class ViceSocial : Singleton<ViceSocial>
{
    private IViceSocialIds viceSocialIds = new ViceSocialGooglePlayIds();
    private Network.SocialNetwork network = Network.SocialNetwork.GP;

    public ViceSocial() : base()
    {
        isAuthenticated = false;
    }

    public bool isAuthenticated { get; private set; }

    public void Init()
    {
        PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder()
        .Build();

        PlayGamesPlatform.InitializeInstance(configuration);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate(ProcessAuthentication);
    }

    public void RecordWin()
    {
        if (isAuthenticated && viceSocialIds != null)
        {
            IncreaseLeaderboardScore(viceSocialIds.winsLeaderboard, 1);
        }
    }

    public void RecordSpin()
    {
        if (isAuthenticated && viceSocialIds != null)
        {
           IncreaseLeaderboardScore(viceSocialIds.spinsLeaderboard, 1);
        }
    }

    public void RecordHighestRating()
    {
        if (isAuthenticated && viceSocialIds != null)
        {
            SetLeaderboardScore(viceSocialIds.highestRatingLeaderboard, GameContext.Instance.Player.highestRep);
        }
    }

    public void RecordProgress(ViceAchievements.Type type, float progress)
    {
        if (isAuthenticated && viceSocialIds != null)
        {
            // Progress arrives as a fraction and is reported as a percentage, e.g. 0.5 becomes 50.
            Social.ReportProgress(viceSocialIds.GetAchievementId(type), progress * 100, null);
        }
    }

    public void OnLeaderboardButton()
    {
        if (isAuthenticated)
        {
            Social.ShowLeaderboardUI();
        }
    }

    public void SetLeaderboardScore(string leaderboardId, long score)
    {
        // Debug builds never submit scores, which also covers increments routed through here.
        if (isAuthenticated && !Debug.isDebugBuild)
        {
            Social.ReportScore(score, leaderboardId, null);
        }
    }

    private void ProcessAuthentication(bool success)
    {
        isAuthenticated = success;
        if (success == true)
        {
            // Passes the fixed Google Play network tag along with the user's id and name.
            GameContext.Instance.Network.HandleSocialLogin(Social.localUser.id, Social.localUser.userName, network);
            Debug.Log("Authenticated successfully");
        }
        else
        {
            Debug.Log("Failed to authenticate");
        }
    }

    private void IncreaseLeaderboardScore(string leaderboardId, int score)
    {
        if (isAuthenticated)
        {
            // Loads the player's current score and reports it plus the increment from the
            // callback, e.g. 4 plus 1 reports 5; with no score yet the base is 0.
            var leaderboard = Social.CreateLeaderboard();
            leaderboard.id = leaderboardId;
            leaderboard.LoadScores(success =>
            {
                if (success == true)
                {
                    SetLeaderboardScore(leaderboardId, (leaderboard.localUserScore == null ? 0 : leaderboard.localUserScore.value) + score);
                }
            });
        }
    }

    public void Disconnect()
    {
        // Assumes Init has activated Play Games; otherwise this cast throws InvalidCastException.
        PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;
        platform.SignOut();
        isAuthenticated = false;
    }
}

// Stand-in for the engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms) and the Google Play Games plug-in: a local account whose scores and progress are kept per id.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        long value { get; set; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        IScore localUserScore { get; }
        void LoadScores(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        ILeaderboard CreateLeaderboard();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>
        /// Until something assigns it, this Active is null and every member below throws
        /// NullReferenceException; Unity's Social falls back to a default platform instead.
        /// </summary>
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static ILeaderboard CreateLeaderboard()
        {
            return Active.CreateLeaderboard();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            /// <summary>
            /// Builds an empty configuration; the plug-in's builder also has option setters, which
            /// this one lacks.
            /// </summary>
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform
    {
        // The device's account: whether sign-in succeeds, and who signs in.
        public static bool signInSucceeds = true;
        public static string accountId = "g01234567890";
        public static string accountName = "Player";

        // What the platform keeps: leaderboard scores and achievement progress (percent) by id.
        public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        public static readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        public static int leaderboardUIShown;

        public static bool DebugLogEnabled { get; set; }

        private static PlayGamesPlatform instance;
        private readonly LocalUser user = new LocalUser();

        /// <summary>
        /// The configuration is ignored; only a fresh instance is made.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            if (instance == null) instance = new PlayGamesPlatform();
            UnityEngine.Social.Active = instance;
            return instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public void SignOut()
        {
            user.authenticated = false;
        }

        public void ReportProgress(string achievementID, double value, Action<bool> callback)
        {
            if (user.authenticated) progress[achievementID] = value;
            if (callback != null) callback(user.authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated) scores[board] = score;
            if (callback != null) callback(user.authenticated);
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard(this);
        }

        /// <summary>
        /// Shows nothing: a call while signed in only increments leaderboardUIShown, where the
        /// plug-in opens its leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            if (user.authenticated) leaderboardUIShown++;
        }

        private class LocalUser : ILocalUser
        {
            public string id { get; private set; }
            public string userName { get; private set; }
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                // The outcome comes from signInSucceeds, and the callback runs before the method
                // returns, with no sign-in screen or service call as in the plug-in.
                authenticated = signInSucceeds;
                id = authenticated ? accountId : null;
                userName = authenticated ? accountName : null;
                if (callback != null) callback(authenticated);
            }
        }

        private class Score : IScore
        {
            public long value { get; set; }
        }

        private class Leaderboard : ILeaderboard
        {
            private readonly PlayGamesPlatform platform;

            public Leaderboard(PlayGamesPlatform platform)
            {
                this.platform = platform;
            }

            public string id { get; set; }
            public IScore localUserScore { get; private set; }

            public void LoadScores(Action<bool> callback)
            {
                bool ok = platform.user.authenticated;
                if (ok)
                {
                    // A player who never posted on this board has no score on it.
                    long value;
                    localUserScore = scores.TryGetValue(id, out value) ? new Score { value = value } : null;
                }
                if (callback != null) callback(ok);
            }
        }
    }
}

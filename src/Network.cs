/*
 * Connects the game to its back end through the current BackendServer and answers each request
 * synchronously. Each request passes its answer straight to every matching component found in the
 * scene, such as chat controllers, leaderboard popups and slot machines. GetCredentials keeps a
 * user id in PlayerPrefs, registers one on first use, and reconnects when that id or the main
 * server changes. Most requests call it first, so a connection exists before they run. Realtime
 * messages pushed by the server are stored in the player's chat lists and then forwarded to the
 * chat controllers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's client of its back end. Every answer is handed over at once (synchronously) to the
/// scripts that parse it.
/// </summary>
public class Network
{
    public enum SocialNetwork
    {
        GP,
        GC
    }

    /// <summary>
    /// Last fetched state of each player, keyed by user id; each RequestPlayerState call overwrites
    /// that user's entry.
    /// </summary>
    public Dictionary<string, JSONObject> playerStates = new Dictionary<string, JSONObject>();
    public GodfatherNetwork gfNetwork;

    /// <summary>
    /// Cached credentials and the server they were made for; GetCredentials compares both to decide
    /// whether to connect again.
    /// </summary>
    private Credentials credentials;
    private BackendServer connectedTo;

    public Network()
    {
        gfNetwork = new GodfatherNetwork(this);
    }

    /// <summary>
    /// Read on every use, so when BackendServer.main points to a different server, the next
    /// GetCredentials call notices it.
    /// </summary>
    public BackendServer Server
    {
        get { return BackendServer.main; }
    }

    public Credentials GetCredentials()
    {
        string userid = PlayerPrefs.GetString("userid", string.Empty);
        // A missing or empty stored id means this device has none yet, so the server registers one
        // and it is saved for later runs.
        if (string.IsNullOrEmpty(userid))
        {
            userid = Server.Register();
            PlayerPrefs.SetString("userid", userid);
        }

        // Reconnects when nothing is cached, when the stored id changed (for example after a
        // social login), or when the main server changed; otherwise it returns the cached
        // credentials without a new Connect.
        if (credentials == null || credentials.userid != userid || connectedTo != Server)
        {
            credentials = new Credentials(userid);
            connectedTo = Server;
            Server.Connect(userid, OnRealtimeMessage);
        }
        return credentials;
    }

    public void HandleSocialLogin(string socialId, string userName, SocialNetwork network)
    {
        // The server returns the id to use from now on, which may differ from the current one;
        // saving it and calling GetCredentials again lets the id mismatch trigger a fresh Connect.
        string userid = Server.SocialLogin(GetCredentials().userid, socialId, userName, network.ToString());
        PlayerPrefs.SetString("userid", userid);
        GetCredentials();
    }

    #region Player states
    public void RequestPlayerState(string userId, Action onLoaded)
    {
        playerStates[userId] = Server.PlayerState(userId);

        // Chat controllers are told only after the dictionary holds the new state, so they can
        // read it.
        foreach (ChatController chat in UnityEngine.Object.FindObjectsOfType<ChatController>())
        {
            chat.OnPlayerStatesUpdated();
        }

        if (onLoaded != null)
        {
            onLoaded();
        }
    }
    #endregion

    #region Leaderboards
    public void QueryLeaderboards(int from, int count, int gameType)
    {
        OnLeaderboards(Server.Leaderboard(GetCredentials().userid, "global", from, count, gameType));
    }

    public void QueryFriendsLeaderboards(int from, int count, int gameType)
    {
        OnLeaderboards(Server.Leaderboard(GetCredentials().userid, "friends", from, count, gameType));
    }

    public void QueryLocalLeaderboards(int from, int count, float latitude, float longitude, string scope, int gameType)
    {
        OnLeaderboards(Server.Leaderboard(GetCredentials().userid, scope, from, count, gameType, latitude, longitude));
    }

    public void QuerySquadLeaderboard(string type, int from, int count)
    {
        JSONObject data = Server.SquadLeaderboard(GetCredentials().userid, type, from, count);
        // Passing true includes inactive popups, so a popup that is not shown yet still receives
        // the data.
        foreach (SquadLeaderboardPopup popup in UnityEngine.Object.FindObjectsOfType<SquadLeaderboardPopup>(true))
        {
            popup.OnLeaderboard(data);
        }
    }

    public void QueryGoonLeaderboard(string type, int from, int count)
    {
        JSONObject data = Server.GoonLeaderboard(GetCredentials().userid, type, from, count);
        foreach (GoonLeaderboardPopup popup in UnityEngine.Object.FindObjectsOfType<GoonLeaderboardPopup>(true))
        {
            popup.OnLeaderboard(data);
        }
    }

    private void OnLeaderboards(JSONObject data)
    {
        foreach (LeaderboardsPopup popup in UnityEngine.Object.FindObjectsOfType<LeaderboardsPopup>(true))
        {
            popup.OnLeaderboards(data);
        }
    }
    #endregion

    #region Slots
    /// <summary>
    /// Reads the current jackpot from the server and pushes it to every active Slots3Reels.
    /// </summary>
    public void GetJackpot(bool force)
    {
        int jackpot = Server.jackpot;
        foreach (Slots3Reels slots in UnityEngine.Object.FindObjectsOfType<Slots3Reels>())
        {
            slots.UpdateJackpot(jackpot);
        }
    }

    public void SpinSlots3Reel(int bidId)
    {
        OnSpinRoll3(Server.Spin3Reels(GetCredentials().userid, bidId));
    }

    public void OnSpinRoll3(JSONObject data)
    {
        foreach (Slots3Reels slots in UnityEngine.Object.FindObjectsOfType<Slots3Reels>())
        {
            slots.OnSpinResponse(data);
        }
    }
    #endregion

    #region Matchmaking
    public void CancelMatchmaking()
    {
        Server.CancelMatchmaking(GetCredentials().userid);
    }
    #endregion

    /// <summary>
    /// Registered as the realtime callback in GetCredentials; the message goes into the player's
    /// matching chat list before the chat controllers are notified.
    /// </summary>
    private void OnRealtimeMessage(JSONObject data)
    {
        GameContext.Instance.Player.gf.GetChatMessageListForMessage(data).Add(data);

        foreach (ChatController chat in UnityEngine.Object.FindObjectsOfType<ChatController>())
        {
            chat.OnRealtimeMessage(data);
        }
    }
}

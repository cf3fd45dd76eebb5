/*
 * Drives a scrollable leaderboard popup with four views: world, country, city and friends.
 * Choosing a view clears the scroll content and asks the network layer for up to 200 entries,
 * first finding the device's location for the country and city views. Each reply arrives through
 * OnLeaderboards, which rebuilds that view's list and reuses one shared myStats object for the
 * local player. When the reply belongs to the visible view, the list is sorted and the scroll
 * content is refreshed. The content pulls row count and row data back through the GetCount and
 * UpdateItem overrides.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;

public class LeaderboardsPopup : SmartContentAdapter
{
    /// <summary>
    /// Page size for every leaderboard query, and the exclusive upper rank bound for adding the
    /// local player's own row to a list.
    /// </summary>
    private static readonly int _LIMIT = 200;

    /// <summary>
    /// Maps the reply's "filter" string to a view. A string missing from this map makes the lookup
    /// in OnLeaderboards throw KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<string, Filter> filterMap = new Dictionary<string, Filter>()
    {
        { "global", Filter.World },
        { "friends", Filter.Friends },
        { "country", Filter.Country },
        { "city", Filter.City }
    };

    public GameObject leadearboardElement;
    public enum Filter
    {
        World = 0,
        Country,
        City,
        Friends
    };

    public Color odd = Color.white, even = Color.white, myColor = Color.white;
    public MatchController.GameType type = MatchController.GameType.Versus;

    /// <summary>
    /// The one PlayerInfo for the local player, kept across replies. UpdateItem finds the
    /// highlighted row by comparing references against it.
    /// </summary>
    private PlayerInfo myStats;
    private LeaderboardsItem myObject;
    private Filter filter = Filter.World;
    /// <summary>
    /// Latitude in x and longitude in y. Vector2.zero means no fix has been taken yet, so a
    /// location lookup runs first.
    /// </summary>
    private Vector2 location = Vector2.zero;
    /// <summary>
    /// Starts true so the first OnEnable forces a query even though the view is unchanged.
    /// </summary>
    private bool wasClosed = true;

    Transform content;

    GameObject invButton;
    ScrollRectEx scroller;
    GameObject spinner;
    SmartScrollContent scrollContent;

    readonly Dictionary<Filter, List<PlayerInfo>> leaderboards = new Dictionary<Filter, List<PlayerInfo>>();

    #region Init
    void Awake()
    {
        content = transform.FindDeepChild("Content");
        scrollContent = content.GetComponentInChildren<SmartScrollContent>();
        scroller = transform.FindDeepChild("ScrollList").GetComponent<ScrollRectEx>();

        myObject = transform.FindDeepChild("MyLeaderboardElement").GetComponent<LeaderboardsItem>();
        myObject.gameObject.SetActive(false);

        invButton = transform.FindDeepChild("InviteBtn").gameObject;
        invButton.gameObject.SetActive(false);

        spinner = transform.FindDeepChild("Spinner").gameObject;

        Init();
    }
    /// <summary>
    /// Subscribes here and unsubscribes in OnDisable so switcher and close events only reach an
    /// active popup. A popup reopened after Close re-queries its current view; one merely disabled
    /// and enabled keeps its list, because SetFilter returns early for an unchanged view.
    /// </summary>
    void OnEnable()
    {
        foreach (Transform child in transform.FindDeepChild("TopButtons"))
        {
            child.GetComponent<ReputationSwitcherElement>().onFilterSelected += this.SetFilter;
        }

        GetComponent<Popup>().Close += OnClose;

        SetFilter(filter, wasClosed);
        wasClosed = false;
    }
    void OnDisable()
    {
        foreach (Transform child in transform.FindDeepChild("TopButtons"))
        {
            child.GetComponent<ReputationSwitcherElement>().onFilterSelected -= this.SetFilter;
        }

        GetComponent<Popup>().Close -= OnClose;
    }

    void OnClose()
    {
        wasClosed = true;
    }

    /// <summary>
    /// Must run before any reply arrives, since CreatePlayerInfo and GetCount index these lists
    /// without checking for the key.
    /// </summary>
    public void Init()
    {
        leaderboards[Filter.World] = new List<PlayerInfo>();
        leaderboards[Filter.Country] = new List<PlayerInfo>();
        leaderboards[Filter.City] = new List<PlayerInfo>();
        leaderboards[Filter.Friends] = new List<PlayerInfo>();

        scrollContent.Init(this, leadearboardElement);
    }
    #endregion

    #region SmartContent Overrides
    public override int GetCount()
    {
        return leaderboards[filter].Count;
    }
    public override ScrollRect GetRect()
    {
        return scroller;
    }
    /// <summary>
    /// Alternates colours by index, even rows using even and odd rows using odd. The local player's
    /// row overrides that with myColor, found by reference equality with myStats rather than by
    /// userid.
    /// </summary>
    public override void UpdateItem(int index, SmartContentItem item)
    {
        if (item is LeaderboardsItem)
        {
            var colour = index % 2 == 0 ? even : odd;
            if (leaderboards[filter][index] == myStats)
            {
                colour = myColor;
            }
            (item as LeaderboardsItem).SetPlayer(leaderboards[filter][index], colour);
        }
    }
    #endregion

    #region Leaderboards
    /// <summary>
    /// The player entry is parsed before the list so that myStats sits first in the list. The later
    /// GroupBy in UpdateFilter then keeps the local player's own object over any duplicate from
    /// "list", and the highlight in UpdateItem still matches it.
    /// </summary>
    public void OnLeaderboards(JSONObject data)
    {
        // Stays "global", and so the world view, unless the reply carries a filter field.
        var f = "global";
        data.GetField(ref f, "filter");
        var filter = filterMap[f];

        if (leaderboards.ContainsKey(filter))
        {
            leaderboards[filter].Clear();
        }
        else
        {
            leaderboards[filter] = new List<PlayerInfo>();
        }

        // Becomes null when the reply has no player entry or that entry lacks a rank, which also
        // hides the pinned row in AddMe.
        myStats = CreatePlayerInfo(data.GetField("player"), filter, true);

        if (myStats != null)
        {
            GameContext.Instance.Player.wins = myStats.wins;
        }

        foreach (var p in data.GetField("list").list)
        {
            CreatePlayerInfo(p, filter);
        }

        UpdateFilter(filter);
    }
    #endregion

    #region Populate
    /// <summary>
    /// The pinned row is never shown for friends. SetFilter hides it on switching to friends,
    /// because this method only ever turns it on. The spinner is turned off whether or not the row
    /// is shown.
    /// </summary>
    public void AddMe()
    {
        if (filter != Filter.Friends && myStats != null)
        {
            myObject.gameObject.SetActive(true);
            myObject.SetPlayer(myStats, myColor);
        }

        spinner.SetActive(false);
    }

    public void SetFilter(Filter filter)
    {
        SetFilter(filter, false);
    }
    /// <summary>
    /// Deduplicates by userid, keeping the first entry for each. A reply for a view that is not
    /// visible, or that arrives while the popup is inactive, is stored unsorted and not displayed.
    /// </summary>
    public void UpdateFilter(Filter filter)
    {
        leaderboards[filter] = leaderboards[filter].GroupBy(x => x.userid).Select(g => g.First()).ToList();

        if (this.filter == filter && gameObject.activeSelf)
        {
            leaderboards[filter].Sort((a, b) => a.rank.CompareTo(b.rank));
            AddUsers();
        }
    }

    /// <summary>
    /// force lets OnEnable re-query the view that is already selected, which the early return would
    /// otherwise skip.
    /// </summary>
    public void SetFilter(Filter filter, bool force)
    {
        if (this.filter == filter && !force)
            return;

        scrollContent.Reset();

        if (filter == Filter.Friends)
            myObject.gameObject.SetActive(false);

        invButton.SetActive(filter == Filter.Friends);

        this.filter = filter;

        QueryLeaderboards();
    }

    /// <summary>
    /// The country and city views need a location. Without one, StartLocating gets a fix and then
    /// calls back through TryToQueryLocal, so no network call is made on this pass.
    /// </summary>
    void QueryLeaderboards()
    {
        spinner.SetActive(true);
        switch (filter)
        {
            case Filter.World:
                GameContext.Instance.Network.QueryLeaderboards(1, _LIMIT, (int)type);
                break;
            case Filter.Friends:
                GameContext.Instance.Network.QueryFriendsLeaderboards(1, _LIMIT, (int)type);
                break;
            case Filter.Country:
                if (location != Vector2.zero)
                    GameContext.Instance.Network.QueryLocalLeaderboards(1, _LIMIT, location.x, location.y, "country", (int)type);
                else StartCoroutine(StartLocating());
                break;
            case Filter.City:
                if (location != Vector2.zero)
                    GameContext.Instance.Network.QueryLocalLeaderboards(1, _LIMIT, location.x, location.y, "city", (int)type);
                else StartCoroutine(StartLocating());
                break;
        }
    }

    /// <summary>
    /// Jumps to the top, rebuilds rows from GetCount and UpdateItem, then shows the pinned row and
    /// hides the spinner.
    /// </summary>
    void AddUsers()
    {
        scroller.verticalNormalizedPosition = 1;
        scrollContent.OnListUpdate();
        AddMe();
    }
    #endregion

    #region Create / Query
    /// <summary>
    /// Returns null for a missing entry or one without a rank. Other entries become rows in the
    /// given view's list. For the local player, the name is replaced by the local player's name and
    /// myStats is updated in place, so existing references remain valid. A callback that sets the
    /// level to the local player's level is passed to GetField, and the level starts at 1.
    /// </summary>
    private PlayerInfo CreatePlayerInfo(JSONObject data, Filter filter, bool me = false)
    {
        if (data == null)
            return null;
        if (!data.GetField("rank"))
            return null;

        var name = "MISSING NAME";
        if (data.GetField("name"))
            data.GetField(ref name, "name");

        if (me)
            name = GameContext.Instance.Player.name;

        var rank = (int)data.GetField("rank").n;
        var wins = (int)data.GetField("wins").n;
        int rep = (int)data.GetField("rating").n;
        string userid = data.GetField("userid").str;
        int level = 1;
        data.GetField(ref level, "level", str => level = GameContext.Instance.Player.level);

        PlayerInfo info;

        if (me)
        {
            if (myStats != null)
            {
                myStats.Update(name, rank, rep, wins, level, userid, me);
            }
            else
            {
                myStats = new PlayerInfo(name, rank, rep, wins, level, userid, me);
            }

            info = myStats;

            // The own entry joins the list only for ranks 1 to 199. For example, rank 250 or an
            // unranked 0 appears only in the pinned row.
            if (rank > 0 && rank < _LIMIT)
                leaderboards[filter].Add(info);
        }
        else
        {
            info = new PlayerInfo(name, rank, rep, wins, level, userid, me);
            leaderboards[filter].Add(info);
        }
        return info;
    }
    #endregion

    #region Location Misc
    /// <summary>
    /// The view may have changed while a location fix was pending, so only a country or city view
    /// triggers the query.
    /// </summary>
    private void TryToQueryLocal()
    {
        if (filter == Filter.City || filter == Filter.Country)
        {
            QueryLeaderboards();
        }
    }
    /// <summary>
    /// Gives up if the user has disabled location. Otherwise it waits up to five one-second polls
    /// while the service initialises, reports an error on a timeout or failure, and stops the
    /// service on every path after Start. On success it stores the fix, also on the player, and
    /// retries the local query.
    /// </summary>
    private IEnumerator StartLocating()
    {
        if (!Input.location.isEnabledByUser)
        {
            GameContext.Instance.ui.ShowMessage("Unable to find your location!".T("LOCATION_DISABLED"));
            spinner.SetActive(false);
            yield break;
        }

        Input.location.Start();
        int maxWait = 5;

        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }

        if (maxWait < 1)
        {
            GameContext.Instance.ui.ShowMessage("Unable to find your location!".T("LOCATION_ERROR"));
            spinner.SetActive(false);
            Input.location.Stop();
            yield break;
        }

        if (Input.location.status == LocationServiceStatus.Failed)
        {
            GameContext.Instance.ui.ShowMessage("Unable to find your location!".T("LOCATION_ERROR"));
            spinner.SetActive(false);
            Input.location.Stop();
            yield break;
        }

        location.x = Input.location.lastData.latitude;
        location.y = Input.location.lastData.longitude;
        GameContext.Instance.Player.lastLocation = location;

        TryToQueryLocal();

        Input.location.Stop();
    }
    string GetRandomName(int length)
    {
        var possibleCharacters = new string[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
        var name = string.Empty;

        for (int i = 0; i < length; i++)
            name += possibleCharacters[UnityEngine.Random.Range(0, possibleCharacters.Length)];

        return name;
    }
    #endregion

    #region PlayerInfo
    /// <summary>
    /// Row data shared by the list and the pinned row. The constructor delegates to Update so both
    /// set the same fields.
    /// </summary>
    public class PlayerInfo
    {
        public int rank, rep, wins, level;
        public bool me;
        public string name = string.Empty;
        public string userid = string.Empty;

        public PlayerInfo(string name, int rank, int rep, int wins, int level, string userid, bool me = false)
        {
            Update(name, rank, rep, wins, level, userid, me);
        }
        public void Update(string name, int rank, int rep, int wins, int level, string userid, bool me = false)
        {
            this.name = name;
            this.rank = rank;
            this.rep = rep;
            this.wins = wins;
            this.level = level;
            this.me = me;
            this.userid = userid;
        }
    }
    #endregion
}

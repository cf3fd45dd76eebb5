/*
 * Drives the squad leaderboard popup with total, month and week views. Selecting a view resets the
 * scroll content, retitles the reputation column and requests the board from the network layer.
 * OnLeaderboard parses each reply into that view's list, deduplicates it, and refreshes the
 * display when the view is visible. The scroll content reads rows back through GetCount and
 * UpdateItem.
 */
using System;
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using SmartLocalization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SquadLeaderboardPopup : SmartContentAdapter
{
    private static readonly int _LIMIT = 200;

    /// <summary>
    /// Translates both ways. The reply's "type" string selects the view, and QueryLeaderboard looks
    /// up the string for the current view.
    /// </summary>
    public static readonly Dictionary<string, Filter> filterMap = new Dictionary<string, Filter>()
    {
        { "total", Filter.Total },
        { "month", Filter.Month },
        { "week", Filter.Week }
    };

    public GameObject leadearboardElement;

    public enum Filter
    {
        Total = 0,
        Month,
        Week
    };

    public Color odd = Color.white, even = Color.white, myColor = Color.white;

    /// <summary>
    /// Tagged with the view it was built for. CreatePlayerInfo reuses it only for the same view.
    /// </summary>
    private PlayerInfo myStats;
    private SquadLeaderboardItem myObject;
    private Filter filter = Filter.Total;
    private Text reputationColumnTitle;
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

        myObject = transform.FindDeepChild("MyLeaderboardElement").GetComponent<SquadLeaderboardItem>();
        myObject.gameObject.SetActive(false);

        invButton = transform.FindDeepChild("InviteBtn").gameObject;
        invButton.gameObject.SetActive(false);

        spinner = transform.FindDeepChild("Spinner").gameObject;

        reputationColumnTitle = transform.FindDeepChild("CategoryTitles/Reputation").GetComponent<Text>();

        Init();
    }

    /// <summary>
    /// Wires and unwires switcher and close events with the popup's active state. A popup reopened
    /// after closing re-queries the current view.
    /// </summary>
    void OnEnable()
    {
        foreach (Transform child in transform.FindDeepChild("TopButtons"))
        {
            child.GetComponent<SquadLeaderboardSwitcherElement>().onFilterSelected += this.SetFilter;
        }

        GetComponent<Popup>().Close += OnClose;

        SetFilter(filter, wasClosed);
        wasClosed = false;
    }
    void OnDisable()
    {
        foreach (Transform child in transform.FindDeepChild("TopButtons"))
        {
            child.GetComponent<SquadLeaderboardSwitcherElement>().onFilterSelected -= SetFilter;
        }

        GetComponent<Popup>().Close -= OnClose;
    }

    void OnClose()
    {
        wasClosed = true;
    }


    public void Init()
    {
        leaderboards[Filter.Total] = new List<PlayerInfo>();
        leaderboards[Filter.Month] = new List<PlayerInfo>();
        leaderboards[Filter.Week] = new List<PlayerInfo>();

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
    /// Alternates colours by index parity only; unlike the world leaderboard, the local player's
    /// row is not given myColor here.
    /// </summary>
    public override void UpdateItem(int index, SmartContentItem item)
    {
        if (item is SquadLeaderboardItem)
        {
            var color = index % 2 == 0 ? even : odd;
            (item as SquadLeaderboardItem).SetPlayer(leaderboards[filter][index], color);
        }
    }
    #endregion

    #region Leaderboards
    public void OnLeaderboard(JSONObject data)
    {
        // Stays "total" unless the reply carries a type field.
        var f = "total";
        data.GetField(ref f, "type");
        var filter = filterMap[f];

        if (leaderboards.ContainsKey(filter))
        {
            leaderboards[filter].Clear();
        }
        else
        {
            leaderboards[filter] = new List<PlayerInfo>();
        }

        myStats = CreatePlayerInfo(data.GetField("player"), filter, true);

        // Only the total view's wins are copied to the player, because month and week counts cover
        // a shorter period.
        if (myStats != null && filter == Filter.Total)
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
    /// Shows the pinned own row in every view whenever own stats exist, then hides the spinner.
    /// </summary>
    public void AddMe()
    {
        if (myStats != null)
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
    /// Keeps the first entry per userid. Because the own entry is added before the list, it wins
    /// over a duplicate from the list.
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

    public void SetFilter(Filter filter, bool force)
    {
        if (this.filter == filter && !force)
            return;

        scrollContent.Reset();

        this.filter = filter;

        // The total view's column holds reputation; the month and week views show wins in that
        // column.
        if (filter == Filter.Total)
        {
            reputationColumnTitle.text = "Rep".T("SQUAD_LEADERBOARD_COLUMN_REPUTATION");
        }
        else
        {
            reputationColumnTitle.text = "Wins".T("SQUAD_LEADERBOARD_COLUMN_WINS");
        }

        QueryLeaderboard();
    }

    void QueryLeaderboard()
    {
        spinner.SetActive(true);
        // Reverse lookup in filterMap, for example Filter.Week gives "week". First throws if a
        // view had no entry.
        var f = filterMap.First(t => t.Value == filter).Key;
        GameContext.Instance.Network.QuerySquadLeaderboard(f, 1, 100);
    }

    void AddUsers()
    {
        scroller.verticalNormalizedPosition = 1;
        scrollContent.OnListUpdate();
        AddMe();
    }
    #endregion

    #region Create / Query
    /// <summary>
    /// Needs squad.position, otherwise it returns null. The rep field takes reputation for the
    /// total view and the wins count for month or week. For the local player, the name comes from
    /// the local player and the entry joins the list only for ranks 1 to 199.
    /// </summary>
    private PlayerInfo CreatePlayerInfo(JSONObject data, Filter filter, bool me = false)
    {
        if (data == null)
            return null;

        if (!data.HasField("squad") || !data["squad"].HasField("position"))
        {
            return null;
        }

        var name = "MISSING NAME";
        if (data.GetField("name"))
            data.GetField(ref name, "name");

        if (me)
            name = GameContext.Instance.Player.name;

        var rank = (int)data["squad"]["position"].n;
        var wins = (int)data["squad"]["wins"].n;
        int rep = 0;

        if (filter == Filter.Total)
        {
            rep = (int)data["squad"]["reputation"].n;
        }
        else
        {
            rep = (int)data["squad"]["wins"].n;
        }

        int cash = (int)data["squad"]["cash"].n;

        string userid = data.GetField("userid").str;
        int level = 1;
        data.GetField(ref level, "level", str => level = GameContext.Instance.Player.level);

        PlayerInfo info;

        if (me)
        {
            // A new object is made when the view differs, so an own entry already stored in
            // another view's list keeps its values.
            if (myStats != null && myStats.filter == filter)
            {
                myStats.Update(name, rank, rep, wins, level, userid, cash, filter, me);
            }
            else
            {
                myStats = new PlayerInfo(name, rank, rep, wins, level, userid, cash, filter, me);
            }

            info = myStats;

            if (rank > 0 && rank < _LIMIT)
                leaderboards[filter].Add(info);
        }
        else
        {
            info = new PlayerInfo(name, rank, rep, wins, level, userid, cash, filter, me);
            leaderboards[filter].Add(info);
        }
        return info;
    }
    #endregion

    #region PlayerInfo
    /// <summary>
    /// Row data that also records which view it came from. Rows use that to decide whether rep
    /// shows reputation or wins.
    /// </summary>
    public class PlayerInfo
    {
        public int rank, rep, wins, level, cash;
        public Filter filter;
        public bool me;
        public string name = string.Empty;
        public string userid = string.Empty;

        public PlayerInfo(string name, int rank, int rep, int wins, int level, string userid, int cash, Filter filter, bool me = false)
        {
            Update(name, rank, rep, wins, level, userid, cash, filter, me);
        }
        public void Update(string name, int rank, int rep, int wins, int level, string userid, int cash, Filter filter, bool me = false)
        {
            this.name = name;
            this.rank = rank;
            this.rep = rep;
            this.wins = wins;
            this.level = level;
            this.cash = cash;
            this.me = me;
            this.filter = filter;
            this.userid = userid;
        }
    }
    #endregion
}

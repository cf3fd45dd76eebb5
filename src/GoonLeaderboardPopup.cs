/*
 * Shows a leaderboard in a recycled scroll list and keeps one list of players for each time
 * filter, which it feeds to SmartScrollContent through the adapter overrides. Enabling the popup
 * or choosing a filter button resets the list, shows a spinner and asks the network for that
 * filter's data. OnLeaderboard takes a response, rebuilds that filter's list and drops repeated
 * user ids. If that filter is still on screen, it then sorts the list by rank and refreshes the
 * rows. The local player's own stats are kept in myStats and shown in a separate row.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class GoonLeaderboardPopup : SmartContentAdapter
{
    public GameObject leadearboardElement;

    public Color odd = Color.white;
    public Color even = Color.white;

    public Color myColor = Color.white;

    private SquadLeaderboardPopup.PlayerInfo myStats;
    private SquadLeaderboardItem myObject;
    private Transform content;
    private GameObject invButton;

    private ScrollRectEx scroller;

    /// <summary>
    /// This is the filter whose list the scroll view shows, and GetCount and UpdateItem both index
    /// leaderboards by it.
    /// </summary>
    private SquadLeaderboardPopup.Filter filter = SquadLeaderboardPopup.Filter.Month;
    /// <summary>
    /// Starts true so the first OnEnable forces a query, and OnClose sets it again, so reopening
    /// after a close re-queries even the same filter; re-enabling without a close keeps the current
    /// rows.
    /// </summary>
    private bool wasClosed = true;

    private Dictionary<SquadLeaderboardPopup.Filter, List<SquadLeaderboardPopup.PlayerInfo>> leaderboards = new Dictionary<SquadLeaderboardPopup.Filter, List<SquadLeaderboardPopup.PlayerInfo>>();

    private GameObject spinner;
    private SmartScrollContent scrollContent;

    private void Awake()
    {
        content = transform.FindDeepChild("Content");
        scrollContent = content.GetComponentInChildren<SmartScrollContent>();
        scroller = transform.FindDeepChild("ScrollList").GetComponent<ScrollRectEx>();
        myObject = transform.FindDeepChild("MyLeaderboardElement").GetComponent<SquadLeaderboardItem>();
        myObject.gameObject.SetActive(false);

        invButton = transform.FindDeepChild("InviteBtn").gameObject;
        invButton.gameObject.SetActive(false);

        spinner = transform.FindDeepChild("Spinner").gameObject;

        // Init runs after the lookups because it passes scrollContent into its own Init.
        Init();
    }

    private void OnEnable()
    {
        // Each top button is hooked so that choosing a filter calls the one-argument SetFilter;
        // OnDisable removes the same handlers, so subscriptions don't pile up across enables.
        foreach (Transform filter in transform.FindDeepChild("TopButtons"))
        {
            filter.GetComponent<SquadLeaderboardSwitcherElement>().onFilterSelected += SetFilter;
        }

        GetComponent<Popup>().Close += OnClose;
        SetFilter(filter, wasClosed);
        wasClosed = false;
    }

    private void OnDisable()
    {
        foreach (Transform filter in transform.FindDeepChild("TopButtons"))
        {
            filter.GetComponent<SquadLeaderboardSwitcherElement>().onFilterSelected -= SetFilter;
        }

        GetComponent<Popup>().Close -= OnClose;
    }

    private void OnClose()
    {
        wasClosed = true;
    }

    /// <summary>
    /// The player's own entry joins the list only when its rank is between 1 and 199.
    /// </summary>
    private static readonly int _LIMIT = 200;

    public void Init()
    {
        // The Month and Week lists exist from the start, so GetCount can index by the default
        // filter before any response arrives.
        leaderboards[SquadLeaderboardPopup.Filter.Month] = new List<SquadLeaderboardPopup.PlayerInfo>();
        leaderboards[SquadLeaderboardPopup.Filter.Week] = new List<SquadLeaderboardPopup.PlayerInfo>();
        scrollContent.Init(this, leadearboardElement);
    }

    public override int GetCount()
    {
        return leaderboards[filter].Count;
    }

    public override ScrollRect GetRect()
    {
        return scroller;
    }

    public override void UpdateItem(int index, SmartContentItem item)
    {
        if (item is SquadLeaderboardItem)
        {
            // Index 0 counts as even, so the rows alternate even, odd, even from the top.
            Color c = index % 2 == 0 ? even : odd;
            (item as SquadLeaderboardItem).SetPlayer(leaderboards[filter][index], c);
        }
    }

    public void OnLeaderboard(JSONObject data)
    {
        // Starts as month and is kept when GetField finds no type.
        string type = "month";
        data.GetField(ref type, "type");

        SquadLeaderboardPopup.Filter currFilter = SquadLeaderboardPopup.filterMap[type];
        if (leaderboards.ContainsKey(currFilter))
        {
            leaderboards[currFilter].Clear();
        }
        else
        {
            leaderboards[currFilter] = new List<SquadLeaderboardPopup.PlayerInfo>();
        }

        // Own stats are built before the list entries, so the player's own entry is added first
        // and UpdateFilter's dedup keeps it over a copy from the list. myStats becomes null when
        // the player field is missing or has no position.
        myStats = CreatePlayerInfo(data.GetField("player"), currFilter, true);
        if (myStats != null)
        {
            GameContext.Instance.Player.wins = myStats.wins;
        }


        foreach (var item in data.GetField("list").list)
        {
            CreatePlayerInfo(item, currFilter);
        }

        UpdateFilter(currFilter);
    }

    public void AddMe()
    {
        if (myStats != null)
        {
            myObject.gameObject.SetActive(true);
            myObject.SetPlayer(myStats, myColor);
        }
        spinner.SetActive(false);
    }

    public void SetFilter(SquadLeaderboardPopup.Filter filter)
    {
        SetFilter(filter, false);
    }

    public void UpdateFilter(SquadLeaderboardPopup.Filter filter)
    {
        // GroupBy keeps the first entry for each userid in the order the entries were added.
        // Sorting and refreshing happen only while this filter is on screen and the popup is
        // active; otherwise the list waits unsorted, and a later SetFilter queries again anyway.
        leaderboards[filter] = leaderboards[filter].GroupBy(x => x.userid).Select(t => t.First()).ToList();
        if (this.filter == filter && gameObject.activeSelf)
        {
            leaderboards[filter].Sort((a, b) =>
            {
                return a.rank.CompareTo(b.rank);
            });
            AddUsers();
        }
    }

    public void SetFilter(SquadLeaderboardPopup.Filter filter, bool force)
    {
        // Choosing the same filter without force does nothing. Reset clears the rows before the
        // new filter is set and queried.
        if (this.filter == filter && !force) return;
        scrollContent.Reset();
        this.filter = filter;
        QueryLeaderboard();
    }

    private void QueryLeaderboard()
    {
        spinner.SetActive(true);
        // Reverse lookup that finds the type string mapping to the current filter, the same kind
        // of string OnLeaderboard reads from the response's type field.
        string key = SquadLeaderboardPopup.filterMap.First(t => t.Value == filter).Key;
        // Asks for page 1 with 100 entries.
        GameContext.Instance.Network.QueryGoonLeaderboard(key, 1, 100);
    }


    private void AddUsers()
    {
        // In a vertical ScrollRect, 1 is the top, so each refresh shows the first ranks.
        scroller.verticalNormalizedPosition = 1;
        scrollContent.OnListUpdate();
        // AddMe also hides the spinner that QueryLeaderboard turned on.
        AddMe();
    }

    private SquadLeaderboardPopup.PlayerInfo CreatePlayerInfo(JSONObject data, SquadLeaderboardPopup.Filter filter, bool me = false)
    {
        // Entries without a position are skipped and return null.
        if (data == null || !data.HasField("position"))
        {
            return null;
        }

        string name = "MISSING NAME";
        if (data.GetField("name"))
        {
            data.GetField(ref name, "name");
        }

        // The player's own row always shows the local player's name rather than the one received.
        if (me)
        {
            name = GameContext.Instance.Player.name;
        }

        int rank = (int)data["position"].n;
        int wins = (int)data["wins"].n;
        int rep = (int)data["wins"].n;
        int cash = (int)data["cash"].n;
        string userId = data.GetField("userid").str;
        int level = 1;
        data.GetField(ref level, "level", (string s) =>
        {
            level = GameContext.Instance.Player.level;
        });

        SquadLeaderboardPopup.PlayerInfo player;
        if (me)
        {
            // Reuses the existing myStats object when it belongs to the same filter, so holders of
            // that reference see the update; otherwise a fresh object replaces it.
            if (myStats != null && myStats.filter == filter)
            {
                myStats.Update(name, rank, rep, wins, level, userId, cash, filter, me);
            }
            else
            {
                myStats = new SquadLeaderboardPopup.PlayerInfo(name, rank, rep, wins, level, userId, cash, filter, me);
            }
            player = myStats;

            // For example, rank 150 is listed, while 0 (unranked) or 250 stays out of the list and
            // appears only in the player's own row.
            if (rank > 0 && rank < _LIMIT)
            {
                leaderboards[filter].Add(player);
            }
        }
        else
        {
            player = new SquadLeaderboardPopup.PlayerInfo(name, rank, rep, wins, level, userId, cash, filter, me);
            leaderboards[filter].Add(player);
        }
        return player;
    }
}

// Stand-in for the game's back end: plain, in memory; answers what Network sends from the players, squads, goons, chat and jackpot put into it.
using System;
using System.Collections.Generic;
using System.Linq;

public class BackendServer
{
    public static BackendServer main = new BackendServer();

    public class PlayerRecord
    {
        public string userid, name = string.Empty, country = string.Empty, city = string.Empty;
        public int level = 1, wins;
        public int[] rating = new int[3];                  // by MatchController.GameType
        public List<string> friends = new List<string>();
        public Dictionary<string, string> social = new Dictionary<string, string>();
        public JSONObject state;                           // the rest of the saved state (deck, cards...)
    }

    public class Squad
    {
        public string userid;                              // the godfather
        public int reputation, cash;
        public List<int> wins = new List<int>();           // unix time of each win
    }

    public class Goon
    {
        public string userid, squad;
        public int cash;
        public List<int> wins = new List<int>();
    }

    public class Place
    {
        public string country, city;
        public float latitude, longitude;
    }

    public class Gift
    {
        public string from, to, cardId;
        public int amount, time;
    }

    public Dictionary<string, PlayerRecord> players = new Dictionary<string, PlayerRecord>();
    public List<Squad> squads = new List<Squad>();
    public List<Goon> goons = new List<Goon>();
    public List<Place> places = new List<Place>();
    public Dictionary<string, List<JSONObject>> chats = new Dictionary<string, List<JSONObject>>();
    public List<Gift> gifts = new List<Gift>();
    public List<string> searching = new List<string>();
    public int jackpot = 1000, jackpotStart = 1000;
    public int? nextSpin;                                  // -1 no win, 0 jackpot, 1-6 symbol; used once
    public Random random = new Random(1);
    public int time;                                       // 0: the real clock

    readonly Dictionary<string, Action<JSONObject>> sessions = new Dictionary<string, Action<JSONObject>>();

    public int Now()
    {
        return time != 0 ? time : (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public PlayerRecord AddPlayer(string userid, string name, int rating, int wins = 0, int level = 1)
    {
        var p = new PlayerRecord { userid = userid, name = name, level = level, wins = wins };
        p.rating[0] = rating;
        players[userid] = p;
        return p;
    }

    public string Register()
    {
        var id = "user" + (players.Count + 1);
        while (players.ContainsKey(id))
            id += "x";
        AddPlayer(id, string.Empty, 0);
        return id;
    }

    public void Connect(string userid, Action<JSONObject> onMessage)
    {
        sessions[userid] = onMessage;
    }

    public string SocialLogin(string userid, string socialId, string userName, string network)
    {
        var owner = players.Values.FirstOrDefault(p => p.social.ContainsKey(network) && p.social[network] == socialId);
        if (owner != null)
            return owner.userid;
        PlayerRecord me;
        if (players.TryGetValue(userid, out me))
        {
            me.social[network] = socialId;
            if (string.IsNullOrEmpty(me.name))
                me.name = userName;
        }
        return userid;
    }

    #region Leaderboards
    public JSONObject Leaderboard(string userid, string filter, int from, int count, int gameType, float latitude = 0, float longitude = 0)
    {
        PlayerRecord me;
        players.TryGetValue(userid, out me);
        IEnumerable<PlayerRecord> board = players.Values;
        if (filter == "friends")
            board = board.Where(p => p == me || (me != null && me.friends.Contains(p.userid)));
        else if (filter == "country" || filter == "city")
        {
            var place = places.OrderBy(c => Sq(c.latitude - latitude) + Sq(c.longitude - longitude)).FirstOrDefault();
            if (me != null && place != null)
            {
                me.country = place.country;
                me.city = place.city;
            }
            board = place == null ? Enumerable.Empty<PlayerRecord>()
                : board.Where(p => p.country == place.country && (filter == "country" || p.city == place.city));
        }
        var ranked = board.OrderByDescending(p => p.rating[gameType]).ThenByDescending(p => p.wins).ThenBy(p => p.userid, StringComparer.Ordinal).ToList();

        var answer = new JSONObject();
        answer.AddField("filter", filter);
        if (me != null)
            answer.AddField("player", PlayerRow(me, ranked.IndexOf(me) + 1, gameType));
        var list = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = from - 1; i >= 0 && i < ranked.Count && i < from - 1 + count; i++)
            list.Add(PlayerRow(ranked[i], i + 1, gameType));
        answer.AddField("list", list);
        return answer;
    }

    JSONObject PlayerRow(PlayerRecord p, int rank, int gameType)
    {
        var row = new JSONObject();
        row.AddField("rank", rank);
        row.AddField("wins", p.wins);
        row.AddField("rating", p.rating[gameType]);
        row.AddField("userid", p.userid);
        row.AddField("name", p.name);
        row.AddField("level", p.level);
        return row;
    }

    public JSONObject SquadLeaderboard(string userid, string type, int from, int count)
    {
        int since = PeriodStart(type);
        var ranked = squads.OrderByDescending(s => type == "total" ? s.reputation : s.wins.Count(t => t >= since))
            .ThenBy(s => s.userid, StringComparer.Ordinal).ToList();
        return Board(type, from, count, ranked.Count, ranked.FindIndex(s => s.userid == userid), i =>
        {
            var s = ranked[i];
            var squad = new JSONObject();
            squad.AddField("position", i + 1);
            squad.AddField("wins", s.wins.Count(t => t >= since));
            squad.AddField("reputation", s.reputation);
            squad.AddField("cash", s.cash);
            var row = Named(s.userid);
            row.AddField("squad", squad);
            return row;
        });
    }

    public JSONObject GoonLeaderboard(string userid, string type, int from, int count)
    {
        int since = PeriodStart(type);
        var ranked = goons.OrderByDescending(g => g.wins.Count(t => t >= since)).ThenBy(g => g.userid, StringComparer.Ordinal).ToList();
        return Board(type, from, count, ranked.Count, ranked.FindIndex(g => g.userid == userid), i =>
        {
            var g = ranked[i];
            var row = Named(g.userid);
            row.AddField("position", i + 1);
            row.AddField("wins", g.wins.Count(t => t >= since));
            row.AddField("cash", g.cash);
            return row;
        });
    }

    JSONObject Board(string type, int from, int count, int total, int myIndex, Func<int, JSONObject> row)
    {
        var answer = new JSONObject();
        answer.AddField("type", type);
        if (myIndex >= 0)
            answer.AddField("player", row(myIndex));
        var list = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = from - 1; i >= 0 && i < total && i < from - 1 + count; i++)
            list.Add(row(i));
        answer.AddField("list", list);
        return answer;
    }

    JSONObject Named(string userid)
    {
        var row = new JSONObject();
        row.AddField("userid", userid);
        PlayerRecord p;
        if (players.TryGetValue(userid, out p))
        {
            row.AddField("name", p.name);
            row.AddField("level", p.level);
        }
        return row;
    }

    // "week" starts on Monday 00:00 UTC, "month" on the 1st; "total" is all time.
    int PeriodStart(string type)
    {
        var now = DateTimeOffset.FromUnixTimeSeconds(Now()).UtcDateTime.Date;
        if (type == "week")
            return (int)new DateTimeOffset(now.AddDays(-(((int)now.DayOfWeek + 6) % 7)), TimeSpan.Zero).ToUnixTimeSeconds();
        if (type == "month")
            return (int)new DateTimeOffset(new DateTime(now.Year, now.Month, 1), TimeSpan.Zero).ToUnixTimeSeconds();
        return int.MinValue;
    }

    static float Sq(float x)
    {
        return x * x;
    }
    #endregion

    public JSONObject PlayerState(string userid)
    {
        PlayerRecord p;
        if (!players.TryGetValue(userid, out p))
            return null;
        var state = new JSONObject();
        state.AddField("userid", p.userid);
        state.AddField("name", p.name);
        state.AddField("level", p.level);
        state.AddField("reputation", p.rating[0]);
        state.AddField("wins", p.wins);
        for (int i = 0; p.state != null && i < p.state.keys.Count; i++)
            if (!state.HasField(p.state.keys[i]))
                state.AddField(p.state.keys[i], p.state.list[i]);
        return state;
    }

    #region Slots
    public JSONObject Spin3Reels(string userid, int bidId)
    {
        int result = nextSpin ?? RollSymbol();
        nextSpin = null;
        var answer = new JSONObject();
        answer.AddField("isWin", result >= 0);
        if (result == 0)
        {
            answer.AddField("isJp", true);
            answer.AddField("cash", jackpot);
            jackpot = jackpotStart;
        }
        else if (result > 0)
        {
            answer.AddField("isJp", false);
            answer.AddField("symbolid", result);
        }
        return answer;
    }

    // 10% no win, 1% jackpot, the rest one of the six symbols.
    int RollSymbol()
    {
        int r = random.Next(100);
        if (r < 10)
            return -1;
        if (r == 99)
            return 0;
        return 1 + random.Next(6);
    }
    #endregion

    #region Squad
    public void PostChatMessage(string userid, string chatId, string text)
    {
        var msg = new JSONObject();
        msg.AddField("chatid", chatId);
        msg.AddField("userid", userid);
        msg.AddField("name", players.ContainsKey(userid) ? players[userid].name : string.Empty);
        msg.AddField("msg", text);
        msg.AddField("ts", Now().ToString());
        if (!chats.ContainsKey(chatId))
            chats[chatId] = new List<JSONObject>();
        chats[chatId].Add(msg);

        var members = goons.Where(g => g.squad == chatId).Select(g => g.userid).ToList();
        members.Add(chatId);
        foreach (var m in members)
            if (m != userid && sessions.ContainsKey(m))
                sessions[m](msg);
    }

    public void SendCards(string userid, string cardId, int amount, string toUserId)
    {
        gifts.Add(new Gift { from = userid, to = toUserId, cardId = cardId, amount = amount, time = Now() });
    }

    public void KickGoon(string userid, string goonId)
    {
        goons.RemoveAll(g => g.userid == goonId && g.squad == userid);
    }

    public bool CancelMatchmaking(string userid)
    {
        return searching.Remove(userid);
    }
    #endregion
}

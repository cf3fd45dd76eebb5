/*
 * Holds the local player's profile and card collection and converts it to and from JSON. The
 * parameterless constructor builds a fresh player from the card table in Data/cards and the
 * starting deck. The JSON constructor runs that constructor first and then overwrites fields from
 * the saved state, so anything missing from the save keeps its default. SaveState writes the whole
 * state to PlayerPrefs under SAVE_KEY, including safes, tutorial progress and the current
 * ViceAchievements data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The local player's state: cards, decks, currencies, safes and flags.
public class Player
{
    public const string SAVE_KEY = "player";

    /// <summary>
    /// Card ids of the first deck; each must be a key in Data/cards, or the constructor's lookup
    /// throws.
    /// </summary>
    private static readonly string[] StartingDeck = { "Bulldozer", "HoundsPack", "VinnyTheBat", "Hounds", "TheBlade", "ConnyAndHyde", "JohnyTheFlame", "TonyTheShotgun" };

    public string name = "Player";
    public int level = 1;
    public int xp;
    public int cash = 100;
    public int chips;
    public int goldenChips;
    public int wins;
    public int highestRep;
    public int city;

    public bool isCoOpUnlocked;
    public bool isDeathmatchUnlocked;
    public bool isLeaderboardsShining;

    public int sentCardsTimestamp;
    public Vector2 lastLocation;

    /// <summary>
    /// Every card from Data/cards keyed by id, including locked ones.
    /// </summary>
    public Dictionary<string, Card> cards = new Dictionary<string, Card>();
    /// <summary>
    /// Decks stored as rows of card ids; a new player has one row with eight ids.
    /// </summary>
    public string[,] decks;
    public int activeDeck;

    public SafeController safeController = new SafeController();
    public GodfatherUtil gf = new GodfatherUtil();
    public ShopHelper shopHelper = new ShopHelper();
    public InfoStats infoStats = new InfoStats();
    public List<FtueFlow.FtuePart> ftue = new List<FtueFlow.FtuePart>();
    public JSONObject achievements;

    private bool initialized;

    // A new player: every card from Data/cards.json at level 1, the starting deck's cards unlocked.
    public Player()
    {
        JSONObject data = new JSONObject(GSResources.Load<TextAsset>("Data/cards").text);
        // In JSONObject, keys and list run in parallel: keys[i] names the card whose data is
        // list[i].
        for (int i = 0; i < data.keys.Count; i++)
        {
            Card card = new Card(data.keys[i], new CardObject(data.list[i]));
            cards[card.id] = card;
        }
        decks = new string[1, StartingDeck.Length];
        for (int i = 0; i < StartingDeck.Length; i++)
        {
            decks[0, i] = StartingDeck[i];
            cards[StartingDeck[i]].unlocked = true;
        }
        initialized = true;
    }

    public Player(JSONObject state) : this()
    {
        Deserialize(state);
    }

    public bool IsInitialized()
    {
        return initialized;
    }

    /// <summary>
    /// True when cash is at least the amount, so a cost equal to the balance, such as 100 of 100,
    /// can be paid.
    /// </summary>
    public bool HaveCash(int amount, bool showMessage = false)
    {
        return cash >= amount;
    }

    /// <summary>
    /// A negative amount subtracts, and the result is not clamped.
    /// </summary>
    public void AddCash(int amount)
    {
        cash += amount;
    }

    public void AddXp(int amount)
    {
        xp += amount;
    }

    public void AddChips(int amount)
    {
        chips += amount;
    }

    public void AddGoldenChips(int amount)
    {
        goldenChips += amount;
    }

    // Keeps the player's state as JSON in PlayerPrefs.
    public void SaveState()
    {
        PlayerPrefs.SetString(SAVE_KEY, Serialize().ToString());
    }

    /// <summary>
    /// For each card, only its progress is written (level, count, isNew, unlocked); its stats come
    /// from Data/cards when the Player is rebuilt.
    /// </summary>
    private JSONObject Serialize()
    {
        JSONObject d = new JSONObject(JSONObject.Type.OBJECT);
        d.AddField("name", name);
        d.AddField("level", level);
        d.AddField("xp", xp);
        d.AddField("cash", cash);
        d.AddField("chips", chips);
        d.AddField("goldenChips", goldenChips);
        d.AddField("wins", wins);
        d.AddField("highestRep", highestRep);
        d.AddField("city", city);
        d.AddField("isCoOpUnlocked", isCoOpUnlocked);
        d.AddField("isDeathmatchUnlocked", isDeathmatchUnlocked);
        d.AddField("isLeaderboardsShining", isLeaderboardsShining);
        d.AddField("sentCardsTimestamp", sentCardsTimestamp);
        d.AddField("num3SlotSpins", infoStats.num3SlotSpins);
        d.AddField("godfatherId", gf.godfatherId);
        d.AddField("activeDeck", activeDeck);

        JSONObject c = new JSONObject(JSONObject.Type.OBJECT);
        foreach (Card card in cards.Values)
        {
            JSONObject cd = new JSONObject(JSONObject.Type.OBJECT);
            cd.AddField("level", card.level);
            cd.AddField("count", card.count);
            cd.AddField("isNew", card.isNew);
            cd.AddField("unlocked", card.unlocked);
            c.AddField(card.id, cd);
        }
        d.AddField("cards", c);

        JSONObject dk = new JSONObject(JSONObject.Type.ARRAY);
        // Each deck becomes an array of ids, giving an array of arrays that Deserialize reads back
        // into the 2D array.
        for (int i = 0; i < decks.GetLength(0); i++)
        {
            JSONObject deck = new JSONObject(JSONObject.Type.ARRAY);
            for (int j = 0; j < decks.GetLength(1); j++)
            {
                deck.Add(JSONObject.CreateStringObject(decks[i, j]));
            }
            dk.Add(deck);
        }
        d.AddField("decks", dk);

        JSONObject s = new JSONObject(JSONObject.Type.ARRAY);
        foreach (Safe safe in safeController.safes)
        {
            s.Add(safe.Serialize());
        }
        d.AddField("safes", s);

        JSONObject f = new JSONObject(JSONObject.Type.ARRAY);
        foreach (FtueFlow.FtuePart part in ftue)
        {
            f.Add(JSONObject.CreateStringObject(part.ToString()));
        }
        d.AddField("ftue", f);

        d.AddField("achievements", ViceAchievements.Instance.Serialize());
        return d;
    }

    /// <summary>
    /// A field missing from d keeps the value the constructor set, because GetField leaves its
    /// target unchanged when the key is absent.
    /// </summary>
    private void Deserialize(JSONObject d)
    {
        d.GetField(ref name, "name");
        d.GetField(ref level, "level");
        d.GetField(ref xp, "xp");
        d.GetField(ref cash, "cash");
        d.GetField(ref chips, "chips");
        d.GetField(ref goldenChips, "goldenChips");
        d.GetField(ref wins, "wins");
        d.GetField(ref highestRep, "highestRep");
        d.GetField(ref city, "city");
        d.GetField(ref isCoOpUnlocked, "isCoOpUnlocked");
        d.GetField(ref isDeathmatchUnlocked, "isDeathmatchUnlocked");
        d.GetField(ref isLeaderboardsShining, "isLeaderboardsShining");
        d.GetField(ref sentCardsTimestamp, "sentCardsTimestamp");
        d.GetField(ref infoStats.num3SlotSpins, "num3SlotSpins");
        d.GetField(ref gf.godfatherId, "godfatherId");
        d.GetField(ref activeDeck, "activeDeck");

        JSONObject c = d["cards"];
        for (int i = 0; i < c.keys.Count; i++)
        {
            // A saved card id that is not in Data/cards makes this lookup throw.
            Card card = cards[c.keys[i]];
            c.list[i].GetField(ref card.level, "level");
            c.list[i].GetField(ref card.count, "count");
            c.list[i].GetField(ref card.isNew, "isNew");
            c.list[i].GetField(ref card.unlocked, "unlocked");
        }

        JSONObject dk = d["decks"];
        // The width comes from the first deck: a longer later deck overflows its row, and a
        // shorter one leaves trailing nulls.
        decks = new string[dk.list.Count, dk.list[0].list.Count];
        for (int i = 0; i < dk.list.Count; i++)
        {
            for (int j = 0; j < dk.list[i].list.Count; j++)
            {
                decks[i, j] = dk.list[i].list[j].str;
            }
        }

        foreach (JSONObject s in d["safes"].list)
        {
            // A saved safe with a tutorialBattle field is rebuilt as a TutorialSafe, and all
            // others as plain Safe; they are appended to the list the constructor left empty.
            safeController.safes.Add(s.HasField("tutorialBattle") ? new TutorialSafe(s) : new Safe(s));
        }

        foreach (JSONObject f in d["ftue"].list)
        {
            // Enum.Parse throws on a name that is not a FtuePart member.
            ftue.Add((FtueFlow.FtuePart)Enum.Parse(typeof(FtueFlow.FtuePart), f.str));
        }

        // Kept here as raw JSON; Serialize writes the current ViceAchievements state, not this
        // field.
        achievements = d["achievements"];
    }
}

using System.Collections.Generic;
using UnityEngine;

// The player's godfather (protector) and the squad chats.
public class GodfatherUtil
{
    public string godfatherId;

    public int numUnreadChatMessages;
    public int numUnreadGFChatMessages;
    public int lastChatTimestamp;
    public int lastGFChatTimestamp;

    // Chat history by chat id (the player's own squad chat is the player's userid, the godfather chat the godfather's).
    public Dictionary<string, List<JSONObject>> chats = new Dictionary<string, List<JSONObject>>();

    private const int REP_PER_BONUS_STEP = 1000;
    private const int MAX_BONUS_STEPS = 10;
    private const float BONUS_PER_STEP = 0.05f;

    public string GetGodfatherId()
    {
        return godfatherId;
    }

    public bool HasGodfather()
    {
        return !string.IsNullOrEmpty(godfatherId);
    }

    public List<JSONObject> GetChatMessageListForMessage(JSONObject message)
    {
        string chatId = message["chatid"].str;
        if (!chats.ContainsKey(chatId))
        {
            chats[chatId] = new List<JSONObject>();
        }
        return chats[chatId];
    }

    // Cash multiplier a godfather's reputation gives: +5% per 1000 reputation, up to +50%.
    public float GetCashMultiplierFromRep(int rep)
    {
        return 1f + Mathf.Min(Mathf.Max(rep, 0) / REP_PER_BONUS_STEP, MAX_BONUS_STEPS) * BONUS_PER_STEP;
    }

    public string GetCashMultiplierPercentFromRep(int rep)
    {
        return "+" + Mathf.RoundToInt((GetCashMultiplierFromRep(rep) - 1f) * 100f) + "%";
    }
}

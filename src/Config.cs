/*
 * Loads Data/config once, at construction. The "custom" section is flattened into a string
 * dictionary, and three sections are kept as JSON for the upgrade and safe tables.
 */
using System.Collections.Generic;
using UnityEngine;

// The game's remote config, read from Data/config.json.
public class Config
{
    public bool isInitialized;

    private Dictionary<string, string> custom = new Dictionary<string, string>();
    private JSONObject cardUpgradeConfig;
    private JSONObject safePricesConfig;
    private JSONObject safeContentConfig;

    public Config()
    {
        JSONObject data = new JSONObject(GSResources.Load<TextAsset>("Data/config").text);
        JSONObject customData = data["custom"];
        for (int i = 0; i < customData.keys.Count; i++)
        {
            // keys and list are parallel, and each value is taken from its string field.
            custom[customData.keys[i]] = customData.list[i].str;
        }
        cardUpgradeConfig = data["card_upgrade"];
        safePricesConfig = data["safe_prices"];
        safeContentConfig = data["safe_content"];
        isInitialized = true;
    }

    public bool ContainsCustomKey(string key)
    {
        return custom.ContainsKey(key);
    }

    public string GetCustom(string key)
    {
        string value;
        // A missing key gives null.
        return custom.TryGetValue(key, out value) ? value : null;
    }

    public int GetCustomInt(string key)
    {
        // A missing key passes null to int.Parse, which throws, and non-numeric text throws
        // FormatException.
        return int.Parse(GetCustom(key));
    }

    public JSONObject GetCardUpgradeConfig()
    {
        return cardUpgradeConfig;
    }

    public JSONObject GetSafePricesConfig()
    {
        return safePricesConfig;
    }

    public JSONObject GetSafeContentConfig()
    {
        return safeContentConfig;
    }
}

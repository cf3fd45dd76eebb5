/*
 * Reads one card's definition from a JSON object. Cost and deploy time are read as ints and
 * widened to long. Rarity, type and display type must match enum names exactly, with case, or
 * parsing throws. The icon is looked up by name in the UI spritesheet.
 */
using UnityEngine;

// A card's definition, as listed in Data/cards.json.
public class CardObject
{
    public string title;
    public string description;
    public Rarity rarity;
    public long summonCost;
    public int numUnits = 1;
    public long deployTime;
    public int city;
    public CardType type;
    public UnitDisplayType displayType;
    public Sprite icon;

    public CardObject(JSONObject data)
    {
        // Fields read by ref keep their starting values when the JSON lacks them; numUnits stays
        // 1.
        int cost = 0;
        int deploy = 0;
        string iconName = string.Empty;
        data.GetField(ref title, "title");
        data.GetField(ref description, "description");
        data.GetField(ref cost, "summonCost");
        data.GetField(ref numUnits, "numUnits");
        data.GetField(ref deploy, "deployTime");
        data.GetField(ref city, "city");
        data.GetField(ref iconName, "icon");
        rarity = (Rarity)System.Enum.Parse(typeof(Rarity), data["rarity"].str);
        type = (CardType)System.Enum.Parse(typeof(CardType), data["type"].str);
        displayType = (UnitDisplayType)System.Enum.Parse(typeof(UnitDisplayType), data["displayType"].str);
        summonCost = cost;
        deployTime = deploy;
        icon = new Spritesheet(Spritesheet.Name.UI).GetSprite(iconName);
    }
}

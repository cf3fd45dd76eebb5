using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's achievements, loaded from Data/achievements. A report goes to every achievement of
/// its type, and their progress goes on to the platform's achievements. The state is kept with the
/// player's saved state, keyed by achievement id.
/// </summary>
public class ViceAchievements : Singleton<ViceAchievements>
{
    public enum Type
    {
        MatchWin,
        SlotsSpin,
        CardUpgrade,
        WinStreak,
        CardCollection,
        SafeOpening,
        GoonCount,
        CardGift,
        CardExchange,
        ReputationDuel,
        ReputationRumble,
        ReputationCoop
    }

    // Config type names that differ from the enum's.
    private static readonly Dictionary<string, Type> configTypes = new Dictionary<string, Type>
    {
        { "MatchWins", Type.MatchWin },
        { "SlotSpins", Type.SlotsSpin },
        { "CardUpgrades", Type.CardUpgrade },
        { "CardsCollection", Type.CardCollection }
    };

    private Dictionary<Type, List<Achievement>> achievements = new Dictionary<Type, List<Achievement>>();

    public ViceAchievements()
    {
        JSONObject config = new JSONObject(GSResources.Load<TextAsset>("Data/achievements").text);
        foreach (JSONObject item in config.list)
        {
            string typeName = item["type"].str;
            Type type = configTypes.ContainsKey(typeName) ? configTypes[typeName] : (Type)System.Enum.Parse(typeof(Type), typeName);
            Achievement achievement = new Achievement();
            achievement.LoadConfig(item);
            if (!achievements.ContainsKey(type))
            {
                achievements[type] = new List<Achievement>();
            }
            achievements[type].Add(achievement);
        }
        JSONObject saved = Singleton<GameContext>.Instance.Player.achievements;
        if (saved != null)
        {
            Deserialize(saved);
        }
    }

    public void RecordProgress(Type type, IAchievementProgressValue value)
    {
        if (!achievements.ContainsKey(type))
        {
            return;
        }
        foreach (Achievement achievement in achievements[type])
        {
            achievement.RecordProgress(value);
            // The platform holds one achievement per type: its progress is the last tier's.
            Singleton<ViceSocial>.Instance.RecordProgress(type, achievement.tiers[achievement.tiers.Length - 1].progress.GetProgress());
        }
    }

    public JSONObject Serialize()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        foreach (List<Achievement> list in achievements.Values)
        {
            foreach (Achievement achievement in list)
            {
                json.AddField(achievement.achievementId, achievement.Serialize());
            }
        }
        return json;
    }

    public void Deserialize(JSONObject json)
    {
        foreach (List<Achievement> list in achievements.Values)
        {
            foreach (Achievement achievement in list)
            {
                if (json.HasField(achievement.achievementId))
                {
                    achievement.Deserialize(json[achievement.achievementId]);
                }
            }
        }
    }
}

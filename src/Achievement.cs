using System.Collections.Generic;
using System.Linq;
using LocalizedString;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One achievement loaded from config. Its tiers are completed in order, and skulls counts the
/// tiers already completed.
/// </summary>
public class Achievement
{
	public struct Tier
	{
		public string description;

		public int chips;

		public int experience;

		public IAchievementProgress progress;
	}

	public bool isLoaded { get; private set; }

	public string icon { get; private set; }

	public string achievementId { get; private set; }

	public string name { get; private set; }

	public int skulls { get; private set; }

	public Tier[] tiers { get; private set; }

	public Achievement()
	{
		isLoaded = false;
	}

	public void LoadConfig(JSONObject config)
	{
		icon = config["icon"].str;
		JSONObject jSONObject = config["name"];
		achievementId = jSONObject["value"].str;
		// achievementId keeps the raw config value, used for ids. The displayed name is translated
		// through the config key.
		name = achievementId.T(jSONObject["key"].str);
		skulls = 0;
		LoadTiers(config["tiers"].list, config["type"].str);
		isLoaded = true;
	}

	public void RecordProgress(IAchievementProgressValue progressValue)
	{
		if (!isLoaded)
		{
			return;
		}
		for (int i = 0; i < tiers.Length; i++)
		{
			tiers[i].progress.RecordProgress(progressValue);
		}
		// Skulls advance only through consecutive completed tiers from the current one. One report
		// can raise several popups: at skulls 1 with tiers 1 and 2 done, two popups show and
		// skulls ends at 3.
		while (tiers.Length > skulls && tiers[skulls].progress.IsCompleted())
		{
			// Must come before the increment, because the popup reads tiers[skulls] as the tier
			// just completed.
			ShowAchievementPopup();
			skulls++;
		}
	}

	public string GetAchievementId(int numSkulls)
	{
		// A saved id of "x" with 2 skulls gives "x_2".
		return $"{achievementId}_{numSkulls}";
	}

	public JSONObject Serialize()
	{
		// Before LoadConfig there are no tiers, so null is returned.
		if (!isLoaded)
		{
			return null;
		}
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		jSONObject.AddField("skulls", skulls);
		JSONObject jSONObject2 = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < tiers.Length; i++)
		{
			jSONObject2.Add(tiers[i].progress.Serialize());
		}
		jSONObject.AddField("progress", jSONObject2);
		return jSONObject;
	}

	public void Deserialize(JSONObject json)
	{
		// Ignored until LoadConfig has built the tiers. Saved progress entries map to tiers by
		// index.
		if (isLoaded)
		{
			skulls = (int)json.GetField("skulls").n;
			List<JSONObject> list = json["progress"].list;
			for (int i = 0; i < list.Count && i < tiers.Length; i++)
			{
				tiers[i].progress.Deserialize(list[i]);
			}
		}
	}

	private void LoadTiers(List<JSONObject> tiersList, string type)
	{
		tiers = new Tier[tiersList.Count];
		for (int i = 0; i < tiersList.Count; i++)
		{
			tiersList[i].GetField(ref tiers[i].chips, "chips");
			tiersList[i].GetField(ref tiers[i].experience, "exp");
			JSONObject field = tiersList[i].GetField("goal");
			tiers[i].progress = Singleton<AchievementProgressFactory>.Instance.CreateProgressByType(type, field);
			tiers[i].description = Singleton<AchievementProgressFactory>.Instance.GetDescriptionByType(type, field);
			// Progress can already be complete on creation. Skulls ends as the last completed
			// index plus one.
			if (tiers[i].progress.IsCompleted())
			{
				skulls = i + 1;
			}
		}
	}

	private void ShowAchievementPopup()
	{
		GameObject original = GSResources.Load<GameObject>("Prefabs/UI/Popups/AchievementPopup");
		GameObject gameObject = GameObject.Find("Canvas");
		// Without a Canvas or an initialized player no popup appears, but the caller still
		// advances skulls.
		if (gameObject == null || !Singleton<GameContext>.Instance.Player.IsInitialized())
		{
			return;
		}
		GameObject gameObject2 = Object.Instantiate(original, gameObject.transform, false);
		gameObject2.transform.FindDeepChild("Title").GetComponent<Text>().text = name;
		gameObject2.transform.FindDeepChild("Description").GetComponent<Text>().text = tiers[skulls].description;
		gameObject2.transform.FindDeepChild("Icon").GetComponent<Image>().sprite = new Spritesheet(Spritesheet.Name.UI).GetSprite(icon);
		gameObject2.transform.FindDeepChild("Chips").GetComponent<Text>().text = tiers[skulls].chips.ToString();
		gameObject2.transform.FindDeepChild("XP").GetComponent<Text>().text = tiers[skulls].experience.ToString();
		AchievementPopup popup = gameObject2.GetComponent<AchievementPopup>();
		popup.achievementId = GetAchievementId(skulls);
		popup.chipsReward = tiers[skulls].chips;
		popup.experienceReward = tiers[skulls].experience;
		popup.tier = skulls;
		// The new popup takes the sibling slot of a popup with a lower tier, so that earlier popup
		// stays drawn above it.
		AchievementPopup firstOrDefault = Object.FindObjectsOfType<AchievementPopup>().FirstOrDefault((AchievementPopup p) => p.tier < popup.tier);
		if (firstOrDefault != null)
		{
			popup.transform.SetSiblingIndex(firstOrDefault.transform.GetSiblingIndex());
		}
		// Lights skulls 1 through skulls+1, counting the tier being shown.
		for (int i = 0; i < skulls + 1; i++)
		{
			Image image = gameObject2.transform.FindDeepChild($"Skull{i + 1}").GetComponent<Image>();
			image.color = Color.white;
		}
	}
}

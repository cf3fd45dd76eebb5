/*
 * Holds one achievement: its config-loaded name and icon, plus ordered tiers that each pair a
 * reward with a progress tracker built by AchievementProgressFactory from the achievement's type
 * and that tier's goal. LoadConfig must run first, because until it sets isLoaded, RecordProgress
 * and Deserialize do nothing and Serialize returns null. Every recorded value is passed to every
 * tier's tracker. skulls counts the tiers passed and advances one tier at a time, with a popup for
 * each. Serialize and Deserialize save and restore skulls and each tier's progress in tier order.
 */
using System.Collections.Generic;
using System.Linq;
using LocalizedString;
using UnityEngine;
using UnityEngine.UI;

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
		JSONObject nameJson = config["name"];
		achievementId = nameJson["value"].str;
		name = achievementId.T(nameJson["key"].str);
		// Reset before LoadTiers, which may raise it for tiers whose trackers are already
		// complete.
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
		// A single call can pass several tiers. For example, with skulls 0 and tiers 0 and 1 both
		// complete, two popups are shown and skulls ends at 2. The popup runs before the increment
		// because it reads tiers[skulls] as the tier just passed, and the length check stops the
		// loop after the last tier.
		while (tiers.Length > skulls && tiers[skulls].progress.IsCompleted())
		{
			ShowAchievementPopup();
			skulls++;
		}
	}

	/// <summary>
	/// For example, an id "x" with 2 skulls gives "x_2".
	/// </summary>
	public string GetAchievementId(int numSkulls)
	{
		return $"{achievementId}_{numSkulls}";
	}

	public JSONObject Serialize()
	{
		if (!isLoaded)
		{
			return null;
		}
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("skulls", skulls);
		JSONObject progressJson = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < tiers.Length; i++)
		{
			progressJson.Add(tiers[i].progress.Serialize());
		}
		json.AddField("progress", progressJson);
		return json;
	}

	public void Deserialize(JSONObject json)
	{
		if (isLoaded)
		{
			skulls = (int)json.GetField("skulls").n;
			List<JSONObject> list = json["progress"].list;
			// Stops at the shorter of the saved list and the tier array, so tiers beyond the saved
			// data keep their current progress.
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
			JSONObject goal = tiersList[i].GetField("goal");
			tiers[i].progress = Singleton<AchievementProgressFactory>.Instance.CreateProgressByType(type, goal);
			tiers[i].description = Singleton<AchievementProgressFactory>.Instance.GetDescriptionByType(type, goal);
			// skulls ends as one past the last tier that is already complete when created, such as
			// a card-collection tier seeded from cards the player has already unlocked.
			if (tiers[i].progress.IsCompleted())
			{
				skulls = i + 1;
			}
		}
	}

	private void ShowAchievementPopup()
	{
		GameObject prefab = GSResources.Load<GameObject>("Prefabs/UI/Popups/AchievementPopup");
		GameObject canvas = GameObject.Find("Canvas");
		// When this returns early no popup appears, but RecordProgress still increments skulls.
		if (canvas == null || !Singleton<GameContext>.Instance.Player.IsInitialized())
		{
			return;
		}
		GameObject popupObject = Object.Instantiate(prefab, canvas.transform, false);
		popupObject.transform.FindDeepChild("Title").GetComponent<Text>().text = name;
		popupObject.transform.FindDeepChild("Description").GetComponent<Text>().text = tiers[skulls].description;
		popupObject.transform.FindDeepChild("Icon").GetComponent<Image>().sprite = new Spritesheet(Spritesheet.Name.UI).GetSprite(icon);
		popupObject.transform.FindDeepChild("Chips").GetComponent<Text>().text = tiers[skulls].chips.ToString();
		popupObject.transform.FindDeepChild("XP").GetComponent<Text>().text = tiers[skulls].experience.ToString();
		AchievementPopup popup = popupObject.GetComponent<AchievementPopup>();
		popup.achievementId = GetAchievementId(skulls);
		popup.chipsReward = tiers[skulls].chips;
		popup.experienceReward = tiers[skulls].experience;
		popup.tier = skulls;
		// Moves the new popup to the sibling index of an open popup with a lower tier, placing it
		// earlier in the canvas hierarchy than that popup. The new popup's own equal tier excludes
		// it from the match.
		AchievementPopup lowerTierPopup = Object.FindObjectsOfType<AchievementPopup>().FirstOrDefault((AchievementPopup p) => p.tier < popup.tier);
		if (lowerTierPopup != null)
		{
			popup.transform.SetSiblingIndex(lowerTierPopup.transform.GetSiblingIndex());
		}
		// Lights skulls + 1 icons, so for skulls 1 (the second tier) Skull1 and Skull2 turn white.
		for (int i = 0; i < skulls + 1; i++)
		{
			Image image = popupObject.transform.FindDeepChild($"Skull{i + 1}").GetComponent<Image>();
			image.color = Color.white;
		}
	}
}

/*
 * A reward safe of a given type and city, with an unlock state, that can roll and grant its
 * contents. Open picks one content list from the drop table chosen by type and
 * SafeUtils.GetCityCheck and rolls each entry. It adds the cards and a random amount of gold to
 * the local player and records one safe-opening achievement. State round-trips through JSON, with
 * the enums stored as their names.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Safe {

	public enum Type { None, Regular, Reinforced, Titanium, Golden, Skull, Emerald }

	public enum Status { Locked, Unlocking, Unlocked }

	public Type type;
	public int city;
	public Status status;
	public int startTime; // when the unlock ends (seconds)

	public Safe(JSONObject data) {
		Deserialize(data);
	}

	public Safe(Type type, int city, Status status) {
		this.type = type;
		this.city = city;
		this.status = status;
	}

	// Rolls one content list of the safe's table, grants its cards and gold; cardId -> amount, with "Gold".
	public virtual Dictionary<string, int> Open(int multiplier=1) {
		Dictionary<string, int> cardsWon = new Dictionary<string, int>();
		int cityCheck = SafeUtils.GetCityCheck(type, city);
		SafeUtils.SafeContentList list = SafeUtils.RollContentList(SafeUtils.DropTables[type][cityCheck].content);
		foreach (SafeUtils.SafeContent content in list.list) {
			KeyValuePair<string, int> roll = SafeUtils.RollSafeContent(content, city);
			// Rolls of zero are dropped, so they never appear in the result.
			if (roll.Value > 0) {
				// Repeated card ids add up, and the multiplier scales each roll: rolls of 3 and 2
				// for one card at multiplier 2 give 10.
				cardsWon[roll.Key] = (cardsWon.ContainsKey(roll.Key) ? cardsWon[roll.Key] : 0) + roll.Value * multiplier;
			}
		}

		Player player = Singleton<GameContext>.Instance.Player;
		foreach (string k in cardsWon.Keys) {
			player.cards[k].AddCards(cardsWon[k]);
		}

		KeyValuePair<int, int> m = SafeUtils.GetMinMaxGoldInSafe(type, city);
		// The integer UnityEngine.Random.Range excludes the max, so gold runs from min to max
		// minus one before the multiplier; it draws from Unity's random, not the match Rand.
		int gold = UnityEngine.Random.Range(m.Key, m.Value) * multiplier;
		player.AddCash(gold);
		// Added after the cards are granted, so the loop over card ids never looks up Gold in the
		// player's cards.
		cardsWon["Gold"] = gold;

		ViceAchievements.Instance.RecordProgress(ViceAchievements.Type.SafeOpening, new CountProgressValue(1));
		return cardsWon;
	}

	public virtual int GetRemainingUnlockTime() {
		switch (status) {
		case Status.Locked:
			// A locked safe reports its full unlock duration, or 0 for a type with no entry.
			return SafeUtils.UnlockTimes.ContainsKey(type) ? SafeUtils.UnlockTimes[type] : 0;
		case Status.Unlocking:
			// Clamped at 0 once the end time has passed.
			return Math.Max(0, startTime - Singleton<GameContext>.Instance.Time);
		default:
			return 0;
		}
	}

	public virtual SafeUtils.SafeContentList GetFirstContentList() {
		return SafeUtils.DropTables[type][SafeUtils.GetCityCheck(type, city)].content[0];
	}

	public virtual JSONObject Serialize() {
		JSONObject d = new JSONObject(JSONObject.Type.OBJECT);
		d.AddField("type", type.ToString());
		d.AddField("city", city);
		d.AddField("status", status.ToString());
		d.AddField("startTime", startTime);
		return d;
	}

	public virtual void Deserialize(JSONObject data) {
		// Both names must match enum members exactly, or Parse throws.
		type = (Type)Enum.Parse(typeof(Type), data["type"].str);
		status = (Status)Enum.Parse(typeof(Status), data["status"].str);
		data.GetField(ref city, "city");
		data.GetField(ref startTime, "startTime");
	}

	public override string ToString() {
		return "[Safe] " + type.ToString() + ", " + status.ToString() + ", city: " + city;
	}
}

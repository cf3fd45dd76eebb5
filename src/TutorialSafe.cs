/*
 * A safe for the tutorial whose cards are fixed by the tutorial battle index, with one random pick
 * in battle 2, and whose gold comes from the Regular drop table's range. The battle index is saved
 * alongside the base safe data and read back on load.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class TutorialSafe : Safe {

	public const int TUTORIAL_UNLOCK_TIME = 0; //seconds

	public int tutorialBattle;

	/// <summary>
	/// Reads tutorialBattle in addition to the base data.
	/// </summary>
	public TutorialSafe(JSONObject data):base(data) {
		Deserialize(data);
	}

	/// <summary>
	/// Always a Regular safe for city 0.
	/// </summary>
	public TutorialSafe(Status s, int tutorialBattle):base(Type.Regular, 0, s) {
		this.tutorialBattle = tutorialBattle;
	}

	public override Dictionary<string, int> Open(int multiplier=1) {
		Dictionary<string, int> cardsWon = GetSafeCards();

		foreach(string k in cardsWon.Keys) {
			Singleton<GameContext>.Instance.Player.cards[k].AddCards(cardsWon[k]);
		}

		KeyValuePair<int, int> m = SafeUtils.GetMinMaxGoldInSafe(type, city);
		// Integer Random.Range excludes the upper bound, so gold runs from min to max - 1.
		int gold = UnityEngine.Random.Range(m.Key, m.Value);
		
		Singleton<GameContext>.Instance.Player.AddCash(gold);
		
		// Gold is reported in the same map under the key Gold.
		cardsWon["Gold"] = gold;

		return cardsWon;
	}
	
	public override int GetRemainingUnlockTime() {
		
		// A locked safe reports no remaining time; otherwise the result is startTime minus the
		// current game time, negative once that time has passed.
		if (status==Status.Locked) return 0;
		
		return startTime - Singleton<GameContext>.Instance.Time;
	}

	public override SafeUtils.SafeContentList GetFirstContentList() {
		// Always uses the Regular table at city key 1, whatever this safe's own city.
		return SafeUtils.DropTables[Safe.Type.Regular][1].content[0];
	}
	
	public override JSONObject Serialize() {
		
		JSONObject d = base.Serialize();
		d.AddField("tutorialBattle", tutorialBattle);
		
		return d;
		
	}

	public override void Deserialize(JSONObject data) {
		base.Deserialize(data);
		data.GetField(ref tutorialBattle, "tutorialBattle");
	}
	
	public override string ToString() {
		return string.Format("[TutorialSafe] "+type.ToString()+", "+status.ToString()+", city: "+city);
	}

	private Dictionary<string, int> GetSafeCards() {
		Dictionary<string, int> cards = new Dictionary<string, int>();
		// Battle indices other than 0 to 2 give no cards.
		switch(tutorialBattle) {
		case 0:
			cards.Add("ConnyAndHyde",3);	
			break;
		case 1:
			cards.Add("AirStrike",2);
			cards.Add("JohnyTheFlame",1);
			break;
		case 2:
			cards.Add("JohnyTheFlame",1);
			// TheBlade and TonyTheShotgun each come with a 50% chance.
			if(UnityEngine.Random.value <= .5f) {
				cards.Add("TheBlade",1);
			}else {
				cards.Add("TonyTheShotgun",1);
			}
			break;
		}
		return cards;
	}
}

/*
 * Tracks the distinct ids of unlocked cards and completes once their number reaches targetCount.
 * The counting constructor seeds the list from the player's already-unlocked cards, so a tier can
 * be complete as soon as it is created. Serialize and Deserialize store the id list itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardCollectionProgress : IAchievementProgress
{
	protected int targetCount;

	protected List<string> cards = new List<string>();

	/// <summary>
	/// Lets CardUpgradeProgress set its own fields without seeding from the player's cards.
	/// </summary>
	public CardCollectionProgress()
	{
	}

	public CardCollectionProgress(int cardsCount)
	{
		targetCount = cardsCount;
		Player player = Singleton<GameContext>.Instance.Player;
		foreach (KeyValuePair<string, Card> card in player.cards)
		{
			if (card.Value.unlocked)
			{
				cards.Add(card.Value.id);
			}
		}
	}

	public virtual void RecordProgress(IAchievementProgressValue value)
	{
		Card card = (value as CardCollectionProgressValue).card;
		// The Contains check keeps ids unique, so reporting the same card again adds nothing.
		if (card.unlocked && !cards.Contains(card.id))
		{
			cards.Add(card.id);
		}
	}

	public float GetProgress()
	{
		// A zero target counts as full progress, which also avoids dividing by zero.
		if (targetCount == 0)
		{
			return 1f;
		}
		return Mathf.Min((float)cards.Count / targetCount, 1f);
	}

	public string GetProgressText()
	{
		int shownCount = cards.Count;
		// The text is capped at the target, so 12 cards against a target of 10 show "10/10".
		if (shownCount > targetCount)
		{
			shownCount = targetCount;
		}
		return string.Format("{0}/{1}", shownCount, targetCount);
	}

	public bool IsCompleted()
	{
		return cards.Count >= targetCount;
	}

	public JSONObject Serialize()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		JSONObject cardsJson = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < cards.Count; i++)
		{
			cardsJson.list.Add(JSONObject.CreateStringObject(cards[i]));
		}
		json.AddField("cards", cardsJson);
		return json;
	}

	public void Deserialize(JSONObject json)
	{
		cards.Clear();
		JSONObject cardsJson = json["cards"];
		if (cardsJson != null && cardsJson.IsArray)
		{
			for (int i = 0; i < cardsJson.list.Count; i++)
			{
				cards.Add(cardsJson.list[i].str);
			}
		}
	}
}

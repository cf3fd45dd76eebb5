/// <summary>
/// Counts distinct cards reported at or above a given level. It uses the base parameterless
/// constructor, so no player cards are seeded.
/// </summary>
public class CardUpgradeProgress : CardCollectionProgress
{
	private int level;

	public CardUpgradeProgress(int cardLevel, int cardsCount)
	{
		level = cardLevel;
		targetCount = cardsCount;
	}

	public override void RecordProgress(IAchievementProgressValue value)
	{
		Card card = (value as CardCollectionProgressValue).card;
		if (card.level >= level && !cards.Contains(card.id))
		{
			cards.Add(card.id);
		}
	}
}

/// <summary>
/// Carries the card whose state a card-based progress tracker checks.
/// </summary>
public class CardCollectionProgressValue : IAchievementProgressValue
{
	public Card card;

	public CardCollectionProgressValue(Card card)
	{
		this.card = card;
	}
}

/*
 * Positive only for a non-null card of Unit type, fixed at construction.
 */
using UnityEngine;

public class IsUnitCard : DecisionNode
{
	private Card card;

	public IsUnitCard(Card card)
	{
		this.card = card;
	}

	public override bool IsPositive(AIEnvironment environment)
	{
		if (card != null && card.type == CardType.Unit)
			return true;
		return false;
	}
}

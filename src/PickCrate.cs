/*
 * AI action that plays the cheapest affordable unit card from the hand. It places the card near
 * the bridge where a crate dropped. The play is queued as a command for the step after the current
 * simulation step.
 */
using UnityEngine;
using Lockstep;

public class PickCrate : AIAction
{
	/// <summary>
	/// Fixed-point x of the right bridge; the left bridge uses its negative.
	/// </summary>
	public const long BRIDGE_X = 334234; // 5.1 units

	public PickCrate()
	{
	}

	public override void DoAction(AIEnvironment environment)
	{
		MatchController matchController = environment.matchController;
		int teamId = environment.aiController.teamId;
		long energy = environment.aiMatchProcessor.GetAvailableEnergy();

		// the cheapest unit card that can be paid goes for the crate
		int handId = -1;
		// The cost comparison is strict, so when two cards cost the same, the earlier hand slot is
		// kept.
		for (int i = 0; i < MatchProcessor.HAND_SIZE; i++)
		{
			Card card = environment.aiMatchProcessor.GetCardFromHand(i);
			if (card.type == CardType.Unit && card.GetSummonCost() <= energy
				&& (handId < 0 || card.GetSummonCost() < environment.aiMatchProcessor.GetCardFromHand(handId).GetSummonCost()))
				handId = i;
		}

		if (handId < 0)
			return;

		Vector2d bridge = new Vector2d(environment.hasCrateDroppedOnLeftBridge ? -BRIDGE_X : BRIDGE_X, 0L);
		GameObject prefab = environment.aiMatchProcessor.GetCardFromHand(handId).GetPrefab();
		// The unit goes to the placable spot closest to the bridge centre for this prefab and
		// team.
		Vector2d position = matchController.map.FindClosestPlacablePosition(bridge, prefab, teamId, false);

		UseCardCommand command = new UseCardCommand(teamId, (byte) handId, position);
		matchController.commandManager.collection.AddCommand(matchController.GetComponent<SimStepManager>().SimStep + 1, command);
	}
}

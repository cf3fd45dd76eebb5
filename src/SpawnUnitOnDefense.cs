/*
 * AI action that picks the most expensive affordable unit card in hand that can hit the attackers,
 * and queues a command to play it at a defensive spot on the next simulation step. When
 * groundAttack is false, only cards whose attack targets AirGround qualify. Otherwise any unit
 * whose attack is not limited to buildings qualifies. The spot is a bridge end or a point in front
 * of a tower or the HQ, then moved to the nearest placeable position.
 */
using UnityEngine;
using Lockstep;

public class SpawnUnitOnDefense : AIAction
{
	public const long BRIDGE_X = 334234; // 5.1 units
	public const long DEFENSE_DISTANCE = FixedMath.One * 2; // 2 units in front of a building, towards the river

	public enum Location
	{
		HQ,
		LeftTower,
		RightTower,
		LeftBridge,
		RightBridge
	}

	private bool groundAttack;
	private Location location;

	public SpawnUnitOnDefense(bool groundAttack, Location location)
	{
		this.groundAttack = groundAttack;
		this.location = location;
	}

	public override void DoAction(AIEnvironment environment)
	{
		MatchController matchController = environment.matchController;
		int teamId = environment.aiController.teamId;
		long energy = environment.aiMatchProcessor.GetAvailableEnergy();

		// the strongest unit that can be paid and can hit the attackers
		int handId = -1;
		for (int i = 0; i < MatchProcessor.HAND_SIZE; i++)
		{
			Card card = environment.aiMatchProcessor.GetCardFromHand(i);
			// Skips spells, buildings, and units costing more than the current energy.
			if (card.type != CardType.Unit || card.GetSummonCost() > energy)
				continue;

			AttackModule attackModule = card.GetPrefab().GetComponent<AttackModule>();
			if (!attackModule || attackModule.targetType == AttackModule.TargetType.Building)
				continue;
			if (!groundAttack && attackModule.targetType != AttackModule.TargetType.AirGround)
				continue;

			// Only a strictly higher cost replaces the choice, so ties keep the earlier hand slot.
			if (handId < 0 || card.GetSummonCost() > environment.aiMatchProcessor.GetCardFromHand(handId).GetSummonCost())
				handId = i;
		}

		// With no qualifying card, nothing is queued.
		if (handId < 0)
			return;

		GameObject prefab = environment.aiMatchProcessor.GetCardFromHand(handId).GetPrefab();
		Vector2d position = matchController.map.FindClosestPlacablePosition(GetDefensePosition(environment), prefab, teamId, false);

		UseCardCommand command = new UseCardCommand(teamId, (byte) handId, position);
		// Queued for the step after the current one, which is the next step SimStepManager
		// processes.
		matchController.commandManager.collection.AddCommand(matchController.GetComponent<SimStepManager>().SimStep + 1, command);
	}

	private Vector2d GetDefensePosition(AIEnvironment environment)
	{
		// An HQ at positive y puts the river at lower y, so the offset is negative: an HQ at y =
		// 10 gives -2 units.
		long towardsRiver = environment.hq.position.y > 0 ? -DEFENSE_DISTANCE : DEFENSE_DISTANCE;

		switch (location)
		{
			case Location.LeftBridge: return new Vector2d(-BRIDGE_X, 0L);
			case Location.RightBridge: return new Vector2d(BRIDGE_X, 0L);
		}

		CrownBuilding building = environment.hq;
		// Falls back to the HQ when no non-HQ tower lies on the requested side. For the HQ
		// location no tower matches, so the HQ is always used.
		foreach (CrownBuilding crownBuilding in environment.ownCrownBuildings)
		{
			if (crownBuilding.headquarters)
				continue;
			if ((location == Location.LeftTower && crownBuilding.position.x < 0) || (location == Location.RightTower && crownBuilding.position.x > 0))
				building = crownBuilding;
		}

		// Example: a left tower at (-5, 8) on the upper side gives the spot (-5, 6).
		return new Vector2d(building.position.x, building.position.y + towardsRiver);
	}
}

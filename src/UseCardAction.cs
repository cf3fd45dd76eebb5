/*
 * Picks and plays one card from the AI's hand. On each DoAction with at least 3 energy available,
 * every hand slot is scored by PerformCardEvaluation and then blurred with random value and
 * position noise that grows as skill and reputationSkill fall. One of the cards tied for the best
 * value per cost is chosen at random and, if affordable, queued as a UseCardCommand. The first
 * call also fixes a command delay in steps and scales the player's energy multiplier from the
 * skill values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Lockstep;
using System.Linq;
using CnControls;

public class UseCardAction : AIAction
{
	/// <summary>
	/// Each multiplier turns missing skill (1 - skill) into a noise size or a delay; the REP
	/// variants apply to reputationSkill.
	/// </summary>
	public const float POSITION_INACCURACY_MULTIPLIER = 2f;
	public const float POSITION_INACCURACY_REP_MULTIPLIER = 3f;
	public const float EXTRA_VALUE_MULTIPLIER = 1.5f;
	public const float EXTRA_VALUE_REP_MULTIPLIER = 3f;
	public const float ACTION_DELAY_MULTIPLIER = 8f;
	public const float ACTION_DELAY_REP_MULTIPLIER = 20f;

	/// <summary>
	/// Keeps the delay and energy scaling to one run per instance, because the energy multiplier is
	/// changed on the match processor itself.
	/// </summary>
	public bool initialized = false;

	private uint actionDelaySteps = 0;

	private List<CardEvaluation> evaluatedCards = new List<CardEvaluation>();

	public class CardEvaluation
	{
		public string name;
		public int handId;
		public Vector2d position;
		public float value;

		public int cost;
		public float valuePerCost;

		public CardEvaluation() { }

		public override string ToString()
		{
			return string.Format ("[CardEvaluation: name={0}, handId={1}, position={2}, value={3}, valuePerCost={4}]", name, handId, position, value, valuePerCost);
		}
	}

	public UseCardAction()
	{
	}

	public override void DoAction (AIEnvironment environment)
	{
		evaluatedCards.Clear ();

		if (!initialized) {
			initialized = true;

			float actionDelay = 0;
			// Example: skill 0.5 and reputationSkill 0.75 give 0.5 * 8 + 0.25 * 20 = 9 delay
			// steps; full skill in both gives 0.
			actionDelay += Mathf.Clamp01 (1f - environment.aiController.skill) * ACTION_DELAY_MULTIPLIER;
			actionDelay += Mathf.Clamp01 (1f - environment.aiController.reputationSkill) * ACTION_DELAY_REP_MULTIPLIER;
			actionDelaySteps = (uint) Mathf.RoundToInt (actionDelay);

			// Multiplies the stored energy multiplier, in fixed point, by reputationSkill mapped
			// from 0..1 onto 0.5..1.
			environment.aiMatchProcessor.energyMultiplier = FixedMath.Mul (environment.aiMatchProcessor.energyMultiplier, FixedMath.Create (environment.aiController.reputationSkill.Map (0, 1, 0.5f, 1f)));
		}

		CardEvaluation currentEval = null;

		int highestCost = 0;
		float highestValuePerCost = 0;

		// Below 3 available energy nothing is evaluated, the list stays empty and no card is
		// played this call.
		bool enoughForOptimalUse = environment.aiMatchProcessor.GetAvailableEnergy ().ToInt () >= 3;

		// Evaluate all cards
		if (enoughForOptimalUse)
		{
			for (int i = 0; i < MatchProcessor.HAND_SIZE; i++)
			{
				CardEvaluation eval = EvaluateCard (i, environment);
				// Noise only ever raises valuePerCost. At skill 0.6 a card gains up to 0.4 * 1.5 =
				// 0.6, so weaker AIs can rank poor cards first.
				float randomInaccuracy = UnityEngine.Random.Range (0f, (1f - environment.aiController.skill) * EXTRA_VALUE_MULTIPLIER);
				eval.valuePerCost += randomInaccuracy;
				// Position jitter is a random point in a circle of radius (1 - skill) * 2.
				eval.position += new Vector2d(UnityEngine.Random.insideUnitCircle * (1f - environment.aiController.skill) * POSITION_INACCURACY_MULTIPLIER);

				if (environment.aiController.reputationSkill < 1f) {
					eval.valuePerCost += UnityEngine.Random.Range (0f, (1f - environment.aiController.reputationSkill) * EXTRA_VALUE_REP_MULTIPLIER);
					eval.position += new Vector2d(UnityEngine.Random.insideUnitCircle * (1f - environment.aiController.reputationSkill) * POSITION_INACCURACY_REP_MULTIPLIER);
				}

				evaluatedCards.Add (eval);

				if (eval.valuePerCost > highestValuePerCost) {
					highestValuePerCost = eval.valuePerCost;
				}

				if (eval.cost > highestCost) {
					highestCost = eval.cost;
				}
			}
		}


		// choose highest valuePerCost card
		currentEval = evaluatedCards.Where (e => Mathf.Approximately (e.valuePerCost, highestValuePerCost)).Random ();

		// if any available and can afford, use that card
		if (currentEval != null && currentEval.cost <= environment.aiMatchProcessor.GetAvailableEnergy ().ToInt ())
		{
			// The card is played when its noisy value per cost reaches 1.4, or when stored energy
			// covers the most expensive card in hand. For example, a value of 1.2 with energy 5
			// and a top cost of 6 waits.
			if (currentEval.valuePerCost >= 1.4 || environment.aiMatchProcessor.energy.ToInt () >= highestCost) {
				UseCardCommand command = new UseCardCommand (environment.aiController.teamId, (byte) currentEval.handId, currentEval.position);

				MatchController matchController = GameObject.FindObjectOfType<MatchController> ();
				// The command is scheduled for the next simulation step plus actionDelaySteps, so
				// a less skilled AI acts later.
				matchController.commandManager.collection.AddCommand (matchController.GetComponent<SimStepManager> ().SimStep + 1 + actionDelaySteps, command);
			}
		}
	}

	/// <summary>
	/// Fills in the slot's name, index and whole-number cost, then sets value and position
	/// according to the card's type.
	/// </summary>
	public CardEvaluation EvaluateCard(int handId, AIEnvironment environment) {
		Card card = environment.aiMatchProcessor.GetCardFromHand (handId);
		CardEvaluation eval = new CardEvaluation ();
		eval.name = card.GetName ();
		eval.handId = handId;
		eval.cost = card.GetSummonCost ().ToInt ();

		PerformCardEvaluation (card, environment, eval);

		return eval;
	}

	/// <summary>
	/// Unit and building cards start with value equal to their cost, so valuePerCost starts at 1
	/// and each adjustment shifts it by that amount divided by cost. For example, a 4-cost building
	/// placed while not defending scores (4 + 2) / 4 = 1.5.
	/// </summary>
	private CardEvaluation PerformCardEvaluation(Card card, AIEnvironment environment, CardEvaluation eval) {
		GameObject prefab = card.GetPrefab ();
		int teamId = environment.aiController.teamId;

		eval.value = card.GetSummonCost ().ToFloat ();

		// Detect if defending or attacking
		bool isDefending = false;
		foreach (Unit enemy in environment.enemyUnits) {
			// Both sides are squared distances, so the danger radius is squared to match; any
			// enemy this close to the HQ makes the scoring defensive.
			if (environment.hq.position.SqrDistance (enemy.position) <= AIEnvironment.DANGER_DIST_FROM_HQ * AIEnvironment.DANGER_DIST_FROM_HQ)
			{
				isDefending = true;
				break;
			}
		}

		// Detect closest unit
		Unit closestEnemy = null;
		// closestEnemy stays null when there are no enemies, but it is only read while defending,
		// and defending needs at least one enemy.
		long lowestDistanceToHq = long.MaxValue;
		foreach (Unit enemy in environment.enemyUnits) {
			long distToHq = environment.hq.position.SqrDistance (enemy.position);
			if (distToHq < lowestDistanceToHq) {
				lowestDistanceToHq = distToHq;
				closestEnemy = enemy;
			}
		}

		// Evaluate the card based on type
		if (card.type == CardType.Unit)
		{
			AttackModule attackModule = prefab.GetComponent<AttackModule> ();
			// Building-targeting units always aim at the living enemy crown building with the
			// lowest health; defending only costs them value.
			if (attackModule.targetType == AttackModule.TargetType.Building) {
				if (isDefending) {
					// Defending with a building units
					eval.value -= 2;
				}

				// Target the lowest health enemy crown building
				CrownBuilding lowestHealthCrownBuilding = null;
				long lowestHealthValue = long.MaxValue;
				foreach (CrownBuilding building in environment.enemyCrownBuildings) {
					if (building.alive && building.GetHealth () < lowestHealthValue) {
						lowestHealthValue = building.GetHealth ();
						lowestHealthCrownBuilding = building;
					}
				}
				eval.position = lowestHealthCrownBuilding.position;
			}
			else {
				// The lerp uses FixedMath.POINT_FIVE, which places the unit midway between the
				// closest enemy and the HQ.
				if (isDefending) {
					// Defending with non-building units
					if (closestEnemy.type == MapObject.Type.Air && attackModule.targetType == AttackModule.TargetType.AirGround) {
						// best outcome if the AI picks a card that can target air when the closest enemy unit is in the air
						eval.value += 4;
					}

					// Position slightly towards the closest enemy
					eval.position = new Vector2d(
						FixedMath.Lerp (closestEnemy.position.x, environment.hq.position.x, FixedMath.POINT_FIVE), 
						FixedMath.Lerp (closestEnemy.position.y, environment.hq.position.y, FixedMath.POINT_FIVE)
					);
				}
				else {
					// Send units into battle near the HQ on our side
					eval.position = environment.hq.position + new Vector2d (UnityEngine.Random.Range (-1.5f, 1.5f), UnityEngine.Random.Range (-1.5f, 1.5f));
				}
			}

			// Every unit placement, aimed or random, is moved to the nearest position the map
			// allows for this prefab and team.
			eval.position = environment.matchController.map.FindClosestPlacablePosition (eval.position, prefab, teamId, false);
		}
		else if (card.type == CardType.Building) {
			if (isDefending)
			{
				// Defending with building units, do not do it
				eval.value -= 2;
			}
			else {
				eval.value += 2;
			}

			// A building goes between a random own crown building and a random enemy one, at a
			// fixed fraction of the way from the enemy position toward ours.
			Vector2d randomOurSide = environment.ownCrownBuildings.Random ().position;
			Vector2d randomEnemySide = environment.enemyCrownBuildings.Random ().position;
			eval.position = new Vector2d (
				FixedMath.Lerp (randomEnemySide.x, randomOurSide.x, 72089L), 
				FixedMath.Lerp (randomEnemySide.y, randomOurSide.y, 72089L)
			);

		} else if (card.type == CardType.Spell)
		{
			Spell spell = prefab.GetComponent<Spell> ();
			// This random point within 5 units of the origin on each axis is kept when no target
			// scores.
			Vector2d position = new Vector2d (
				UnityEngine.Random.Range (-5f, 5f), 
				UnityEngine.Random.Range (-5f, 5f)
			);

			if (spell is DamageSpell) {
				DamageSpell dmgSpell = (spell as DamageSpell);
				long valuePoint = 0;

				// Target the lowest health enemy crown building if one can be destroyed
				CrownBuilding lowestHealthCrownBuilding = environment.enemyCrownBuildings.Find (
					c => (c.headquarters || environment.matchController.IsOvertime) && c.GetHealth() <= dmgSpell.damage
				);
				// Find takes the first matching building in list order. A killable headquarters,
				// or any killable crown building in overtime, gets a fixed large score so the
				// spell outranks other cards.
				if (lowestHealthCrownBuilding != null) {
					valuePoint = 10000000L;
					position = lowestHealthCrownBuilding.position;
				}

				// If no building can be killed, target where the most units will be in the future
				// Else if a building can be killed, increase the propability to generate that action by setting the value to a higher number
				if (valuePoint == 0) {
					foreach (Unit unit in environment.enemyUnits) {
						// Save CPU-time by using a cached position instead of getting all the interpolated positions
						Vector2d pos = unit.position;

						long unitValuePoint = dmgSpell.GetPotentialDamageInPosition (teamId, pos, environment.matchController.simulator);
						// With >= the last unit with the top score wins, even a score of 0. The
						// aim point leads the unit by its last movement delta times the spell
						// delay.
						if (unitValuePoint >= valuePoint) {
							valuePoint = unitValuePoint;
							position = pos + unit.GetLastMovedDistanceDelta() * dmgSpell.delay;
						}
					}
				}

				eval.position = position;
				eval.value = valuePoint.ToFloat() / 100;

			} 
			else if (spell is AreaLastingSpell) {
				AreaLastingSpell areaLastingSpell = (spell as AreaLastingSpell);
				long valuePoint = 0;

				// Candidates are map objects without an attack module, or with a target in range.
				// Allies qualify for a buff and damageable enemies otherwise, and later ties win.
				foreach (SimObject obj in environment.matchController.simulator.GetSimObjects().Values) {
					MapObject mapObject = obj as MapObject;
					AttackModule attackModule = mapObject ? mapObject.GetAttackModule () : null;
					if (mapObject) {
						if (!attackModule || attackModule.GetGotTargetInAttackRange()) {
							if ((areaLastingSpell.buff && mapObject.IsOnSameTeam (teamId)) || (!areaLastingSpell.buff && mapObject.DoesTakeDamageFromTeam (teamId))) {
								long unitValuePoint = areaLastingSpell.GetPotentialValueInPosition (teamId, mapObject.position, environment.matchController.simulator);
								if (unitValuePoint >= valuePoint) {
									valuePoint = unitValuePoint;
									position = mapObject.position;
								}
							}
						}
					}
				}

				eval.position = position;
				eval.value = valuePoint.ToFloat();

			} else if (spell is SacrificeSpell) {
				SacrificeSpell sacrificeSpell = (spell as SacrificeSpell);
				long valuePoint = 0;

				foreach (SimObject obj in environment.matchController.simulator.GetSimObjects().Values) {
					Unit unit = obj as Unit;
					// Only living, non-summoned units of the AI's own team are candidate spots.
					if (unit && unit.alive && unit.team == teamId && !unit.IsSummoned)
					{
						long unitValuePoint = sacrificeSpell.GetPotentialValueInPosition (teamId, unit.position, environment.matchController.simulator);
						if (unitValuePoint >= valuePoint) {
							valuePoint = unitValuePoint;
							position = unit.position;
						}
					}
				}

				eval.position = position;
				eval.value = valuePoint.ToFloat();
			}
		}

		eval.valuePerCost = eval.value / eval.cost;
		return eval;
	}
}

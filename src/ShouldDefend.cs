/*
 * Randomly decides whether to defend, based on the number of enemies minus the friendly units
 * standing above y = 2.
 */
using UnityEngine;
using Lockstep;

public class ShouldDefend : DecisionNode
{
	public ShouldDefend()
	{
	}

	public override bool IsPositive(AIEnvironment environment)
	{
		int friendlyOnOurSide = 0;
		for(int i = 0; i < environment.friendlyUnits.Count; i++)
		{
			if (environment.friendlyUnits [i].position.y.ToFloat () > 2)
				friendlyOnOurSide++;
		}

		// The chance to defend grows with this surplus: 0 with enemies present gives about 25%, 1
		// gives 50%, 2 gives 75%, and more always defends. A negative surplus never defends.
		int unitsToDefendAgaints = environment.enemyUnits.Count - friendlyOnOurSide;

		if (unitsToDefendAgaints >= 0)
		{
			if (unitsToDefendAgaints == 0 && environment.enemyUnits.Count > 0 && Random.value > 0.75f) // Just to raise the skill level!!
				return true;
			if (unitsToDefendAgaints == 1 && Random.value > 0.5f)
				return true;
			if (unitsToDefendAgaints == 2 && Random.value > 0.25f)
				return true;
			if (unitsToDefendAgaints > 2)
				return true;
		}

		return false;
	}
}

/*
 * Positive when any tracked enemy stands above y = 2; it is false when there are no enemies.
 */
using UnityEngine;
using Lockstep;

public class HasEnemyCrossedTheBridge : DecisionNode
{
	public HasEnemyCrossedTheBridge()
	{
	}

	public override bool IsPositive(AIEnvironment environment)
	{
		for(int i = 0; i < environment.enemyUnits.Count; i++)
			if(environment.enemyUnits[i].position.y.ToFloat() > 2)
				return true;

		return false;
	}
}

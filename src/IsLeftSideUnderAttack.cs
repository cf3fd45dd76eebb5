/*
 * Positive when at least one enemy, and at least half of all enemies rounded up, stand left of x =
 * 0. For example, 3 of 5 enemies are needed.
 */
using UnityEngine;

public class IsLeftSideUnderAttack : DecisionNode
{
	public IsLeftSideUnderAttack()
	{
	}

	public override bool IsPositive(AIEnvironment environment)
	{
		int leftSideCounter = 0;

		for(int i = 0; i < environment.enemyUnits.Count; i++)
		{
			if(environment.enemyUnits[i].position.x.ToFloat() < 0)
				leftSideCounter++;
		}

		if(leftSideCounter == 0 || leftSideCounter < Mathf.CeilToInt(environment.enemyUnits.Count / 2f))
			return false;

		return true;
	}
}

/*
 * Positive when any enemy stands above y = 7 with x strictly between -4 and 4; it is false when
 * there are no enemies.
 */
using UnityEngine;
using Lockstep;

public class IsHQUnderAttack : DecisionNode
{
	public IsHQUnderAttack()
	{
	}

	public override bool IsPositive(AIEnvironment environment)
	{
		for(int i = 0; i < environment.enemyUnits.Count; i++)
			if(environment.enemyUnits[i].position.y.ToFloat() > 7 && environment.enemyUnits[i].position.x.ToFloat() < 4 && environment.enemyUnits[i].position.x.ToFloat() > -4)
				return true;

		return false;
	}
}

/*
 * Positive when UpdateState found a spawned crate on either bridge.
 */
using UnityEngine;

public class HasCrateDropped : DecisionNode
{
	public HasCrateDropped()
	{
	}

	public override bool IsPositive(AIEnvironment environment)
	{
		return environment.HasCrateDropped();
	}
}

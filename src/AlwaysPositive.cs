/*
 * Decision node whose test always passes, so its action always runs.
 */
using UnityEngine;

public class AlwaysPositive : DecisionNode
{
	public AlwaysPositive()
	{
	}

	public override bool IsPositive(AIEnvironment environment)
	{
		return true;
	}
}

/*
 * Base class for decision-tree actions that run against the AI's environment.
 */
using UnityEngine;

public abstract class AIAction
{
	protected AIAction()
	{
	}

	public abstract void DoAction(AIEnvironment environment);
}

/*
 * Positive when the AI player's whole-number energy meets the threshold given at construction.
 */
using UnityEngine;

public class HasEnergy : DecisionNode
{
	private int energy;

	public HasEnergy(int energy)
	{
		this.energy = energy;
	}

	public override bool IsPositive(AIEnvironment environment)
	{
		return environment.aiMatchProcessor.energy.ToInt() >= energy;
	}
}

/*
 * Single-node tree with an always-positive root that holds one UseCardAction. Every decision
 * therefore returns that same instance, and its initialized flag persists across decisions.
 */
using UnityEngine;

public class FakePlayerDifficulty : DecisionTree
{
	private DecisionNode startNode;
	private DecisionNode currentNode;

	public FakePlayerDifficulty()
	{
		startNode = new AlwaysPositive ();
		startNode.action = new UseCardAction ();

		ResetCurrentNode();
	}

	protected override void ResetCurrentNode()
	{
		this.currentNode = startNode;
	}

	protected override DecisionNode GetCurrentNode()
	{
		return this.currentNode;
	}

	protected override void SetNextNode(DecisionNode node)
	{
		currentNode = node;
	}
}

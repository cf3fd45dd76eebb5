/*
 * Walks a decision tree from its start node until a node yields an action, and returns null if a
 * branch runs out first.
 */
using UnityEngine;

public abstract class DecisionTree
{
	public virtual AIAction MakeDecision(AIEnvironment environment)
	{
		AIAction action = null;

		ResetCurrentNode();
		DecisionNode currentNode = GetCurrentNode();

		while(action == null && currentNode != null)
		{
			if(currentNode.IsPositive(environment))
			{
				// An action on the taken side wins over that side's child node, so a node with an
				// action never continues down the tree on that side.
				if(currentNode.HasAction())
					action = currentNode.action;
				else
					currentNode = currentNode.positiveNode;
			}
			else
			{
				if(currentNode.HasNegativeAction())
					action = currentNode.negativeAction;
				else
					currentNode = currentNode.negativeNode;
			}

			SetNextNode(currentNode);
		}

		return action;
	}

	protected abstract void ResetCurrentNode();
	protected abstract DecisionNode GetCurrentNode();
	protected abstract void SetNextNode(DecisionNode node);
}

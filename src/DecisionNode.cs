/// <summary>
/// Tree node whose test picks a branch; each branch holds an action, otherwise a child node.
/// </summary>
public abstract class DecisionNode
{
	public DecisionNode positiveNode;
	public DecisionNode negativeNode;
	public AIAction action;
	public AIAction negativeAction;

	public abstract bool IsPositive(AIEnvironment environment);

	public virtual bool HasAction()
	{
		return this.action != null;
	}

	public virtual bool HasNegativeAction()
	{
		return this.negativeAction != null;
	}
}

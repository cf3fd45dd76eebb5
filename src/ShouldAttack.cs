/// <summary>
/// Test that always fails, sending the walk to its negative branch.
/// </summary>
public class ShouldAttack : DecisionNode
{
	public ShouldAttack()
	{
	}

	public override bool IsPositive(AIEnvironment environment)
	{
		return false;
	}
}

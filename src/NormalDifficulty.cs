/*
 * Builds the normal AI's fixed decision tree and walks it from ShouldDefend on each decision. When
 * defending, it checks whether enemies crossed the bridge and then which area is threatened: the
 * HQ, the left or right tower, or the left or right bridge. It answers there with a ground or
 * non-ground SpawnUnitOnDefense. Otherwise a dropped crate is picked up. When neither applies, the
 * walk reaches ShouldAttack, which fails and has no negative branch, so the tree returns null and
 * nothing is done.
 */
using UnityEngine;
using Lockstep;

public class NormalDifficulty : DecisionTree
{
	private DecisionNode startNode;
	private DecisionNode currentNode;

	public NormalDifficulty()
	{
		startNode = new ShouldDefend ();

		HasEnemyCrossedTheBridge hasEnemyCrossedTheBridge = new HasEnemyCrossedTheBridge();
		IsHQUnderAttack isHQUnderAttack = new IsHQUnderAttack();
		// Two separate instances are needed because each node holds only one pair of branches; one
		// serves enemies that crossed the bridge and the other serves enemies that did not.
		IsLeftSideUnderAttack isLeftSideUnderAttack1 = new IsLeftSideUnderAttack();
		IsLeftSideUnderAttack isLeftSideUnderAttack2 = new IsLeftSideUnderAttack();
		HasCrateDropped hasCrateDropped = new HasCrateDropped ();

		hasCrateDropped.action = new PickCrate ();
		ShouldAttack attack = new ShouldAttack ();


		startNode.positiveNode = hasEnemyCrossedTheBridge;
		startNode.negativeNode = hasCrateDropped;

		hasEnemyCrossedTheBridge.positiveNode = isHQUnderAttack;
		hasEnemyCrossedTheBridge.negativeNode = isLeftSideUnderAttack2;

		isHQUnderAttack.positiveNode = GetSpawnUnitOnDefenseBranch(SpawnUnitOnDefense.Location.HQ);
		isHQUnderAttack.negativeNode = isLeftSideUnderAttack1;

		isLeftSideUnderAttack1.positiveNode = GetSpawnUnitOnDefenseBranch(SpawnUnitOnDefense.Location.LeftTower);
		isLeftSideUnderAttack1.negativeNode = GetSpawnUnitOnDefenseBranch(SpawnUnitOnDefense.Location.RightTower);

		isLeftSideUnderAttack2.positiveNode = GetSpawnUnitOnDefenseBranch(SpawnUnitOnDefense.Location.LeftBridge);
		isLeftSideUnderAttack2.negativeNode = GetSpawnUnitOnDefenseBranch(SpawnUnitOnDefense.Location.RightBridge);

		hasCrateDropped.negativeNode = attack;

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

	/// <summary>
	/// Each call builds a fresh leaf node. Its ground-attack test over the matching region chooses
	/// between SpawnUnitOnDefense with true or with false for the same location. Everywhere is only
	/// the fallback for an unmapped location.
	/// </summary>
	private DecisionNode GetSpawnUnitOnDefenseBranch(SpawnUnitOnDefense.Location location)
	{
		IsGroundAttack.Location loc = IsGroundAttack.Location.Everywhere;

		switch(location)
		{
			case SpawnUnitOnDefense.Location.HQ: loc = IsGroundAttack.Location.HQ; break;
			case SpawnUnitOnDefense.Location.LeftTower: loc = IsGroundAttack.Location.LeftTower; break;
			case SpawnUnitOnDefense.Location.RightTower: loc = IsGroundAttack.Location.RightTower; break;
			case SpawnUnitOnDefense.Location.LeftBridge: loc = IsGroundAttack.Location.LeftBridge; break;
			case SpawnUnitOnDefense.Location.RightBridge: loc = IsGroundAttack.Location.RightBridge; break;
		}

		IsGroundAttack isGroundAttack = new IsGroundAttack(loc);
		isGroundAttack.action = new SpawnUnitOnDefense(true, location);
		isGroundAttack.negativeAction = new SpawnUnitOnDefense(false, location);

		return isGroundAttack;
	}
}

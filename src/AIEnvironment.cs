/*
 * Holds the match as the AI sees it. The constructor subscribes to unit spawns and sorts the
 * default crown buildings into the AI's own buildings (noting its headquarters) and enemy
 * buildings it can damage. Spawned units go into the friendly or enemy list and leave it through
 * their onDeath callback. UpdateState runs before each decision and only recomputes the crate
 * flags, which start false on every call.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIEnvironment
{
	public const long DANGER_DIST_FROM_HQ = 393216; // 6 units

	public MatchProcessor aiMatchProcessor;
	public MatchController matchController;
	public AIController aiController;
	public List<Unit> enemyUnits = new List<Unit>();
	public List<Unit> friendlyUnits = new List<Unit>();
	public bool hasCrateDroppedOnLeftBridge;
	public bool hasCrateDroppedOnRightBridge;
	public bool hasUnitsSpawned;

	public CrownBuilding hq;
	public List<CrownBuilding> ownCrownBuildings = new List<CrownBuilding>();
	public List<CrownBuilding> enemyCrownBuildings = new List<CrownBuilding>();

	public AIEnvironment(MatchController matchController, AIController aiController)
	{
		this.matchController = matchController;
		this.aiController = aiController;
		matchController.onUnitSpawned += SpawnedUnit;

		// players is indexed by teamId, so teamId must be a valid player index.
		aiMatchProcessor = matchController.players [aiController.teamId];

		foreach (var building in matchController.defaultBuildings) {
			SimObject obj = building.GetComponent<SimObject> ();

			if (obj is CrownBuilding) {
				CrownBuilding cb = obj as CrownBuilding;
				if (cb.team == aiController.teamId) {
					ownCrownBuildings.Add (cb);

					if (cb.headquarters) {
						hq = cb;
					}
				} else if (cb.DoesTakeDamageFromTeam (aiController.teamId)) {
					enemyCrownBuildings.Add (cb);
				}
			}
		}
	}

	public void UpdateState()
	{
		this.hasCrateDroppedOnLeftBridge = false;
		this.hasCrateDroppedOnRightBridge = false;

		Crate crate = GameObject.FindObjectOfType<Crate> ();
		if (crate != null && crate.IsSpawned()) {
			CrateDropped (crate.position);
		}
	}

	public void SpawnedUnit(Unit unit)
	{
		if (unit.IsOnSameTeam(aiController.teamId))
			FriendlySpawnedUnit(unit);
		else
			EnemySpawnedUnit(unit);
	}

	private void EnemySpawnedUnit(Unit unit)
	{
		unit.onDeath += OnUnitDeath;
		this.enemyUnits.Add(unit);
		this.hasUnitsSpawned = true;
	}
	private void FriendlySpawnedUnit(Unit unit)
	{
		unit.onDeath += OnUnitDeath;
		this.friendlyUnits.Add(unit);
	}

	public void CrateDropped(Vector2d position)
	{
		// A crate left of x = 0 marks the left bridge; anything else, including x = 0 exactly,
		// marks the right bridge.
		if (position.x.ToFloat () < 0)
			hasCrateDroppedOnLeftBridge = true;
		else
			hasCrateDroppedOnRightBridge = true;
	}

	public bool HasCrateDropped()
	{
		return this.hasCrateDroppedOnLeftBridge || this.hasCrateDroppedOnRightBridge;
	}

	public void OnUnitDeath(Unit unit)
	{
		// The enemy list is tried first; a unit found in neither list is ignored.
		if (!this.enemyUnits.Remove(unit))
		{
			this.friendlyUnits.Remove(unit);
		}
	}
}

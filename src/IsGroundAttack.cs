/*
 * Tests whether ground units make up most of the enemies inside one rectangular map region. The
 * rectangle is fixed at construction from the Location value. Each check filters enemyUnits to
 * that rectangle, with inclusive edges, and counts how many are of Ground type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Lockstep;

public class IsGroundAttack : DecisionNode
{
	private Location location;
	private Vector2[] bounds;

	public IsGroundAttack(Location location)
	{
		this.location = location;
		this.bounds = GetLocationBounds();
	}

	public override bool IsPositive(AIEnvironment environment)
	{
		List<Unit> enemiesInBounds = new List<Unit>();

		for(int i = 0; i < environment.enemyUnits.Count; i++)
		{
			Unit unit = environment.enemyUnits[i];

			// Edges are inclusive, so a unit exactly at x = 0 or y = 2 counts for both
			// neighbouring regions.
			if(unit.position.x.ToFloat() >= bounds[0].x && unit.position.x.ToFloat() <= bounds[1].x &&
			   unit.position.y.ToFloat() >= bounds[0].y && unit.position.y.ToFloat() <= bounds[1].y)
			{
				enemiesInBounds.Add(unit);
			}
		}

		int groundEnemyCounter = 0;

		for(int i = 0; i < enemiesInBounds.Count; i++)
		{
			if(enemiesInBounds[i].type == MapObject.Type.Ground)
				groundEnemyCounter++;
		}

		// The test needs at least one ground enemy and at least half of those inside, rounded up.
		// With 5 enemies inside, CeilToInt(2.5) = 3 ground units are required; with none inside
		// the result is false.
		if(groundEnemyCounter == 0 || groundEnemyCounter < Mathf.CeilToInt(enemiesInBounds.Count / 2f))
			return false;

		return true;
	}

	private Vector2[] GetLocationBounds()
	{
		// Index 0 is the minimum corner and index 1 the maximum.
		Vector2[] bounds = new Vector2[2];

		switch(this.location)
		{
			case Location.Everywhere: bounds[0] = new Vector2(-20, -20); bounds[1] = new Vector2(20, 20); break;
			case Location.HQ: bounds[0] = new Vector2(-4, 7); bounds[1] = new Vector2(4, 20); break;
			case Location.LeftTower: bounds[0] = new Vector2(-20, 2); bounds[1] = new Vector2(0, 20); break;
			case Location.RightTower: bounds[0] = new Vector2(0, 2); bounds[1] = new Vector2(20, 20); break;
			case Location.LeftBridge: bounds[0] = new Vector2(-20, -20); bounds[1] = new Vector2(0, 2); break;
			case Location.RightBridge: bounds[0] = new Vector2(0, -20); bounds[1] = new Vector2(20, 2); break;
		}

		return bounds;
	}

	public enum Location
	{
		Everywhere,
		HQ,
		LeftTower,
		RightTower,
		LeftBridge,
		RightBridge
	}
}

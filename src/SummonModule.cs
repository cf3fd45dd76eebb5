/*
 * Spawns units in front of its owner at intervals. Step time accumulates, and each full interval
 * spawns amount units of the prefab, half a unit apart and centred across the owner's front, at a
 * level offset from the owner's.
 */
using Lockstep;
using UnityEngine;

public class SummonModule : MonoBehaviour
{
    public GameObject unitPrefab;
    [Tooltip("Summoned units are this many levels above the owner's level minus one")]
    public int summonLevel = 1;
    [FixedNumber]
    public long summonInterval = FixedMath.One * 5;
    public int amount = 1;

    private MapObject owner;
    private long timer;
    private int level = 1;

    void Awake() {
        owner = GetComponent<MapObject>();
    }

    public void InitStats(int level) {
        this.level = level;
    }

    // every interval the units appear side by side in front of the owner
    public void Simulate(long delta) {
        timer += delta;
        if (timer < summonInterval) {
            return;
        }
        // Subtracting instead of zeroing carries the leftover time into the next interval.
        timer -= summonInterval;
        long forward = owner.GetRadius() + FixedMath.One / 2;
        // Team 0's front is toward positive y; the other team's is toward negative y.
        Vector2d front = owner.position + new Vector2d(0L, owner.team == 0 ? forward : -forward);
        for (int i = 0; i < amount; i++) {
            // The offsets are centred: amount 3 gives -0.5, 0 and +0.5 units, and amount 2 gives
            // -0.25 and +0.25.
            Vector2d pos = front + new Vector2d((2 * i - (amount - 1)) * FixedMath.One / 4, 0L);
            // Example: a level 2 owner with summonLevel 1 spawns level 2 units. The prefab must be
            // a Unit for the IsSummoned write below.
            Unit unit = owner.simulator.Spawn(unitPrefab, pos, owner.team, level + summonLevel - 1, true) as Unit;
            unit.IsSummoned = true;
        }
    }
}

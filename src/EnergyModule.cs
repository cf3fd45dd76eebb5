/*
 * Gives the owner's team one energy token each interval of simulated time. The timer keeps the
 * remainder: with interval 5 and delta 2, after three steps the timer is 6, one token is given and
 * 1 is left. At most one token is given per step.
 */
using Lockstep;
using UnityEngine;

public class EnergyModule : MonoBehaviour
{
    [FixedNumber]
    [Tooltip("Seconds between two tokens")]
    public long interval = FixedMath.One * 5;

    private MapObject owner;
    private long timer;

    void Awake() {
        owner = GetComponent<MapObject>();
    }

    public void Simulate(long delta) {
        timer += delta;
        if (timer >= interval) {
            timer -= interval;
            MatchProcessor processor = (MatchProcessor)owner.simulator.GetCommandProcessor(owner.team);
            processor.AddEnergy(FixedMath.One, false);
        }
    }
}

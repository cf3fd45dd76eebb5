/*
 * Base of every simulated object. It holds an id that the Simulator assigns, a fixed-point
 * position, and empty virtual hooks that Simulator.Step calls phase by phase, plus a per-frame
 * RenderUpdate.
 */
using Lockstep;
using UnityEngine;

public class SimObject : MonoBehaviour
{
    [HideInInspector] public int id;
    public Vector2d position;

    public virtual void OnCreate(Simulator simulator) {
    }

    public virtual void InitStats(int level) {
    }

    public virtual void EarlySimulate(long delta) {
    }

    public virtual void Simulate(long delta) {
    }

    public virtual void CheckCollisions() {
    }

    public virtual void LateSimulate(long delta) {
    }

    public virtual void RenderUpdate(float progress) {
    }

    /// <summary>
    /// Zero by default; Unit overrides it for its overlap and range checks.
    /// </summary>
    public virtual long GetRadius() {
        return 0;
    }
}

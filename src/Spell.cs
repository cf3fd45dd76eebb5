/*
 * Base of spells in the simulation. Setup places the spell at its target, and OnCreate binds the
 * simulator and starts the animator with the team and delay. The Simulate, RenderUpdate, OnExecute
 * and Finish hooks forward to a child SpellAnimator only when one exists and visuals are enabled.
 * Subclasses decide when to call OnExecute and Finish.
 */
using Lockstep;
using UnityEngine;

public class Spell : SimObject
{
    [FixedNumber]
    [Tooltip("Seconds from the cast until the spell takes effect")]
    public long delay;

    [HideInInspector] public Vector2d targetPosition;
    [HideInInspector] public int team;

    protected Map map;
    protected Simulator simulator;
    protected SpellAnimator spellAnimator;

    protected virtual void Awake() {
        spellAnimator = GetComponentInChildren<SpellAnimator>();
    }

    public virtual void Setup(Vector2d targetPos, Map map, int team = 0) {
        targetPosition = targetPos;
        // The simulation position starts equal to the target position.
        position = targetPos;
        this.map = map;
        this.team = team;
    }

    public override void OnCreate(Simulator simulator) {
        this.simulator = simulator;
        if (spellAnimator && simulator.VisualsEnabled()) {
            spellAnimator.Setup(team, delay);
            spellAnimator.PostSetup();
        }
    }

    public override void Simulate(long delta) {
        if (spellAnimator && simulator.VisualsEnabled()) {
            spellAnimator.Simulate(delta);
        }
    }

    public override void RenderUpdate(float progress) {
        if (spellAnimator && simulator.VisualsEnabled()) {
            spellAnimator.RenderUpdate(progress);
        }
    }

    protected void OnExecute(Vector3 worldPos, float size) {
        if (spellAnimator && simulator.VisualsEnabled()) {
            spellAnimator.OnExecute();
        }
    }

    // the spell's work is done: its visual finishes and the spell leaves the simulation
    protected void Finish() {
        if (spellAnimator && simulator.VisualsEnabled()) {
            spellAnimator.OnFinished();
        }
        // After deletion the spell is no longer stepped or rendered. The Simulator also destroys
        // its GameObject, because it keeps only crown buildings.
        simulator.DeleteObject(id);
    }
}

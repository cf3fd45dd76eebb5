/*
 * Base of the simulated objects on the map. An object is set up with a position, map and team,
 * waits out deployTime, then each tick drives whichever attack, summon, energy and speed modules
 * sit on the same GameObject. Stats scale with card level through InitStats, damage passes an
 * optional shield before reaching health, and death fires the OnDeathEffect and the death
 * animation. Animations play only while the simulator has visuals enabled.
 */
using Lockstep;
using UnityEngine;

public class MapObject : SimObject
{
    public enum Type
    {
        Ground, Air, Building
    }
    public enum ObjectMaterial
    {
        Normal, Metalic
    }

    private static readonly long LEVEL_BOOST = FixedMath.One / 10; // +10% for every level above 1

    [Header("[ Map Object ]")]
    public Type type;
    public ObjectMaterial material;
    [FixedNumber]
    public long maxHealth = FixedMath.One * 100;
    [FixedNumber]
    [Tooltip("Seconds from spawn until the object starts to act")]
    public long deployTime;
    [FixedNumber]
    [Tooltip("What the object is worth in tokens (AI evaluation, sacrifice)")]
    public long tokenValue;
    public Vector2 visualOffset;

    [HideInInspector] public int team;
    [HideInInspector] public bool alive;
    [HideInInspector] public long speedModifier = FixedMath.One;
    [HideInInspector] public Simulator simulator;
    [HideInInspector] public SpineAnimator animator;
    [HideInInspector] public AudioSource audioSource;

    protected Map map;
    protected bool deployed;
    protected long health;
    private long deployTimer;
    private MapObject killer;

    protected virtual void Awake() {
        animator = GetComponentInChildren<SpineAnimator>();
        audioSource = GetComponent<AudioSource>();
        // Full health before any InitStats call; InitStats raises maxHealth by level and refills
        // health again.
        health = maxHealth;
    }

    public virtual void Setup(Vector2d startingPos, Map map, int team = 0, bool ignoreZone = false) {
        this.position = startingPos;
        this.map = map;
        this.team = team;
        alive = true;
        deployed = false;
        deployTimer = deployTime;
        transform.position = position.ToVector3();
    }

    public override void OnCreate(Simulator simulator) {
        this.simulator = simulator;
        if (animator && simulator.VisualsEnabled()) {
            animator.Setup(this);
        }
    }

    public override void InitStats(int level) {
        maxHealth = BoostByLevel(maxHealth, level);
        health = maxHealth;
        if (GetAttackModule()) {
            GetAttackModule().InitStats(level);
        }
        if (GetSummonModule()) {
            GetSummonModule().InitStats(level);
        }
        if (GetSpeedModule()) {
            GetSpeedModule().InitStats(level);
        }
        if (GetComponent<ShieldModule>()) {
            GetComponent<ShieldModule>().InitStats(level);
        }
        if (GetComponent<OnDeathEffect>()) {
            GetComponent<OnDeathEffect>().InitStats(level);
        }
    }

    public virtual void Deploy() {
        deployed = true;
    }

    public override void EarlySimulate(long delta) {
        // Movement starts only after deployment, like the modules run in Simulate.
        if (deployed && GetSpeedModule()) {
            GetSpeedModule().EarlySimulate(delta);
        }
    }

    public override void Simulate(long delta) {
        // The countdown loses delta each tick and the object acts on the tick the timer reaches
        // zero: with deployTime 1 and delta 0.5, the first tick waits and the second deploys and
        // runs the modules.
        if (!deployed) {
            deployTimer -= delta;
            if (deployTimer > 0) {
                return;
            }
            Deploy();
        }
        if (GetAttackModule()) {
            GetAttackModule().Simulate(delta);
        }
        if (GetSummonModule()) {
            GetSummonModule().Simulate(delta);
        }
        if (GetEnergyModule()) {
            GetEnergyModule().Simulate(delta);
        }
    }

    public long GetHealth() {
        return health;
    }

    public long GetMaxHealth() {
        return maxHealth;
    }

    public long GetTokenValue() {
        return tokenValue;
    }

    public bool IsOnSameTeam(int team) {
        return this.team == team;
    }

    // team -1 belongs to nobody (e.g. a building's own decay) and hurts everyone
    public bool DoesTakeDamageFromTeam(int team) {
        return this.team != team;
    }

    public virtual long GetFinalDamage(Damage damage) {
        long dmg = damage.damage;
        ShieldModule shield = GetComponent<ShieldModule>();
        if (shield && shield.HasHealth()) {
            // The shield absorbs up to its remaining health: 30 damage against a 20-point shield
            // lets 10 through, and 15 against 20 lets none.
            dmg = System.Math.Max(0, dmg - shield.health);
        }
        return dmg;
    }

    public void TakeDamage(Damage damage) {
        // Dead objects ignore further hits, so Die runs at most once.
        if (!alive) {
            return;
        }
        // The damage that gets through is worked out before the shield takes the full raw amount;
        // in the other order it would be measured against the already reduced shield.
        long dmg = GetFinalDamage(damage);
        ShieldModule shield = GetComponent<ShieldModule>();
        if (shield && shield.HasHealth()) {
            shield.TakeDamage(damage.damage);
        }
        health -= dmg;
        // Self damage lowers health without the hit animation.
        if (damage.type != Damage.Type.Self && animator && simulator.VisualsEnabled()) {
            animator.OnDamageTaken();
        }
        if (health <= 0) {
            health = 0;
            // The killer is stored before Die so the OnDeathEffect is handed the object that dealt
            // the last blow.
            killer = damage.owner;
            Die(damage.team);
        }
    }

    protected virtual void Die(int damageDealer) {
        alive = false;
        if (GetComponent<OnDeathEffect>()) {
            GetComponent<OnDeathEffect>().Execute(killer);
        }
        if (animator && simulator.VisualsEnabled()) {
            animator.OnDie();
        }
    }

    public void ResetModifiers() {
        // FixedMath.One is the neutral factor of 1.
        speedModifier = FixedMath.One;
    }

    /// <summary>
    /// Adds a tenth of the value per level above 1: 100 health at level 3 becomes 100 + 10 * 2 =
    /// 120, and level 1 leaves it as is.
    /// </summary>
    public static long BoostByLevel(long value, int level) {
        return value + FixedMath.Mul(value, LEVEL_BOOST) * (level - 1);
    }

    public AttackModule GetAttackModule() {
        return GetComponent<AttackModule>();
    }

    public SummonModule GetSummonModule() {
        return GetComponent<SummonModule>();
    }

    public SpeedModule GetSpeedModule() {
        return GetComponent<SpeedModule>();
    }

    public EnergyModule GetEnergyModule() {
        return GetComponent<EnergyModule>();
    }
}

/*
 * Runs one attack behaviour for the MapObject it sits on, once per simulation tick. Simulate
 * counts down two timers: cooldown sets the attack rate and animationCooldown sets the length of
 * the attack animation. While the animation runs, the code emits damage once, when the elapsed
 * time reaches Delay. Once the animation ends, the module keeps its target or finds a new one.
 * Units with no target in range path toward one in seek range. Damage goes to the simulator as
 * Damage objects, and bullets, hit effects, sounds and animator flags are only visuals.
 */
using Lockstep;
using System.Collections;
using UnityEngine;

public class AttackModule : MonoBehaviour
{
    public enum Type
    {
        Target, Position, SelfPosition
    }
    public enum TargetType
    {
        Ground,
        AirGround,
        Building
    }
    // INITIALIZATIONS

    [HideInInspector] public MapObject owner;
    public Type type = Type.Target;
    public TargetType targetType;
    
    [FixedNumber]
    [Tooltip("Delay for creating damage and projectile(if exists) since start of attack")]
    public long delay;

    [FixedNumber]
    public long damage;
    [FixedNumber]
    public long damageDelay = 0;
    [FixedNumber]
    [Tooltip("Imaginary projectile speed for dynamic damage delay calculations. 0 means disabled")]
    public long dynamicDelaySpeed = 0; 
    [FixedNumber]
    [Tooltip("The AOE radius of the damage instance")]
    public long radius = 0;

    [FixedNumber]
    public long attackRange;
    [FixedNumber]
    [Tooltip("This value is added to attack range to get real seek range")]
    public long seekRange;

    [FixedNumber]
    public long attackRate;
    [FixedNumber]
    public long animationLength;
    
    [FixedNumber]
    protected long cooldown; // set in InitAttack()
    
    [HideInInspector]
    [FixedNumber]
    public long animationCooldown;
    public string specialAttackAnimation = string.Empty;

    /// <summary>
    /// Starts true so nothing is emitted before the first StartAttack; StartAttack clears it and
    /// TryCreateDamage sets it again, limiting each attack to one Damage.
    /// </summary>
    protected bool createdDamage = true;

    [HideInInspector]
    public MapObject target;
    /// <summary>
    /// Whether a target existed at the end of the previous search tick, used to reset the unit's
    /// path only on the tick the target is lost.
    /// </summary>
    private bool hadTarget;

    public GameObject bulletPrefab;
    [Tooltip("Position bullet prefab to the position of the specified bone")]
    public string bulletAttachBone;
    [Tooltip("Instant hit effect created on target position (after damage delay)")]
    public GameObject hitPrefab;
    public SoundEvent attackSound;
    public SoundEvent attackSoundMetalic;

    /// <summary>
    /// Result of the latest attack-range check, exposed through GetGotTargetInAttackRange.
    /// </summary>
    private bool gotTargetInAttackRange;

    /// <summary>
    /// Virtual so subclasses can derive timing from other data; all timing checks in this class
    /// read these properties rather than the raw fields.
    /// </summary>
    protected virtual long Delay => delay;
    public virtual long AttackRate => attackRate;
    protected virtual long AnimationLength => animationLength;

    //////////////////////////////////////////////    UNITY METHODS    /////////////////////////////////////////////

    void Awake()
    {
        owner = GetComponent<MapObject>();

        // Logs an error when the damage point is not strictly earlier than both the attack rate
        // and the animation length.
        if (Delay >= AttackRate || Delay >= AnimationLength) {
            Debug.LogError(owner.id + " " + owner.name + "Attack module delay longer than attack rate or animation length. Module will not deal damage!");
        }
    }

    //////////////////////////////////////////////    SIMULATION METHODS    ////////////////////////////////////////

    public virtual void Simulate(long delta)
    {
        var speedMod = owner.speedModifier;

        #region COUNTDOWNS
        if (cooldown > 0)
        {
            // Multiplying by the speed modifier makes slowed or hasted owners tick their cooldown
            // slower or faster; when it first reaches zero the building animator leaves its
            // cooling-down pose.
            cooldown -= FixedMath.Mul(delta, speedMod);
            if (cooldown <= 0)
            {
                CrownBuilding b = owner as CrownBuilding;
                if (b && b.animator) {
                    CrownBuildingAnimator buildingAnimator = b.animator as CrownBuildingAnimator;
                    buildingAnimator.coolingDown = false;
                    buildingAnimator.UpdateAnimation();
                }
            }
        }
        if (animationCooldown > 0) {
            animationCooldown -= FixedMath.Mul(delta, speedMod);
            // For single-target attacks the animation is cut short as soon as the target is gone
            // or dead; area attacks (radius > 0) play it out.
            if (animationCooldown > 0
            && radius == 0) { // if it is an aoe type, allow to finish animation
                if (!target || !target.alive) {
                    animationCooldown = 0;
                }
            }
            if (animationCooldown <= 0 && owner.simulator.VisualsEnabled()) {
                Unit u = owner as Unit;
                if (u && u.animator) {
                    UnitAnimator unitAnimator = u.animator as UnitAnimator;
                    unitAnimator.attacking = false;
                    unitAnimator.UpdateAnimation();
                }
                CrownBuilding b = owner as CrownBuilding;
                if (b && b.animator) {
                    CrownBuildingAnimator buildingAnimator = b.animator as CrownBuildingAnimator;
                    buildingAnimator.attacking = false;
                    buildingAnimator.UpdateAnimation();
                }
            }
        }
        #endregion COUNTDOWNS

        #region ATTACKING
        if (target) {
            // Called every tick while a target exists so damage fires at the right moment
            // mid-animation.
            TryCreateDamage();
        }

        // must make sure animationCooldown <= 0 otherwise will try to chase targets while attacking
        if (animationCooldown <= 0) {
            gotTargetInAttackRange = true;
            // The current target is kept when still valid and in range; otherwise a full scan
            // replaces it.
            if (!target || !IsValidTarget(target) || !IsInAttackRange(target)) {
                gotTargetInAttackRange = SearchForTargetsInAttackRange();
            }
            if (gotTargetInAttackRange) {
                // if target in attack range
                if (cooldown <= 0) {
                    // Only starts when the cooldown has run out, so a target in range during
                    // cooldown just waits.
                    StartAttack(target);
                }
            } else if (owner is Unit) {
                Unit unit = owner as Unit;

                bool seekingTarget = true;
                if (!target || !IsValidTarget(target) || !IsInSeekRange(target)) {
                    seekingTarget = SearchForTargetsInSeekRange();
                }

                if (seekingTarget) {
                    // Re-pathed every tick toward the target's current position, so the unit
                    // follows a moving target.
                    unit.FindPathTo(target.position);
                }
                else {
                    target = null;
                }
                // we lost target
                if (hadTarget && !seekingTarget) {
                    // Only on the tick the target disappears, so a unit that never had one keeps
                    // whatever path it has.
                    unit.ResetPath();
                }
            }
            // no target and owner is not a unit - do nothing
            hadTarget = target != null;
        }
        #endregion ATTACKING
    }

    public virtual void StartAttack(MapObject target) {
        createdDamage = false;
        // Adding keeps leftover overshoot: a cooldown of -0.02 becomes 0.98 with an AttackRate of
        // 1, so the average rate does not drift with tick size.
        cooldown += AttackRate;               // cooldown is set when attack starts
        animationCooldown = AnimationLength;

        // Covers a Delay of zero, where damage must be emitted on the starting tick itself.
        TryCreateDamage();
        // Metallic targets prefer the metallic sound and fall back to the normal one when it is
        // not set.
        if (target.material == MapObject.ObjectMaterial.Metalic) {
            if (attackSoundMetalic != null) {
                attackSoundMetalic.Play(owner.audioSource);
            }
            else if (attackSound != null) {
                attackSound.Play(owner.audioSource);
            }
        
        } else if (attackSound != null) {
            attackSound.Play(owner.audioSource);
        }

        // VISUALS
        if (!owner.simulator.VisualsEnabled()) {
            return;
        }

        Vector2d position = target.position - owner.position;
        // Facing angle in radians from owner to target, passed to the animators to pick a
        // direction.
        float angle = FixedMath.Trig.Atan2(position.y, position.x).ToFloat();
        
        Unit u = owner as Unit;
        if (u && u.animator) {
            UnitAnimator unitAnimator = u.animator as UnitAnimator;
            unitAnimator.moving = false;
            unitAnimator.attacking = true;
            UnitAnimatorStartAttack(unitAnimator, angle);
        }
        CrownBuilding b = owner as CrownBuilding;
        if (b && b.animator) {
            CrownBuildingAnimator buildingAnimator = b.animator as CrownBuildingAnimator;
            buildingAnimator.attacking = true;
            buildingAnimator.coolingDown = true;
            buildingAnimator.OnChangedDirection(angle);
        }
    }

    /// <summary>
    /// Returns the first matching object in the enumeration order of GetSimObjects().Values, not
    /// the nearest one, and stores it as target.
    /// </summary>
    public bool SearchForTargetsInAttackRange() {
        foreach (SimObject obj in owner.simulator.GetSimObjects().Values) {
            if (obj is MapObject) {
                MapObject target = (MapObject)obj;
                if (IsValidTarget(target) && IsInAttackRange(target)) {
                    this.target = target;
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Same scan as SearchForTargetsInAttackRange but with the wider seek range; on failure target
    /// is left unchanged.
    /// </summary>
    public bool SearchForTargetsInSeekRange() {
        foreach (SimObject obj in owner.simulator.GetSimObjects().Values) {
            if (obj is MapObject) {
                MapObject target = (MapObject)obj;
                if (IsValidTarget(target) && IsInSeekRange(target)) {
                    this.target = target;
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsInAttackRange(MapObject target) {
        // Measures edge to edge: a centre distance of 5 with radii 1 and 1.5 gives 2.5, compared
        // against attackRange.
        return owner.position.Distance(target.position) - owner.GetRadius() - target.GetRadius() <= attackRange;
    }

    public bool IsInSeekRange(MapObject target) {
        // Same edge-to-edge distance as IsInAttackRange, allowed up to attackRange + seekRange.
        return owner.position.Distance(target.position) - owner.GetRadius() - target.GetRadius() <= attackRange + seekRange;
    }

    public bool GetGotTargetInAttackRange() {
        return gotTargetInAttackRange;
    }

    // Creates damage object and adds the to packet manager
    protected virtual Damage CreateDamage()
    {
        Damage damage;
        // Target follows the target object; SelfPosition hits an area around the owner; Position
        // hits an area at the target's position at creation time.
        Damage.Type damageType = owner is Unit ? Damage.Type.Unit : Damage.Type.Building;
        long finalDelay = GetFinalDelay(target);
        if (type == Type.Target) {
            damage = new Damage(this.damage, damageType, target, owner.team, owner, delay: finalDelay);
        }
        else if (type == Type.SelfPosition) {
            // missile strike
            damage = new Damage(this.damage, damageType, owner.position, owner.team, this.radius, owner, delay: finalDelay);
        }
        else { // Type.Position
            damage = new Damage(this.damage, damageType, target.position, owner.team, this.radius, owner, delay: finalDelay);
        }
        damage.SetTargetType(this.targetType);
        // The simulator holds the damage until its delay runs out; IsDeathImminent reads the same
        // pending list.
        owner.simulator.CreateDamage(damage);
        return damage;
    }

    /// <summary>
    /// AirGround accepts any object, Ground accepts ground units and buildings, Building accepts
    /// only buildings; any other value matches nothing.
    /// </summary>
    public static bool CanTarget(MapObject obj, TargetType tt) {
        switch (tt) {
        case TargetType.AirGround:
            return true;
        case TargetType.Ground:
            return obj.type == MapObject.Type.Ground
            || obj.type == MapObject.Type.Building;
        case TargetType.Building:
            return obj.type == MapObject.Type.Building;
        }
        return false;
    }
        
    /// <summary>
    /// Excluding targets whose pending damage already kills them spreads fire across targets.
    /// </summary>
    public bool IsValidTarget(MapObject obj) {
        return obj.alive
        && CanTarget(obj, this.targetType)
        && obj.DoesTakeDamageFromTeam(owner.team)
        && !IsDeathImminent(obj);
    }

    /// <summary>
    /// True when the module cannot hit air and its range is at most half a unit.
    /// </summary>
    public bool IsMelee() {
        return (targetType == TargetType.Ground || targetType == TargetType.Building) // cannot attack air
        && attackRange <= FixedMath.Half;
    }

    public bool CanMove() {
        // Movement is allowed only when no animation is playing and there is no valid target in
        // attack range.
        return animationCooldown <= 0 && (!target || !IsValidTarget(target) || !IsInAttackRange(target));
    }

    #region DAMAGE DELAY

    /// <summary>
    /// If this module has dynamicDelaySpeed > 0 than calculates damageDelay based on distance to target. Otherwise returns set damageDelay.
    /// </summary>
    private long GetFinalDelay(MapObject obj) {
        // With a dynamic speed the delay uses the module's current target position: a distance of
        // 6 at a speed of 12 gives a delay of 0.5.
        if (dynamicDelaySpeed > 0) {
            return CalculateDynamicDelay(target.position);
        }
        return damageDelay;
    }

    /// <summary>
    /// Calculates damage delay dynamically based on distance from owner to specified position.
    /// </summary>
    public long CalculateDynamicDelay(Vector2d position) {
        // time = distance / speed
        return FixedMath.Div(owner.position.Distance(position), dynamicDelaySpeed);
    }

    /// <summary>
    /// Subtracts every pending damage aimed directly at obj from its health: health 100 with two
    /// pending hits of 60 gives -20, so true. Area damage with no target object is not counted.
    /// </summary>
    public bool IsDeathImminent(MapObject obj) {
        long health = obj.GetHealth();
        foreach (Damage damage in obj.simulator.damages) {
            if (damage.target && damage.target == obj)
                health -= obj.GetFinalDamage(damage);
        }
        return health <= 0;
    }

    #endregion // DAMAGE DELAY

    public virtual void InitStats(int level) {
        // Each call applies the level boost to the current, possibly already boosted, damage
        // value.
        damage = MapObject.BoostByLevel(damage, level);
    }

    protected virtual void UnitAnimatorStartAttack(UnitAnimator animator, float angle) {
        animator.OnChangedDirection(angle);
    }

    protected virtual void TryCreateDamage() {
        // Elapsed animation time is AnimationLength - animationCooldown: with length 1.0 and Delay
        // 0.3, damage is emitted on the first tick where animationCooldown has dropped to 0.7 or
        // lower.
        if (!createdDamage && AnimationLength - animationCooldown >= Delay) {
            Damage damage = CreateDamage();
            createdDamage = true;

            if (owner.simulator.VisualsEnabled()) {
                if (bulletPrefab) {
                    GameObject bulletObj = GameObject.Instantiate(bulletPrefab);
                    Bullet b = bulletObj.GetComponent<Bullet>();
                    b.Setup(this);
                    b.SetRadius(this.radius.ToFloat());
                }
                if (hitPrefab) {
                    // Takes the target's rendered position now; the effect appears after the
                    // damage delay converted to seconds.
                    Vector3 targetPosition = target.transform.position;   
                    StartCoroutine(CreateHitEffect(targetPosition, damage.delay.ToFloat()));
                }
            }
        }
    }

    protected virtual IEnumerator CreateHitEffect(Vector3 targetPosition, float delaySecs) {
        if (!hitPrefab) {
            yield break;
        }
        // The visual offset is read before the wait.
        Vector2 rotatedTargetOffset = CameraManager.RotateVector(target.visualOffset);
        yield return new WaitForSeconds(delaySecs);

        GameObject obj = GameObject.Instantiate(hitPrefab);
        Vector3 finalTargetPos = new Vector3(targetPosition.x + rotatedTargetOffset.x,
                                                targetPosition.y + rotatedTargetOffset.y,
                                                targetPosition.z);
        // Moves the effect 0.5 along z one way when the attacker sits higher on screen than the
        // target and the other way otherwise.
        if (this.transform.position.y > finalTargetPos.y) {
            finalTargetPos.z += 0.5f;
        } else {
            finalTargetPos.z -= 0.5f;
        }
        obj.transform.position = finalTargetPos;
    }
}

/*
 * Draws a projectile that flies from the attacker to the target while the simulation resolves the
 * hit on its own. Setup takes start and end points, or derives them from an AttackModule, and sets
 * the speed. Update moves the bullet toward the end point each frame and destroys it on arrival
 * after spawning an impact effect. With a dynamic speed, the flight time matches the attack's
 * damage delay, so the impact lines up with the damage.
 */
using Spine.Unity;
using UnityEngine;
using Lockstep;

public class Bullet : MonoBehaviour
{
    [Tooltip("The scale of the effect on reach. If 0 it will not be scaled.")]
    public float effectOnReachScale = 0;
    [Tooltip("GameObject to be created when bullet reaches target/position.")]
    public GameObject effectOnReach;
    public SoundEvent soundEffectOnReach;
    

    /// <summary>
    /// Destination in world space; Setup(AttackModule) flattens its z to the start height.
    /// </summary>
    Vector3 target;
    private BulletAnimator animator;

    [Tooltip("Speed will be calculated based on distance and delay.")]
    public bool dynamicSpeed = true;
    [Tooltip("The bullet will be rotated towards target at setup.")]
    public bool rotateTowardsTarget = true;
    public float speed = 15;
    [Tooltip("The radius of the damage object.")]
    public float radius = 1;

    void Start() {
        Transform visual = transform.FindDeepChild("Visual");
        if (visual) {
            animator = visual.GetComponentInChildren<BulletAnimator>();
        }
    }

    void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        if (transform.position == target) {
            // MoveTowards lands exactly on target once the remaining distance is within one step,
            // so the equality check ends the flight.
            OnReachedPosition();
            GameObject.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Manually specify bullet positions.
    /// </summary>
    public void Setup(Vector2 start, Vector2 end, float delay = 0)
    {
        target = end;
        transform.position = start;

        if (rotateTowardsTarget) {
            transform.up = (end - start);
        }

        if (dynamicSpeed && delay > 0) {
            // Speed is chosen so the flight lasts exactly delay: a distance of 6 with a delay of
            // 0.4 gives 15.
            speed = Vector2.Distance(start, end) / delay;
        }
    }
    /// <summary>
    /// Get position and delay from attackModule.
    /// </summary>
    public void Setup(AttackModule attackModule)
    {
        Vector3 start = transform.position;
        target = attackModule.target.position.ToVector2();
        target += (Vector3)CameraManager.RotateVector(attackModule.target.visualOffset);
        if (!string.IsNullOrEmpty(attackModule.bulletAttachBone)) {
            // With a bone name set, the start is that bone's world position if it exists; if the
            // bone is missing, the start stays at the bullet's current position.
            Spine.Bone bone = attackModule.owner.animator.FindBone(attackModule.bulletAttachBone);
            if (bone != null) {
                Vector3 boneWorldPos = attackModule.owner.animator.transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0));
                start = boneWorldPos;
            }
        } else {
            start = attackModule.owner.position.ToVector2();
            start += (Vector3)CameraManager.RotateVector(attackModule.owner.visualOffset);
        }

        if (dynamicSpeed && attackModule.damageDelay.ToFloat() > 0) {
            // A distance of 6 with a damageDelay of 0.4 gives a speed of 15. Otherwise a positive
            // dynamicDelaySpeed is used as is, the same speed from which the module derived the
            // damage delay.
            speed = Vector2.Distance(start, target) / attackModule.damageDelay.ToFloat();
        } else if (attackModule.dynamicDelaySpeed > 0) {
            speed = attackModule.dynamicDelaySpeed.ToFloat();
        }
        start.z -= 0.5f; // aim it above ground for visual effect
        transform.position = start;
        // Matching z keeps the flight flat at the raised height, so the arrival test compares in
        // two dimensions only.
        target.z = start.z;

        if (rotateTowardsTarget) {
            transform.up = target - transform.position;
        }
        if (animator) {
            animator.Setup(this);
        }
    }

    public void SetRadius(float radius) {
        this.radius = radius;
    }

    void OnReachedPosition() {
        if (effectOnReach) {
            GameObject go = GameObject.Instantiate(this.effectOnReach, transform.position, Quaternion.identity);
            if (soundEffectOnReach) {
                // The reach sound only plays when an impact effect is also set.
                AudioManager.Instance.PlaySound(soundEffectOnReach);
            }
            if (effectOnReachScale > 0) {
                // Scales with the damage diameter: an effectOnReachScale of 0.5 and a radius of 2
                // give a scale of 2.
                Vector3 scale = Vector3.one * effectOnReachScale * radius * 2;
                go.transform.localScale = scale;
            }
        }
    }
}

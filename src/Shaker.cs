/*
 * Shakes the target's rotation over and over with a DOTween shake, waiting a random interval
 * between the two cooldowns after each shake. Update adds up frame time, Shake builds the tween
 * once and replays it, and GetCooldown picks the next wait.
 */
using DG.Tweening;
using UnityEngine;

public class Shaker : MonoBehaviour {
    [Tooltip("Min value = 0.5f")]
    public float shakeMinCooldown = 0.500f;
    [Tooltip("Min value = 0.5f")]
    public float shakeMaxCooldown = 5f;
    [Tooltip("Default value = 5")]
    public float strength = 5f;
    [Tooltip("Default value = 50")]
    public int vibrato = 50;
    public GameObject shakeTarget;

    private float time;
    private float cooldown;
    private Tween shake;

    private void Start()
    {
        cooldown = GetCooldown();
    }

    private void Update()
    {
        time += Time.deltaTime;

        if (time >= cooldown)
        {
            Shake();
            // Resetting to zero rather than subtracting the cooldown drops any overshoot from a
            // long frame.
            time = 0;
            cooldown = GetCooldown();
        }
    }

    private void Shake()
    {
        if (shake == null)
        {
            // SetAutoKill(false) keeps the finished tween alive so later shakes Restart it; the
            // first call both creates and plays it.
            shake = shakeTarget.transform.DOShakeRotation(0.3f, strength, vibrato, 90, true).SetAutoKill(false);
            return;
        }

        shake.Restart(true);
    }

    private float GetCooldown()
    {
        float cooldown = shakeMinCooldown;

        if (shakeMinCooldown < shakeMaxCooldown)
        {
            cooldown = UnityEngine.Random.Range(shakeMinCooldown, shakeMaxCooldown);
        }

        // Clamped to 0.5 s: min 0.2 and max 0.3 give 0.5, and min 2 with max 1 skips Random and
        // returns 2.
        return Mathf.Max(0.5f, cooldown);
    }
}

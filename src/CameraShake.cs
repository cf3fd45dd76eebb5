/*
 * Shakes the object's local position by a random offset that shrinks to zero over the shake's
 * duration, then puts it back at rest.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public enum ShakeType
    {
        Small,
        Big
    }

    public float smallStrength = 0.1f;
    public float smallDuration = 0.2f;
    public float bigStrength = 0.3f;
    public float bigDuration = 0.5f;

    private Vector3 restPosition;
    private float strength;
    private float duration;
    private float timeLeft;

    public void ShakeCamera(ShakeType type)
    {
        // The rest position is taken only when no shake is running, so a shake started mid-shake
        // keeps the true rest spot and just restarts the timer with its own strength.
        if (timeLeft <= 0) {
            restPosition = transform.localPosition;
        }
        strength = type == ShakeType.Big ? bigStrength : smallStrength;
        duration = type == ShakeType.Big ? bigDuration : smallDuration;
        timeLeft = duration;
    }

    void Update()
    {
        if (timeLeft <= 0) {
            return;
        }
        timeLeft -= Time.deltaTime;
        if (timeLeft > 0) {
            // the shake fades out over its duration
            Vector2 offset = Random.insideUnitCircle * strength * (timeLeft / duration);
            transform.localPosition = restPosition + new Vector3(offset.x, offset.y, 0);
        } else {
            // The last frame snaps back exactly to rest.
            transform.localPosition = restPosition;
        }
    }
}

using UnityEngine;

public class CameraManager : MonoBehaviour
{
    // rotates a screen offset by the main camera's z rotation
    public static Vector2 RotateVector(Vector2 v)
    {
        float angle = Camera.main.transform.eulerAngles.z * Mathf.Deg2Rad;
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);
        return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
    }
}

using UnityEngine;

/// <summary>
/// Hue, saturation and value shift of a UI graphic; CycleHue turns the rainbow effect on.
/// </summary>
public class HSVController : MonoBehaviour
{
    public float hue;

    public float saturation = 1f;

    public float value = 1f;

    // Hue turns per second while cycling.
    public float cycleSpeed = 0.5f;

    public bool CycleHue { get; set; }

    public void SetHSV(float h, float s, float v)
    {
        hue = h;
        saturation = s;
        value = v;
    }

    private void Update()
    {
        if (CycleHue)
        {
            hue = (hue + cycleSpeed * Time.deltaTime) % 1f;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lays the item's row of icons (its "Container") out again around the row's centre, after its
/// spacing or icons changed.
/// </summary>
public class CenterChildren : MonoBehaviour
{
    public void Align()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform.Find("Container"));
    }
}

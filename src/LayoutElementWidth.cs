using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the item's LayoutElement width at the laid-out width of its own row of children.
/// </summary>
public class LayoutElementWidth : MonoBehaviour
{
    public void Recalculate()
    {
        RectTransform rect = (RectTransform)transform;
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        GetComponent<LayoutElement>().minWidth = rect.rect.width;
    }
}

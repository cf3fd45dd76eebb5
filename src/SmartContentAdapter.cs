using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The data side of a SmartScrollContent list.
/// </summary>
public abstract class SmartContentAdapter : MonoBehaviour
{
    public abstract int GetCount();

    public abstract ScrollRect GetRect();

    public abstract void UpdateItem(int index, SmartContentItem item);
}

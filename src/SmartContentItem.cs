using UnityEngine;

/// <summary>
/// A row of a SmartScrollContent list; the adapter fills it through UpdateItem.
/// </summary>
public class SmartContentItem : MonoBehaviour
{
}

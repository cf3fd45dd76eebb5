/*
 * Init stores the adapter and the row prefab. Each OnListUpdate grows the pool to the adapter's
 * count, shows and fills the first count rows through the adapter, and hides the rest. Rows are
 * never destroyed, so a shrinking list only hides its surplus.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list under this object: one row made from the item view per adapter entry, rows kept for
/// reuse.
/// </summary>
public class SmartScrollContent : MonoBehaviour
{
    private SmartContentAdapter adapter;
    private GameObject itemPrefab;
    private readonly List<SmartContentItem> items = new List<SmartContentItem>();

    public void Init(SmartContentAdapter adapter, GameObject itemPrefab)
    {
        this.adapter = adapter;
        this.itemPrefab = itemPrefab;
    }

    /// <summary>
    /// Hides every pooled row but keeps it; the next OnListUpdate shows and refills the rows it
    /// needs.
    /// </summary>
    public void Reset()
    {
        foreach (SmartContentItem item in items)
        {
            item.gameObject.SetActive(false);
        }
    }

    public void OnListUpdate()
    {
        int count = adapter.GetCount();
        while (items.Count < count)
        {
            // The prefab must carry a SmartContentItem. Passing false for worldPositionStays
            // places the row in the parent's local space.
            items.Add(Instantiate(itemPrefab, transform, false).GetComponent<SmartContentItem>());
        }

        // Example: with 5 pooled rows and a count of 3, rows 0 to 2 are shown and refilled, and
        // rows 3 and 4 are hidden.
        for (int i = 0; i < items.Count; i++)
        {
            items[i].gameObject.SetActive(i < count);
            if (i < count)
            {
                adapter.UpdateItem(i, items[i]);
            }
        }
    }
}

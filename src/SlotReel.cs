using UnityEngine;

/// <summary>
/// One reel: a strip of symbol ids that turns while spinning and stops on a chosen item.
/// </summary>
public class SlotReel : MonoBehaviour
{
    public float itemsPerSecond = 12f;

    // Seconds before the next reel may stop once this one was told to stop.
    public float stopDelay = 0.4f;

    public int[] items;

    public int targetItem;

    public bool isSpinning;

    // Item index at the reel's centre line; the fraction is how far the strip has turned past it.
    public float position;

    public void Init(int[] items, bool randomStart)
    {
        this.items = items;
        position = randomStart ? Random.Range(0, items.Length) : 0;
        targetItem = (int)position;
    }

    public void Spin()
    {
        isSpinning = true;
    }

    public float Stop(int itemIndex)
    {
        targetItem = itemIndex;
        position = itemIndex;
        isSpinning = false;
        return stopDelay;
    }

    private void Update()
    {
        if (isSpinning)
        {
            position = (position + itemsPerSecond * Time.deltaTime) % items.Length;
        }
    }
}

using UnityEngine;

/// <summary>
/// The 5-reel machine. It has several machine types (each a child under "Types"); SwitchType shows
/// the next one.
/// </summary>
public class Slots5Reels : MonoBehaviour
{
    public int type;

    public void SwitchType()
    {
        Transform types = transform.Find("Types");
        type = (type + 1) % types.childCount;
        for (int i = 0; i < types.childCount; i++)
        {
            types.GetChild(i).gameObject.SetActive(i == type);
        }
    }
}

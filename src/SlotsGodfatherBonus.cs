using UnityEngine;

/// <summary>
/// On the win summary's cash item: the godfather's cash bonus the item's animation shows.
/// </summary>
public class SlotsGodfatherBonus : MonoBehaviour
{
    public bool hasGodfatherBonus;

    public float godfatherBonus;

    public string godfatherBonusStr;
}

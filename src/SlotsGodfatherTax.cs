using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On the win summary's cash item: whether the godfather's tax applies and the amount text it
/// takes from.
/// </summary>
public class SlotsGodfatherTax : MonoBehaviour
{
    public bool hasGodfather;

    public Text amountText;
}

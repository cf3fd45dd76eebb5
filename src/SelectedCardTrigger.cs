using UnityEngine;

/// <summary>
/// On the enlarged copy of a card picked for sending: the grid card it was copied from.
/// </summary>
public class SelectedCardTrigger : MonoBehaviour
{
    public GameObject unselectedCard;
}

/*
 * Lists the HandCard components under the "Hand" child, inactive ones included, and clears the
 * tracked selection after telling the selected card.
 */
using System.Collections.Generic;
using UnityEngine;

public class HandController : MonoBehaviour
{
    public HandCard selectedCard;

    public List<HandCard> GetHand()
    {
        return new List<HandCard>(transform.FindDeepChild("Hand").GetComponentsInChildren<HandCard>(true));
    }

    public void Deselect()
    {
        if (selectedCard) {
            selectedCard.OnDeselected();
        }
        selectedCard = null;
    }
}

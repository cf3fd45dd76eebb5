using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On the enlarged copy of a card picked for sending: the grid card it was copied from.
/// </summary>
public class SelectedCardTrigger : MonoBehaviour
{
    public GameObject unselectedCard;

    /// <summary>
    /// The card's Send button: sends the cards of the grid card (for a copy, the card it was copied from).
    /// </summary>
    public void OnSendButton()
    {
        if (unselectedCard != null)
            EventSystem.current.currentSelectedGameObject = unselectedCard.transform.Find("SendButton").gameObject;
        GetComponentInParent<SendCardsController>().OnSendCards();
    }
}

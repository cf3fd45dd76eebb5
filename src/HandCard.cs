/*
 * Holds a hand card's selection and drag flags, and shows a short message on the card's
 * "DebugMessage" Text child, which a coroutine hides again after debugMessageTime seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HandCard : MonoBehaviour
{
    public float debugMessageTime = 2f;
    public bool selected;
    public bool dragging;

    public void CancelDragging()
    {
        dragging = false;
    }

    public void OnDeselected()
    {
        selected = false;
    }

    // shows a short message over the card
    public void PlayDebugMessage(string msg)
    {
        Text message = transform.Find("DebugMessage").GetComponent<Text>();
        message.text = msg;
        message.gameObject.SetActive(true);
        // Cancels a pending hide so a new message stays up for the full time; any other coroutine
        // running on this card stops as well.
        StopAllCoroutines();
        StartCoroutine(HideDebugMessage(message.gameObject));
    }

    private IEnumerator HideDebugMessage(GameObject message)
    {
        yield return new WaitForSeconds(debugMessageTime);
        message.SetActive(false);
    }
}

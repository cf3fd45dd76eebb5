using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's button bar. The crew button's badge shows how many cards are new.
/// </summary>
public class MenuButtons : MonoBehaviour
{
    public void UpdateNotifications()
    {
        int newCards = Singleton<GameContext>.Instance.Player.cards.Values.Count(c => c.isNew);
        Transform notification = transform.FindDeepChild("CrewButton/Notification");
        notification.gameObject.SetActive(newCards > 0);
        notification.Find("Count").GetComponent<Text>().text = newCards.ToString();
    }
}

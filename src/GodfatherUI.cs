using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The squad screen: the unread chat badges ("ChatNotification" for the own squad chat,
/// "GFChatNotification" for the protector's chat), each with a count Text.
/// </summary>
public class GodfatherUI : MonoBehaviour
{
    public void UpdateChatNotifications()
    {
        GodfatherUtil gf = GameContext.Instance.Player.gf;
        SetNotification("ChatNotification", gf.numUnreadChatMessages);
        SetNotification("GFChatNotification", gf.numUnreadGFChatMessages);
    }

    public void Refresh()
    {
        UpdateChatNotifications();
    }

    private void SetNotification(string name, int count)
    {
        Transform notification = transform.FindDeepChild(name);
        notification.gameObject.SetActive(count > 0);
        notification.GetComponentInChildren<Text>(true).text = count.ToString();
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes each popup from its view (Prefabs/UI/Popups/&lt;PopupType&gt;) the first time it is asked
/// for and shows them one over the other.
/// </summary>
public class PopupController : MonoBehaviour
{
    public static PopupController main;

    public List<Popup> shown = new List<Popup>();

    private readonly Dictionary<PopupType, Popup> popups = new Dictionary<PopupType, Popup>();

    void Awake()
    {
        main = this;
    }

    public Popup GetFirstPopup(PopupType type)
    {
        Popup popup;
        if (!popups.TryGetValue(type, out popup) || popup == null)
        {
            // Made inactive: callers set it up before it is shown and wakes.
            GameObject view = Resources.Load<GameObject>("Prefabs/UI/Popups/" + type);
            bool active = view.activeSelf;
            view.SetActive(false);
            GameObject instance = Instantiate(view, transform, false);
            view.SetActive(active);

            instance.name = type.ToString();
            popup = instance.GetComponent<Popup>();
            popups[type] = popup;
        }
        return popup;
    }

    public void Show(PopupType type)
    {
        Popup popup = GetFirstPopup(type);
        shown.Remove(popup);
        shown.Add(popup);
        popup.transform.SetAsLastSibling();
        popup.gameObject.SetActive(true);
    }

    public void Pop()
    {
        if (shown.Count > 0)
        {
            shown[shown.Count - 1].Pop();
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches the main screen: makes each window from its view (Prefabs/UI/Windows/&lt;WindowType&gt;)
/// the first time and shows only that one.
/// </summary>
public class WindowController : MonoBehaviour
{
    public static WindowController main;

    private readonly Dictionary<WindowType, GameObject> windows = new Dictionary<WindowType, GameObject>();

    void Awake()
    {
        main = this;
    }

    public void Show(WindowType type)
    {
        GameObject window;
        if (!windows.TryGetValue(type, out window) || window == null)
        {
            window = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Windows/" + type), transform, false);
            window.name = type.ToString();
            windows[type] = window;
        }

        foreach (KeyValuePair<WindowType, GameObject> w in windows)
        {
            if (w.Value != null)
                w.Value.SetActive(w.Key == type);
        }
    }
}

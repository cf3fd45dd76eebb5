using System;
using UnityEngine;

public class Popup : MonoBehaviour
{
    public event Action Close;

    /// <summary>
    /// Closes this popup: raises Close, hides it and takes it off the PopupController's stack.
    /// </summary>
    public void Pop()
    {
        if (Close != null)
        {
            Close();
        }
        gameObject.SetActive(false);

        if (PopupController.main != null)
        {
            PopupController.main.shown.Remove(this);
        }
    }
}

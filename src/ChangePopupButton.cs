/*
 * On start, hooks up the attached Button so each click asks PopupController.main to show the
 * onClickShow popup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChangePopupButton : MonoBehaviour
{
    public PopupType onClickShow;
    private Button btn;

    private void Start()
    {
        btn = gameObject.GetComponent<Button>();
        btn.onClick.AddListener(delegate {
            PopupController.main.Show(onClickShow);
        });
    }
}

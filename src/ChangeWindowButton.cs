/*
 * On start, hooks up the attached Button so each click asks WindowController.main to show the
 * onClickShow window.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChangeWindowButton : MonoBehaviour
{
    public WindowType onClickShow;
    private Button btn;

    private void Start()
    {
        btn = gameObject.GetComponent<Button>();
        btn.onClick.AddListener(delegate {
            WindowController.main.Show(onClickShow);
        });
    }
}

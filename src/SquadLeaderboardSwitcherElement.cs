/*
 * A switcher tab tied to one leaderboard filter. A click brings it to the front, lets the base
 * switcher select it, then reports its filter. SetActive tints its background.
 */
using UnityEngine;
using UnityEngine.UI;

public class SquadLeaderboardSwitcherElement : SwitcherElement {
    public SquadLeaderboardPopup.Filter filter;
    public Color enabledColor;
    public Color disabledColor;
    
    private Image bg;

    public delegate void OnFilterSelected(SquadLeaderboardPopup.Filter filter);

    public override void Init()
    {
        // Init must run before SetActive, because bg is assigned only here.
        bg = transform.Find("BGImage").GetComponent<Image>();
    }

    public override void OnClick()
    {
        Debug.Log("on click");
        // Becoming the last sibling draws this tab above the others.
        transform.SetAsLastSibling();
        
        base.OnClick();
        onFilterSelected(filter);
    }
    
    public override void SetActive(bool active)
    {
        base.SetActive(active);

        bg.color = active ? enabledColor : disabledColor;
    }

    public event OnFilterSelected onFilterSelected;
}

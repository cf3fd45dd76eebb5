using UnityEngine;

/// <summary>
/// A filter tab of the Leaderboards popup.
/// </summary>
public class ReputationSwitcherElement : SwitcherElement
{
    public LeaderboardsPopup.Filter filter;

    public delegate void OnFilterSelected(LeaderboardsPopup.Filter filter);

    public event OnFilterSelected onFilterSelected;

    public override void OnClick()
    {
        base.OnClick();
        if (onFilterSelected != null)
        {
            onFilterSelected(filter);
        }
    }
}

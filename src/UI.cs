using UnityEngine;

/// <summary>
/// The menu's UI root. It registers itself with the GameContext; the panels it hands out are found
/// among its children.
/// </summary>
public class UI : MonoBehaviour
{
    public enum RefreshTypes
    {
        Default
    }

    public GodfatherUI godfatherUI;
    public Slots5Reels slots5Reels { get { return GetComponentInChildren<Slots5Reels>(true); } }   // in the Slots window, made when first shown
    public GameObject searchingForMatchPopup;

    public MatchController.GameType CurrentGameType { get; set; }
    public CrewController CrewPanel { get; set; }
    public string LastMessage { get; private set; }

    private bool dirty;

    void Awake()
    {
        GameContext.Instance.ui = this;

        if (godfatherUI == null)
            godfatherUI = GetComponentInChildren<GodfatherUI>(true);
        if (CrewPanel == null)
            CrewPanel = GetComponentInChildren<CrewController>(true);
        if (searchingForMatchPopup == null)
        {
            SearchingOpponents searching = GetComponentInChildren<SearchingOpponents>(true);
            if (searching != null)
                searchingForMatchPopup = searching.gameObject;
        }
    }

    void LateUpdate()
    {
        if (dirty)
        {
            Refresh(RefreshTypes.Default);
        }
    }

    public MenuButtons GetMenuButtons()
    {
        return GetComponentInChildren<MenuButtons>(true);
    }

    public void ShowMessage(string text)
    {
        LastMessage = text;
        Debug.Log(text);
    }

    public void OnBackToMenu()
    {
        WindowController.main.Show(WindowType.Menu);
    }

    public void SetDirty()
    {
        dirty = true;
    }

    public void Refresh(RefreshTypes type)
    {
        dirty = false;

        MenuButtons menuButtons = GetMenuButtons();
        if (menuButtons != null)
            menuButtons.UpdateNotifications();
        if (godfatherUI != null)
            godfatherUI.Refresh();
    }

    /// <summary>
    /// The safe bar is redrawn from the player's safes on the next refresh.
    /// </summary>
    public void RemoveSafe(Safe safe)
    {
        SetDirty();
    }
}

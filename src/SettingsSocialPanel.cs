/*
 * Wires the child Leaderboard button so a click starts ViceSocial sign-in while not authenticated,
 * and opens the leaderboard once it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsSocialPanel : MonoBehaviour {
    private void Awake()
    {
        UpdateLBState();
    }

    public void UpdateLBState()
    {
        GameObject LBButton = transform.Find("Leaderboard").gameObject;

        LBButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // The check runs at click time, so the same listener changes behaviour after sign-in
            // succeeds.
            if (!Singleton<ViceSocial>.Instance.isAuthenticated)
            {
                Singleton<ViceSocial>.Instance.Init();
            }
            else
            {
                Singleton<ViceSocial>.Instance.OnLeaderboardButton();
            }
        });
    }
}

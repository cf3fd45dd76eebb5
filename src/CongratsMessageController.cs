/*
 * Closes a mode-unlock message: it marks the current game type unlocked, hides that mode's lock
 * overlay and plays the closing animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class CongratsMessageController : MonoBehaviour
{
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void OnClose() {
        switch (Singleton<GameContext>.Instance.ui.CurrentGameType) {
        case MatchController.GameType.Coop:
            Singleton<GameContext>.Instance.Player.isCoOpUnlocked = true;
            GameObject.Find("BottomDesk/Coop/Unlock").SetActive(false);
            break;
        case MatchController.GameType.Deathmatch:
            Singleton<GameContext>.Instance.Player.isDeathmatchUnlocked = true;
            GameObject.Find("BottomDesk/DM/Unlock").SetActive(false);
            break;
        }

        animator.Play("ModeUnlockMessageClose");
        // The one-second delay gives the close animation time to play. Other game types skip the
        // unlock and only close.
        Object.Destroy(gameObject, 1);
    }
}

/*
 * Runs the in-match emote panel: showing it hides and resets parts of the local player's hand HUD,
 * and hiding restores them. A click on an emote must pass a rate limit, then sends an EmoteCommand
 * over the network in online matches or queues it for the next sim step otherwise. ShowEmote
 * spawns the configured prefab near that player's headquarters, replaces that player's previous
 * emote, picks a left or right entry animation and plays sounds. Setup must run first, since it
 * sizes the per-player arrays and fills the rate-limit buffer.
 */
using UnityEngine;
using EasyButtons;
using LocalizedString;

public class EmoteController : MonoBehaviour
{
    public Vector3 tweenPos;
    public float tweenDuration;
    
    public GameObject testEmotePrefab;

    public float sfxVolume = 1.0f;
    public AudioClip ourMessageSound;
    public AudioClip otherMessageSound;

    public EmoteConfig[] configs;

    /// <summary>
    /// Minimum gap per player between face-emote sound effects.
    /// </summary>
    private const float MIN_DELAY_BETWEEN_SFX = 2; // Time in seconds
    /// <summary>
    /// Indexed by player id; holds the real time at which that player's last face-emote sound
    /// played.
    /// </summary>
    private float[] lastSfxTime;

    /// <summary>
    /// Indexed by player id, so a new emote removes only that same player's previous one.
    /// </summary>
    private GameObject[] lastEmoteObjects;

    /// <summary>
    /// The rate limit is a credit buffer in seconds, capped at 4 × 4 = 16; each send costs 4 and
    /// credit regains one per real second, allowing a burst of four and then one every four
    /// seconds.
    /// </summary>
    private const float AVAILABILITY_TIMER = 4; //Time in seconds
    private const int MAX_EMOTES_AVAILABLE = 4;
    private float availabilityBuffer;
    private float lastBufferAddTime;

    [System.Serializable]
    public class EmoteConfig
    {
        /// <summary>
        /// ShowEmote looks configs up by this value, and the first match wins.
        /// </summary>
        public Emotes emote;
        public GameObject prefab;
        /// <summary>
        /// Animator state played for face emotes only.
        /// </summary>
        public string animState;
        /// <summary>
        /// Localization key for the label of text emotes.
        /// </summary>
        public string textLocalization;
        /// <summary>
        /// One clip is picked at random for face emotes; an empty array plays none.
        /// </summary>
        public AudioClip[] clips;
    }

    /// <summary>
    /// The first five values count as face emotes in IsFaceEmote and the rest as text; ids travel
    /// as a byte.
    /// </summary>
    public enum Emotes
    {
        ThumbsUp,
        Laugh,
        Sad,
        Angry,
        Bored,

        Thanks,
        GoodLuck,
        NiceWork,
        ForgetAboutIt,
        ThatWasClose,
        SleepWithFishes
    }

    public void TogglePanelVisible()
    {
        if (gameObject.activeSelf)
        {
            Hide(true);
        }
        else
        {
            Show();
        }
    }

    public void Setup(int numPlayers)
    {
        lastSfxTime = new float[numPlayers];
        lastEmoteObjects = new GameObject[numPlayers];
        // Starts full so four emotes can be sent at once.
        availabilityBuffer = MAX_EMOTES_AVAILABLE * AVAILABILITY_TIMER;
        // Uses real time, so the credit keeps refilling even when time scale changes.
        lastBufferAddTime = Time.realtimeSinceStartup;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        AudioManager.Instance.PlaySound(AudioManager.SoundClip.GenericClickForSpawn);

        var hand = Singleton<GameContext>.Instance.mc.players[Singleton<GameContext>.Instance.mc.myPlayer].GetHandController();

        // Cancels drags and selection so no card action stays active while the hand is hidden.
        foreach (var card in hand.GetHand())
        {
            card.CancelDragging();
        }
        hand.Deselect();

        hand.transform.FindDeepChild("ImageElements").gameObject.SetActive(false);
        hand.transform.FindDeepChild("Hand").GetComponent<CanvasGroup>().alpha = 0f;
        hand.transform.FindDeepChild("NextCardPanel").gameObject.SetActive(false);

        var yourSkulls = hand.transform.FindDeepChild("YourSkulls");
        foreach (Transform rim in yourSkulls)
        {
            if (!rim.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("SkullsHUDEmpty"))
            {
                // These are better off just set to a baseline.
                rim.localScale = Vector3.one;
                rim.GetComponent<UnityEngine.UI.Image>().color = Color.white;
                
                foreach (Transform emptySkull in rim)
                {
                    emptySkull.gameObject.SetActive(false);
                }
            }
        }
        // The whole skulls container is hidden after the reset; Hide turns it back on.
        hand.transform.FindDeepChild("YourSkulls").gameObject.SetActive(false);
    }

    public void Hide(bool playClickSfx = true)
    {
        gameObject.SetActive(false);
        if (playClickSfx)
        {
            AudioManager.Instance.PlaySound(AudioManager.SoundClip.GenericClickForSpawn);
        }

        var hand = Singleton<GameContext>.Instance.mc.players[Singleton<GameContext>.Instance.mc.myPlayer].GetHandController();

        hand.transform.FindDeepChild("YourSkulls").gameObject.SetActive(true);
        hand.transform.FindDeepChild("ImageElements").gameObject.SetActive(true);
        hand.transform.FindDeepChild("Hand").GetComponent<CanvasGroup>().alpha = 1f;
        hand.transform.FindDeepChild("NextCardPanel").gameObject.SetActive(true);

        foreach (var card in hand.GetHand())
        {
            card.OnDeselected();
        }
    }

    public void OnEmoteClicked(int emoteId)
    {
        // Passes false because a click sound plays on the next line anyway.
        Hide(false);
        // Check new limitation of the emotes sent. If we've sent enough limit our control.
        AudioManager.Instance.PlaySound(AudioManager.SoundClip.GenericClickForSpawn);
        // Example: 2 seconds of credit plus 3 elapsed gives 5, which passes and leaves 1.
        availabilityBuffer += Time.realtimeSinceStartup - lastBufferAddTime;
        availabilityBuffer = Mathf.Min(availabilityBuffer, MAX_EMOTES_AVAILABLE * AVAILABILITY_TIMER);
        lastBufferAddTime = Time.realtimeSinceStartup;

        if (availabilityBuffer >= AVAILABILITY_TIMER)
        {
            availabilityBuffer -= AVAILABILITY_TIMER;
        }
        else
        {
            var hand = Singleton<GameContext>.Instance.mc.players[Singleton<GameContext>.Instance.mc.myPlayer].GetHandController();
            // The refusal message is shown through the first card in hand, so the hand needs at
            // least one card.
            hand.GetHand()[0].PlayDebugMessage("Wait a while before sending emotes!".T("DONT_SPAM_EMOTES_MESSAGE"));
            return;
        }

        var mc = Singleton<GameContext>.Instance.mc;
        var gameCommand = new EmoteCommand(mc.myPlayer, (byte)emoteId);
        if (Singleton<GameContext>.Instance.matchType == MatchController.MatchType.Online)
        {
            mc.matchNetwork.SendGameCommand(gameCommand);
        }
        else
        {
            // Scheduled for the next step because commands for the current step are already being
            // simulated.
            mc.commandManager.collection.AddCommand(mc.GetComponent<SimStepManager>().SimStep + 1, gameCommand);
        }
    }

    public void ShowEmote(int playerId, int emoteId)
    {
        var emote = (Emotes)emoteId;
        // There is no null check before config.prefab, so every emote id received needs a matching
        // config.
        var config = System.Array.Find(configs, c => c.emote == emote);
        
        var mc = Singleton<GameContext>.Instance.mc;
        bool isFaceEmote = IsFaceEmote(emoteId);

        var emoteObj = Instantiate(config.prefab, transform.parent, false);
        Vector3 worldPosition = Vector3.zero;
        // Finds the headquarters whose team equals playerId; if none matches, the emote is placed
        // at the world origin.
        foreach (var buildingPrefab in mc.defaultBuildings)
        {
            var building = buildingPrefab.GetComponent<CrownBuilding>();
            if (building.headquarters && building.team == playerId)
            {
                worldPosition = building.transform.position;
                break;
            }
        }
        // The viewport position (0 to 1) is used directly as both anchors, pinning the emote to
        // that screen point.
        var emojiCanvasPosition = WorldToCanvas(worldPosition);
        if (!isFaceEmote && mc.gameType != MatchController.GameType.Versus)
        {
            // Pushes text emotes 20% further from the screen centre: x 0.8 becomes 0.86, and x 0.2
            // becomes 0.14.
            emojiCanvasPosition.x = emojiCanvasPosition.x + (emojiCanvasPosition.x - 0.5f) * 0.2f;
        }
        emoteObj.GetComponent<RectTransform>().anchorMin = emojiCanvasPosition;
        emoteObj.GetComponent<RectTransform>().anchorMax = emojiCanvasPosition;


        // Destroy the previous emote
        if (lastEmoteObjects[playerId] != null)
        {
            Destroy(lastEmoteObjects[playerId]);
        }
        lastEmoteObjects[playerId] = emoteObj;

        var anim = emoteObj.GetComponent<Animator>();
        // In Versus, the local player's emotes use the left animation and the opponent's the
        // right; otherwise the side follows the screen half.
        if (mc.gameType == MatchController.GameType.Versus)
        {
            if (playerId == mc.myPlayer)
            {
                AppearLeft(anim, isFaceEmote);
            }
            else
            {
                AppearRight(anim, isFaceEmote);
            }
        }
        else if (emojiCanvasPosition.x > 0.5f)
        {
            AppearLeft(anim, isFaceEmote);
        }
        else
        {
            AppearRight(anim, isFaceEmote);
        }


        if (isFaceEmote)
        {
            anim.Play(config.animState);
        }
        else
        {
            // Text emotes set their label from the config key and play no animation state.
            emoteObj.transform.FindDeepChild("Text").GetComponent<UnityEngine.UI.Text>().text = "Thanks!".T(config.textLocalization);
        }

        //Play SFX if it's been longer than MIN_DELAY_BETWEEN_SFX
        if (isFaceEmote && lastSfxTime[playerId] + MIN_DELAY_BETWEEN_SFX <= Time.realtimeSinceStartup)
        {
            lastSfxTime[playerId] = Time.realtimeSinceStartup;
            if (config != null && config.clips.Length > 0)
            {
                var sfx = config.clips.Random();
                AudioSource.PlayClipAtPoint(sfx, Camera.main.transform.position, sfxVolume);
            }
        }

        // Every emote plays a message sound, which differs for the local player and for others.
        if (playerId == Singleton<GameContext>.Instance.mc.myPlayer)
        {
            AudioSource.PlayClipAtPoint(ourMessageSound, Camera.main.transform.position, sfxVolume);
        }
        else
        {
            AudioSource.PlayClipAtPoint(otherMessageSound, Camera.main.transform.position, sfxVolume);
        }
    }

    private bool IsFaceEmote(int emoteId)
    {
        var emote = (Emotes)emoteId;
        return emote == Emotes.ThumbsUp ||
               emote == Emotes.Laugh ||
               emote == Emotes.Sad ||
               emote == Emotes.Angry ||
               emote == Emotes.Bored;
    }

    public Vector2 WorldToCanvas(Vector2 worldPos)
    {
        // worldPos is widened to z 0, and the viewport z is dropped on return.
        return Camera.main.WorldToViewportPoint(worldPos);
    }

    [Button]
    public void TestCreateEmote()
    {
        // Inspector test button that goes through the full rate-limit and send path with the
        // Thanks emote.
        OnEmoteClicked((int)Emotes.Thanks);
    }

    private void AppearLeft(Animator animator, bool isFace)
    {
        if (isFace)
        {
            // Plays on animator layer 1, which leaves layer 0 free for the face animation state.
            animator.Play("EmoteSmileyAppearLeft", 1);
        }
        else
        {
            animator.Play("EmoteTextAppearLeft", 1);
        }
    }

    private void AppearRight(Animator animator, bool isFace)
    {
        if (isFace)
        {
            animator.Play("EmoteSmileyAppearRight", 1);
        }
        else
        {
            animator.Play("EmoteTextAppearRight", 1);
        }
    }
}

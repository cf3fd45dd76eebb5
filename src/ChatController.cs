/*
 * Drives a chat panel that lists either the squad chat, keyed by the local user's id, or the
 * protector chat, keyed by the godfather id, as chosen by IsGfChat. Initialize caches child
 * references and the scroll view's original size once, and both Awake and Setup call it, so Setup
 * works even before the object has woken. Setup clears the list, rebuilds it from stored messages
 * and resets the matching unread counter. OnRealtimeMessage and SendChatMessage append single
 * entries through AddMessage. While a touch keyboard opened by StartWritingMessage is up, Update
 * shrinks the scroll view to stay above it and sends the text when the keyboard reports done.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LocalizedString;

public class ChatController : MonoBehaviour {
	/// <summary>
	/// Maximum message length; Update trims any keyboard text beyond this many characters every
	/// frame.
	/// </summary>
	public const int MAX_SYMBOLS_LIMIT = 150;
    public bool IsGfChat { get; private set; }

	[Header("This GameObject should be disabled for normal builds.")]
	public GameObject messagePrefab;
	public GameObject ourMessagePrefab;

	private GameObject enterMessageWindow;
	private InputField inputField;
	private Text enterMessageText;
	private Transform content;
	private Text title;
	private ScrollRect scroll;
    private GameObject noGodfatherText;

    private bool initialized;



	private TouchScreenKeyboard keyboard;

	private Vector2 originalChatSize;
	private float originalChatHeightPixels;
	private float originalChatBottomPixels;

	private RectTransform scrollRectTransform;
	
    void Awake() {
        Initialize();
    }

    void Update() {
		if (keyboard != null) {
			if (keyboard.active) {
				// Screen pixels per layout unit, found as pixel height over sizeDelta height.
				// Example: a view 600 units tall drawn 1200 pixels high gives 2.
				float onePixelValue = originalChatHeightPixels / originalChatSize.y;
				float keyboardHeight = GetKeyboardSize();
				// How far the keyboard reaches above the view's bottom edge, plus a tenth of the
				// resolution height as margin. Example: keyboard 800, view bottom 200 and
				// resolution height 1920 give 600 + 192 = 792 pixels.
				float distanceFromBottom = keyboardHeight - originalChatBottomPixels;
                distanceFromBottom += Screen.currentResolution.height / 10f; // margin

				// Clamped at zero so a keyboard below the view never enlarges it. Continuing the
				// example at 2 pixels per unit, 792 / 2 = 396 units come off the height.
				float resultDelta = Mathf.Max(distanceFromBottom / onePixelValue, 0);
				scrollRectTransform.sizeDelta = originalChatSize - new Vector2(0, resultDelta);
			}

			// Checked every frame, so the text is cut back to the limit after any edit.
			if (keyboard.text.Length > MAX_SYMBOLS_LIMIT) {
				keyboard.text = keyboard.text.Substring(0, MAX_SYMBOLS_LIMIT);
			}

			// Sending, restoring the original size and dropping the keyboard reference together
			// end the per-frame resizing. Empty text is ignored by SendChatMessage, but the layout
			// still resets.
			if (keyboard.done) {
				SendChatMessage(keyboard.text);
				scrollRectTransform.sizeDelta = originalChatSize;
				keyboard = null;
			}
		}
    }

    public void Setup(List<JSONObject> messageList, bool isGfChat) {
        // Initialize returns at once after its first run, so this call only does work when Setup
        // comes before Awake.
        Initialize();

        IsGfChat = isGfChat;
        if (isGfChat) {
            title.text = "Your protector chat".T("CHAT_TITLE_PROTECTOR");
        }
        else {
            title.text = "Your squad chat".T("CHAT_TITLE_SQUAD");
        }

        // Remove prev messages
        foreach (Transform transform in content) {
            Destroy(transform.gameObject);
        }

        // Names the rebuilt items by their position in the list.
        int count = 0;
        foreach (JSONObject msg in messageList) {
            Transform message = AddMessage(msg);
            message.name = "msg " + count;
            count++;
        }

        // Add a prompt message if we don't have a godfather.
        if (isGfChat && messageList.Count == 0) {
            noGodfatherText.SetActive(true);
        }
        else {
            noGodfatherText.SetActive(false);
        }

        // Update last events timestamp to not show notification about unread messages next time when chat is not selected
        if (messageList.Count > 0) {
            if (!isGfChat) {
                Singleton<GameContext>.Instance.Player.gf.numUnreadChatMessages = 0;
                // Stores the "ts" of the final list entry; int.Parse throws if that string is not
                // an integer.
                Singleton<GameContext>.Instance.Player.gf.lastChatTimestamp = int.Parse(messageList[messageList.Count - 1]["ts"].str);
            } else {
                Singleton<GameContext>.Instance.Player.gf.numUnreadGFChatMessages = 0;
                Singleton<GameContext>.Instance.Player.gf.lastGFChatTimestamp = int.Parse(messageList[messageList.Count - 1]["ts"].str);
            }
        }        
        // Runs even for an empty list, so the notification display matches the counters.
        Singleton<GameContext>.Instance.ui.godfatherUI.UpdateChatNotifications();
    }

    /// <summary>
    /// Messages whose userid equals the local credentials use ourMessagePrefab, and all others use
    /// messagePrefab. The Protector marker shows on your own messages in the squad chat and on the
    /// godfather's messages in the protector chat, so IsGfChat must be set before this is called.
    /// </summary>
    public Transform AddMessage(JSONObject msg) {
        string userId = msg["userid"].str;
        GameObject prefabToUse = messagePrefab;
        
        if (userId == Singleton<GameContext>.Instance.Network.GetCredentials().userid)
            prefabToUse = ourMessagePrefab;

        // worldPositionStays is false, so the item takes its placement from the content layout
        // rather than keeping world coordinates.
        Transform messageTransform = GameObject.Instantiate(prefabToUse, content, false).transform;

        messageTransform.FindDeepChild("Sender").GetComponent<Text>().text = msg["name"].str;
        messageTransform.FindDeepChild("Message").GetComponent<Text>().text = msg["msg"].str;

        if ((!IsGfChat && userId == Singleton<GameContext>.Instance.Network.GetCredentials().userid) 
            || (IsGfChat && userId == Singleton<GameContext>.Instance.Player.gf.GetGodfatherId())) {
            
            messageTransform.FindDeepChild("Protector").gameObject.SetActive(true);
        }

        return messageTransform;
    }

    public void OnRealtimeMessage(JSONObject data) {
        string chatId = data["chatid"].str;

        // Check that this message is for this chat.
        if ((IsGfChat && chatId == Singleton<GameContext>.Instance.Player.gf.GetGodfatherId()) ||
            (!IsGfChat && chatId == Singleton<GameContext>.Instance.Network.GetCredentials().userid)) {

            // Only messages whose chatid matches this chat are shown; any such arrival also hides
            // the no-godfather prompt.
            AddMessage(data);
            noGodfatherText.SetActive(false);
        }
    }

    /// <summary>
    /// Forwards the update to each child that carries a LogMessage component; plain message items
    /// are skipped.
    /// </summary>
    public void OnPlayerStatesUpdated() {
        foreach (Transform transform in content) {
            LogMessage logMessage = transform.GetComponent<LogMessage>();
            if (logMessage) {
                logMessage.OnPlayerStatesUpdated();
            }
        }
    }

    public void StartWritingMessage() {
        // In the protector chat, no keyboard opens until a godfather exists.
        if (IsGfChat && !Singleton<GameContext>.Instance.Player.gf.HasGodfather()) {
            return;
        }
		
		// Opens an empty default keyboard, which Update polls from then on.
		keyboard = TouchScreenKeyboard.Open ("", TouchScreenKeyboardType.Default, false, false, false);
    }

	/// <summary>
	/// Sends whatever the entry window's Text currently shows, then hides the window.
	/// </summary>
	public void SendMessage() {
		SendChatMessage(enterMessageText.text);
		enterMessageWindow.SetActive(false);
	}

    /// <summary>
    /// Destroys the message objects so the next Setup starts from an empty list, then hides the
    /// panel and the entry window.
    /// </summary>
    public void Close() {
        // Remove messages
        foreach (Transform transform in content) {
            GameObject.Destroy(transform.gameObject);
        }

        gameObject.SetActive(false);
		enterMessageWindow.SetActive(false);
    }

    private void Initialize() {
        if (initialized)
            return;

        initialized = true;

        title = transform.FindDeepChild("Title").GetComponent<Text>();
        noGodfatherText = transform.FindDeepChild("NoGodfatherText").gameObject;

        scroll = transform.FindDeepChild("Scroll View").GetComponent<ScrollRect>();
        content = transform.FindDeepChild("Viewport/Content");

		enterMessageWindow = transform.FindDeepChild("EnterMessageWindow").gameObject;
		inputField = enterMessageWindow.GetComponentInChildren<InputField>();
		enterMessageText = enterMessageWindow.transform.FindDeepChild("InputField/Text").GetComponent<Text>();


		scrollRectTransform = scroll.GetComponent<RectTransform>();

		// The unshrunk size and the screen metrics are captured once; Update measures keyboard
		// overlap against these values, so later changes to the view are not reflected.
		originalChatSize = scrollRectTransform.sizeDelta;
		Vector3[] scrollCorners = new Vector3[4];
		scrollRectTransform.GetWorldCorners(scrollCorners);

		// GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so corner 1
		// minus corner 0 in screen y gives the pixel height, and corner 0 gives the bottom.
		originalChatHeightPixels = RectTransformUtility.WorldToScreenPoint(Camera.main, scrollCorners[1]).y - RectTransformUtility.WorldToScreenPoint(Camera.main, scrollCorners[0]).y;
		originalChatBottomPixels = RectTransformUtility.WorldToScreenPoint(Camera.main, scrollCorners[0]).y;
    }

    /// <summary>
    /// Drops blank text. Sends the message with the godfather id, or null for the squad chat. Then
    /// it shows a local copy with the fields a received message carries and appends it to the
    /// stored list, so a later Setup includes it.
    /// </summary>
    private void SendChatMessage(string text) {
        if (string.IsNullOrEmpty(text)) 
            return;

        string gfId = null;
        if (IsGfChat) {
            gfId = Singleton<GameContext>.Instance.Player.gf.GetGodfatherId();
            noGodfatherText.SetActive(false);
        }

        Singleton<GameContext>.Instance.Network.gfNetwork.SendChatMessage(text, gfId);

        // Add message locally as well
        JSONObject selfMessage = new JSONObject();
        string userid = Singleton<GameContext>.Instance.Network.GetCredentials().userid;
        selfMessage.AddField("chatid", IsGfChat ? gfId : userid);
        selfMessage.AddField("name", Singleton<GameContext>.Instance.Player.name);
        selfMessage.AddField("userid", userid);
        selfMessage.AddField("msg", text);
        selfMessage.AddField("ts", Singleton<GameContext>.Instance.Time.ToString());

        AddMessage(selfMessage);

        List<JSONObject> chatMessageListForMessage = Singleton<GameContext>.Instance.Player.gf.GetChatMessageListForMessage(selfMessage);
        chatMessageListForMessage.Add(selfMessage);
    }

    /// <summary>
    /// Asks Android through JNI for the visible window frame and takes screen height minus visible
    /// height as the keyboard height. Example: Screen.height 1920 and a visible height of 1120 give
    /// 800. This needs the Android Java classes at runtime.
    /// </summary>
    private float GetKeyboardSize() {
		using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			AndroidJavaObject unityView = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");
			using (AndroidJavaObject unityViewRect = new AndroidJavaObject("android.graphics.Rect")) {
				unityView.Call("getWindowVisibleDisplayFrame",unityViewRect);
				return Screen.height - unityViewRect.Call<int>("height");
			}
		}
    }
}

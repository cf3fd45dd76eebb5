/*
 * Displays one player row of a search result: ParseJson stores name, level, reputation, user id
 * and an optional gfid, and UpdateInfo writes them into the child components found in Awake.
 * OnProfileClick opens the profile popup for this user and fills it once the network returns that
 * player's state.
 */
using UnityEngine;
using UnityEngine.UI;

using LocalizedString;

public class SearchResult : MonoBehaviour {
	
	private string userName;
	private float reputation;
	private float level;
	private string userId;
	private string gfId;

	private GameObject gfIcon;
	private Text userNameText;
	private Text reputationText;
	private Text levelText;
	private Image bg;

	void Awake() {
		gfIcon = transform.FindDeepChild("GodfatherIcon").gameObject;
		userNameText = transform.FindDeepChild("NameText").GetComponent<Text>();
		reputationText = transform.FindDeepChild("RepText").GetComponent<Text>();
		levelText = transform.FindDeepChild("XpIcon/XpText").GetComponent<Text>();
		bg = transform.Find("BG").GetComponent<Image>();
	}

	public void ParseJson(JSONObject json) {
		json.GetField(ref userName, "name");
		json.GetField(ref level, "level");
		json.GetField(ref reputation, "reputation");
		json.GetField(ref userId, "userid");
		if(json.HasField("gfid")) {
			json.GetField(ref gfId, "gfid");
		}else {
			// An empty id leaves the icon untouched in UpdateInfo.
			gfId = string.Empty;
		}
	}
	
	public void UpdateInfo(int counter = 0) {
		userNameText.text = userName;
		reputationText.text = reputation.ToString();
		levelText.text = level.ToString();
		if(!string.IsNullOrEmpty(gfId)) {

			// The name field is narrowed by the icon width plus the layout spacing only while the
			// icon is still off, so repeated calls don't shrink it again.
			if(!gfIcon.activeSelf) {
				float totalSize = userNameText.GetComponent<RectTransform>().rect.width;
				float gfSize = gfIcon.GetComponent<RectTransform>().rect.width;

				float hGroupSpacing = bg.GetComponent<HorizontalLayoutGroup>().spacing;

				userNameText.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalSize - gfSize - hGroupSpacing);
			}

			gfIcon.SetActive(true);
		}
		// Only even counters show the background, so consecutive rows alternate.
		bg.enabled = (counter%2 == 0);
	}

	public void OnProfileClick() {
		PlayerProfile profile = PopupController.main.GetFirstPopup(PopupType.Profile).GetComponent<PlayerProfile>().SetUserId(userId);
		// The callback reads the state stored under this id in playerStates when the request calls
		// back.
		Singleton<GameContext>.Instance.Network.RequestPlayerState(userId, ()=>{ profile.SetProfile(Singleton<GameContext>.Instance.Network.playerStates[userId]);});
		
		PopupController.main.Show(PopupType.Profile);
	}
}

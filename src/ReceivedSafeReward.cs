/*
 * Shows an offer popup for a received safe and, behind it, a hidden slots popup that bets that
 * safe. Spin hides the offer and shows the slots; Cancel or the slots' Return button destroys both
 * through Cleanup. The two instances live in static fields, so only the most recent pair is
 * tracked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReceivedSafeReward{

	private static GameObject popup;
	private static GameObject slots;


	/// <summary>
	/// Destroys both popups; Unity defers object destruction to the end of the current frame.
	/// </summary>
	private static void Cleanup(){
		Component.Destroy(popup);
		Component.Destroy(slots);
	}


	public static void ShowPopup( Safe safe, SlotsRewardProvider3Reels.SpinResultsDelegate spinResultsCallback ){

		// Assumes a scene object named Canvas; both popups are parented to it.
		GameObject mainCanvas = GameObject.Find("Canvas");

		GameObject prefab;

		prefab = GSResources.Load<GameObject>("Prefabs/UI/Popups/ReceivedSafePopup");

		popup = GameObject.Instantiate(prefab, mainCanvas.transform, false);

		Transform popupTransform 	= popup.transform;
		Transform background 		= popupTransform.Find("Background");

		Transform safeIcon 			= background.transform.Find("SafeIcon");
		safeIcon.GetComponent<Image>().sprite = new Spritesheet(Spritesheet.Name.UI).GetSprite( SafeBase.Icons[safe.type] );

		Transform title 			= background.transform.Find("Title");
		string safeTypeName			= safe.type.ToString().T("SAFE_TYPE_"+safe.type.ToString().ToUpper() );
		title.GetComponent<Text>().text = "You received a {0} safe".T( "RECEIVED_SAFE_TITLE", safeTypeName );

		Transform text 			= background.transform.Find("Text");
		// Golden safes get separate body text from all other safe types.
		if( safe.type == Safe.Type.Golden ){
			text.GetComponent<Text>().text	= "Would you like to bet it and get a chance to spin slots and win some cash or chips? If luck is on your side, you can win the jackpot too!".T("RECEIVED_SAFE_TEXT_BEST_SAFE");
		} else {
			text.GetComponent<Text>().text	= "Would you like to bet it and get a chance to spin slots and win a better one? You might get some cash or chips too. If luck is on your side, you can win the jackpot!".T("RECEIVED_SAFE_TEXT");
		}

		prefab 			= GSResources.Load<GameObject>("Prefabs/UI/Popups/SlotsSafePopup");
		slots 			= GameObject.Instantiate(prefab, mainCanvas.transform, false);
		// Built up front but hidden so the Spin handler only has to toggle visibility.
		slots.SetActive(false);

		Slots3Reels slotsScript 			= slots.GetComponentInChildren<Slots3Reels>(true);
		slotsScript.SetBidSafe( safe );
		// The caller's callback stays subscribed to this provider for the lifetime of the slots
		// object.
		slotsScript.GetComponent<SlotsRewardProvider3Reels>().onSpinResults += spinResultsCallback;

		Transform returnButton 	= slots.transform.FindDeepChild("Return Button");
		returnButton.GetComponent<Button>().onClick.AddListener(() => {
			Cleanup();
		});



		Transform cancel 		= background.Find("Cancel");
		cancel.GetComponent<Button>().onClick.AddListener(() => {
			Cleanup();
		});

		Transform spin 			= background.Find("Spin");
		spin.GetComponent<Button>().onClick.AddListener(() => {
			popup.SetActive(false);
			slots.SetActive(true);
		});




	}

}

/*
 * Drives the matchmaking popup: closing it returns to the menu, cancelling hands off to the game
 * loader, and each time it is enabled the record panel is shown only if the scene's
 * RecordingController reports recording support. SetRecordingState and SetRecordingAndroid set the
 * panel's label and checkbox to match.
 */
using UnityEngine;
using UnityEngine.UI;

using LocalizedString;

public class SearchingOpponents : MonoBehaviour {

	private Transform recordPanel;

	void Awake() {
		recordPanel = transform.FindDeepChild("RecordPanel");
	}

	public void OnEnable()
	{
		SetupRecording();
	}

	public void DisablePopup() {
		// Hides the popup before going back to the menu.
		Singleton<GameContext>.Instance.ui.searchingForMatchPopup.SetActive(false);
		Singleton<GameContext>.Instance.ui.OnBackToMenu();
	}
	
	public void PlayExitAnimation() {
		GetComponent<Animator>().Play("Exit");
		// The record panel is hidden at once rather than animating out with the popup.
		recordPanel.gameObject.SetActive(false);
	}
	
	public void CancelSearch() {
		Singleton<GameContext>.Instance.GameLoader.CancelSearchingForMatch();
	}

	public void OnRecordButton()
	{
		// Looks the controller up on every press rather than keeping a reference.
		UnityEngine.GameObject.FindObjectOfType<RecordingController>().StartRecording();
	}

	public void SetupRecording()
	{
		RecordingController recordingController = UnityEngine.GameObject.FindObjectOfType<RecordingController>();
		bool recordingSupported = recordingController.IsRecordingSupported();
		// Show recording ui only when supported
		recordPanel.gameObject.SetActive(recordingSupported);
		if (!recordingSupported) {
			return;
		}
	}
	
	private void SetRecordingState(bool on) {
		if (on) 
		{
			recordPanel.Find ("RecordText").GetComponent<Text>().text = "Match recording is on".T("MATCH_RECORDING_IS_ON");
			recordPanel.Find ("CheckboxOnButton").gameObject.SetActive(true);
		} 
		else 
		{
			recordPanel.Find ("RecordText").GetComponent<Text>().text = "Match recording is off".T("MATCH_RECORDING_IS_OFF");
			recordPanel.Find ("CheckboxOnButton").gameObject.SetActive(false);
		}
	}

	public void SetRecordingAndroid(bool supported)
	{
		// hide if not supported
		recordPanel.gameObject.SetActive(supported);
		if(!supported)
		{
			return;
		}

		// Here the label invites starting a recording instead of reporting an on or off state.
		recordPanel.Find ("RecordText").GetComponent<Text>().text = "Start recording".T("MATCH_RECORDING_START");
		recordPanel.Find ("CheckboxOnButton").gameObject.SetActive(true);
	}
}

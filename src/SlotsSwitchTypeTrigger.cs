/*
 * Forwards SwitchSlotsType to the game context's five-reel slots, cached in Start.
 */
using UnityEngine;

public class SlotsSwitchTypeTrigger : MonoBehaviour{

	private Slots5Reels slots ;

	private void Start () {

		slots = Singleton<GameContext>.Instance.ui.slots5Reels;
	}

	public void SwitchSlotsType(){
		slots.SwitchType();
	}
}

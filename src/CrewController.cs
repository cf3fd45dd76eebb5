/*
 * Builds crew card objects from a prefab and gives subclasses empty virtual hooks for card
 * selection, use, info, deselection and long presses. Each new card gets this controller through
 * BasicCardInfo.SetCard.
 */
using System;
using UnityEngine;

public class CrewController : MonoBehaviour {
    [HideInInspector]
    public GameObject cardPopup;
    public GameObject unlockedCardPrefab;
    public GameObject lockedCardPrefab;
    public GameObject newCardNotifPrefab;

    public CrewController() {
        
    }


    public GameObject CreateCrewCard(Card card, GameObject prefabObj, Transform parent = null, bool deckCard = false){
        if (card == null) {
            Debug.LogError("Card doesn't exists!");
            return null;
        }
        GameObject cardObj = (GameObject)GameObject.Instantiate((UnityEngine.Object)prefabObj);
        if (parent) {
            cardObj.transform.SetParent(parent, false);
        }
        // The badge is named "NotifsRed" because CardInfo.OnSelected finds and destroys it by that
        // name.
        if (card.isNew) {
            GameObject notifs = (GameObject)GameObject.Instantiate((UnityEngine.Object)newCardNotifPrefab);
            notifs.transform.SetParent(cardObj.transform.FindDeepChild("UnitImage"), false);
            notifs.name = "NotifsRed";
        }
        BasicCardInfo comp = cardObj.GetComponent<BasicCardInfo>();
        // The card gets this controller and the UpdateTypes.All flags, so every part of its
        // display is filled in at once.
        comp.SetCard(card, this, deckCard, BasicCardInfo.UpdateTypes.All);
        return cardObj;
    }

    /// <summary>
    /// These hooks do nothing here, and subclasses override the ones they need.
    /// </summary>
    public virtual void OnCardSelection(BasicCardInfo info){
    }

    public virtual void OnUse(){
    }

    public virtual void OnInfo(BasicCardInfo info){
    }

    public virtual void Deselect(){
    }

    public virtual void OnLongPressStart(BasicCardInfo info){
    }

    public virtual void OnLongPressEnd(BasicCardInfo info){
    }

    public virtual void OnLongPressUpdate(BasicCardInfo info, float pressure){
    }
}

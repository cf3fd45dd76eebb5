/*
 * Exposes the game context's player and network, plus a card list, as public fields.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ViceDataInspector : MonoBehaviour
{
    public Player player;
    public Network network;

    public List<Card> cards;




    private void Start()
    {
        GetRefs();
    }
	
    public void UpdateCardsList ()
    {
        GetRefs ();
        // Copies the player's cards into a new list, so later changes show only after another
        // call.
        cards = player.cards.Values.ToList ();
    }


    private void GetRefs()
    {
        player       = GameContext.Instance.Player;
        network      = GameContext.Instance.Network;
    }


}

using UnityEngine;

// Its presence in the scene means the match intro is still showing.
public class GameIntroPanel : MonoBehaviour
{
}

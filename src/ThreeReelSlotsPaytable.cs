using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The 3-reel machine's paytable: what the cash, chips and jackpot lines pay.
/// </summary>
public class ThreeReelSlotsPaytable : MonoBehaviour
{
    public void SetWinAmounts(int cashWin, int chipsWin)
    {
        transform.Find("CashAmount").GetComponent<Text>().text = cashWin.ToString();
        transform.Find("ChipsAmount").GetComponent<Text>().text = chipsWin.ToString();
    }

    public void SetJackpotAmount(int jackpot)
    {
        transform.Find("JackpotAmount").GetComponent<Text>().text = jackpot.ToString();
    }
}

/*
 * Runs a three-reel slot machine paid for with a safe. OnSpin spins the reels, grants a small
 * per-spin reward and sends the bid to the network. OnSpinResponse then records whether and what
 * was won, and StopReels arms the stop sequence. Update stops the reels one by one, choosing each
 * landing position so the won symbol shows or, on a loss, no three-way match appears, and calls
 * OnStopped once the last reel's delay has run out. OnStopped consumes the bid safe, pays out,
 * shows the popup and effects, saves the player and closes the machine after a delay. Reel strips,
 * rarity cash values and the chips factor come from custom config in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class Slots3Reels : MonoBehaviour
{
    GameObject reels;
    /// <summary>
    /// Filled in Start from the Reels children; reel i is initialised with strip slotItems[i], so
    /// reel order pairs with the three config strips.
    /// </summary>
    SlotReel[] slotReels;
    /// <summary>
    /// Seconds left before the next stop step; each SlotReel.Stop call returns the wait used before
    /// the following step.
    /// </summary>
    float stopDelay;
    bool hasWon;
    int winAmount;
    Safe bid;

    /// <summary>
    /// -1 means no stop sequence is running; StopReels sets it to 0 and Update advances it once per
    /// step.
    /// </summary>
    int stoppingReelIndex = -1;
    float rewardChipsFactor = 1.5f;

    //RarityValues<rarity, value>
    Dictionary<Rarity, int> rarityValues = new Dictionary<Rarity, int>();

    /// <summary>
    /// Also the symbol id that GetReelStopItemId searches for on each strip when placing a win.
    /// </summary>
    int winId = 1; // 0-6, 0 = jp, 1-4 = safes, 5 = cash, 6 = chips

    //Spin availability ctrl vars
    bool isSpinAvailable = true;

    /// <summary>
    /// spinTime grows only while isSpinning, and reels are not stopped before it reaches
    /// minSpinTime, even if the response arrives sooner.
    /// </summary>
    bool isSpinning;
    float spinTime;
    const float minSpinTime = 2f;


    //Lights ctrl vars
    GameObject lights;

    //Spin Now ctrl vars
    Animator spinNowAdditiveAnimator;
    HSVController spinNowButtonShift;

    //Reward popup
    GameObject rewardPopupObject;

    private void Awake()
    {
        reels = transform.FindDeepChild("Reels").gameObject;

        GameContext.Instance.Network.GetJackpot(false);

        lights = transform.FindDeepChild("Lights").gameObject;
        lights.GetComponent<Animator>().SetTrigger("Idle");

        spinNowAdditiveAnimator = transform.FindDeepChild("Spin Now Btn").GetComponent<Animator>();
        spinNowButtonShift = transform.FindDeepChild("Spin Now Btn/SpinNowBtnFX").GetComponent<HSVController>();

        rewardPopupObject = transform.Find("Reward Popup").gameObject;
    }

    /// <summary>
    /// One row per reel, holding symbol ids by strip position; GetReelStopItemId returns positions
    /// into these rows, not symbol ids.
    /// </summary>
    int[][] slotItems;
    void Start()
    {
        SetupSlotItems();
        SetupRarityValues();
        // Invariant culture makes a value such as "1.5" parse the same on locales that use a comma
        // as decimal separator.
        rewardChipsFactor = float.Parse(GameContext.Instance.Config.GetCustom("slots_3reel_chips_factor"), CultureInfo.InvariantCulture);

        slotReels = reels.GetComponentsInChildren<SlotReel>();
        for (int i = 0; i < slotReels.Length; i++) slotReels[i].Init(slotItems[i], false);

        spinNowAdditiveAnimator.Play("button_highlight");

        // GetWinAmount reads bid, so SetBidSafe must run before Start; the cash figure includes a
        // random card roll that is rolled again for a real win, so the two amounts can differ.
        transform.Find("Paytable").GetComponent<ThreeReelSlotsPaytable>().SetWinAmounts(GetWinAmount(5), GetWinAmount(6));
    }

    void Update()
    {
        if (isSpinning)
        {
            spinTime += Time.deltaTime;
        }

        // Stop steps run only after OnSpinResponse has armed them and the minimum spin time has
        // passed.
        if (stoppingReelIndex >= 0 && spinTime >= minSpinTime)
        {
            stopDelay -= Time.deltaTime;

            if (stopDelay <= 0)
            {
                // With three reels, indices 0, 1 and 2 each stop a reel; at index 3 nothing is
                // stopped, so the last reel's returned delay is still waited out.
                if (stoppingReelIndex < slotReels.Length)
                    stopDelay = slotReels[stoppingReelIndex].Stop(GetReelStopItemId());

                stoppingReelIndex++;

                // The index only passes the reel count (3 becomes 4) after that extra wait, which
                // is when OnStopped fires and the sequence resets.
                if (stoppingReelIndex > slotReels.Length)
                {
                    stoppingReelIndex = -1;
                    OnStopped();
                }
            }
        }
    }

    public void SetBidSafe(Safe safe)
    {
        print("SetBidSafe: " + safe.type);
        bid = safe;
    }

    public void UpdateJackpot(int jackpot)
    {
        var j = transform.FindDeepChild("Jackpot Amount Label").gameObject;
        j.GetComponent<Text>().text = jackpot.ToString();
        transform.Find("Paytable").GetComponent<ThreeReelSlotsPaytable>().SetJackpotAmount(jackpot);
    }

    public void OnSpin()
    {
        // Blocks repeat presses once a spin has started.
        if (!isSpinAvailable) return;

        isSpinning = true;

        isSpinAvailable = false;
        for (int i = 0; i < slotReels.Length; i++) slotReels[i].Spin();

        // Granted on every spin, whatever the outcome.
        GiveSpinReward();

        //Stop ctrl vars
        spinTime = 0;


        // Needs bid to be set; GetBidId reads its type.
        GameContext.Instance.Network.SpinSlots3Reel(GetBidId());

        lights.GetComponent<Animator>().SetTrigger("On");

        // Greys the button and stops it and its label from receiving taps while the reels turn.
        spinNowAdditiveAnimator.GetComponent<Image>().raycastTarget = false;
        spinNowAdditiveAnimator.GetComponent<Image>().color = new Color(0.65f, 0.65f, 0.65f);
        spinNowAdditiveAnimator.GetComponentInChildren<Text>().raycastTarget = false;
        spinNowAdditiveAnimator.Play("button_normal");

        PlayWheelSound();
        GetComponent<AudioSource>().Play();
        HapticFeedback.instance.Execute(HapticFeedbackMode.STRONG_BUMP);
    }

    public void OnSpinResponse(JSONObject data)
    {
        // Until the Godfather tutorial part is complete, the server's answer is replaced by a
        // scripted win.
        if (!FtueFlow.Instance.IsCompleted(FtueFlow.FtuePart.Godfather))
            data = GetTutorialReward();

        print("OnSpin3ReelsResponse " + data.ToString());

        // A missing isWin field counts as a loss.
        hasWon = data.HasField("isWin") && data.GetField("isWin").b;

        if (hasWon)
        {
            if (data.HasField("isJp") && data.GetField("isJp").b && data.GetField("cash"))
            {
                winId = 0;
                winAmount = (int)data.GetField("cash").n;
            }
            else if (data.HasField("symbolid"))
            {
                // Symbol wins carry no amount from the server; it is computed locally from the bid
                // safe.
                winId = (int)data.GetField("symbolid").n;
                winAmount = GetWinAmount(winId);
            }
            else
            {
                // A win flag with neither jackpot cash nor a symbol id is treated as a loss.
                hasWon = false;
            }
        }

        // Only arms the sequence; Update does the actual stopping.
        StopReels();
    }

    public void StopReels()
    {
        stoppingReelIndex = 0;
    }

    public void DebugRetrieveResponse()
    {
        // Builds a fake response: about 10% losses, 89% wins on a symbol from 1 to 6, and 1%
        // jackpots of 1000 cash.
        JSONObject data = new JSONObject();
        float rRand = UnityEngine.Random.value;
        if (rRand < 0.1f)
        {
            data.AddField("isWin", false);
        }
        else if (rRand < 0.99f)
        {
            data.AddField("isWin", true);
            data.AddField("isJp", false);
            data.AddField("symbolid", UnityEngine.Random.Range(1, 7));
        }
        else
        {
            data.AddField("isWin", true);
            data.AddField("isJp", true);
            data.AddField("cash", 1000);
        }

        GameContext.Instance.Network.OnSpinRoll3(data);
    }

    void OnStopped()
    {
        GetComponent<AudioSource>().Stop();
        if (GameContext.Instance.ui != null)
        {
            // The bid safe is spent by the spin, so it leaves both the UI and the player's safe
            // list.
            GameContext.Instance.ui.RemoveSafe(bid);
        }
        Player p = GameContext.Instance.Player;
        p.safeController.safes.Remove(bid);

        ViceAchievements.Instance.RecordProgress(ViceAchievements.Type.SlotsSpin, new CountProgressValue(1));

        SlotsRewardProvider3Reels sp = GetComponent<SlotsRewardProvider3Reels>();
        if (hasWon)
        {
            //reward player
            var rewardType = GetRewardType();
            sp.GiveReward(rewardType, winAmount, null);

            RewardPopup rp = rewardPopupObject.GetComponent<RewardPopup>();
            // The popup text comes from GetRewardString, matching winId.
            rp.reward = new LineReward(1, -1, GetRewardString(), winAmount, 1);
            rp.Reset();
            rewardPopupObject.SetActive(true);
            spinNowButtonShift.SetHSV(0, 1, 1);
            spinNowButtonShift.CycleHue = true;

            spinNowButtonShift.gameObject.SetActive(true);
            // The hue-cycling effect on the button is switched off again after 2 seconds.
            StartCoroutine(StopRainbowEffectAfterDelay(2f));

            GetComponent<SlotsWinParticles>().Play(rewardType);
            AudioManager.Instance.PlaySound(AudioManager.SoundClip.SlotsPayoff);
        }
        else
        {
            sp.OnLost();
        }

        GameContext.Instance.GA.LogEvent(GAWrapper.EventCategory.Slots, "Spins", "3reel", 1);
        GameContext.Instance.Player.infoStats.num3SlotSpins++;

        // Clearing bid means SetBidSafe must be called again before the next spin.
        bid = null;
        isSpinning = false;

        p.SaveState();
        lights.GetComponent<Animator>().SetTrigger("Idle");

        //Close Slots
        StartCoroutine(AutoCloseAfterDelay(minSpinTime + 0.2f));
    }

    IEnumerator StopRainbowEffectAfterDelay(float time)
    {
        yield return new WaitForSeconds(time);
        spinNowButtonShift.CycleHue = false;
        spinNowButtonShift.gameObject.SetActive(false);
    }

    IEnumerator AutoCloseAfterDelay(float time)
    {
        yield return new WaitForSeconds(time);
        // Deactivates the parent, closing the whole machine; OnStopped schedules this 2.2 seconds
        // (minSpinTime + 0.2) after the reels settle.
        gameObject.transform.parent.gameObject.SetActive(false);
    }

    void SetupSlotItems()
    {
        // Each config value is a JSON array of symbol ids for one reel strip.
        string[] slot3ReelItemArrays = { GameContext.Instance.Config.GetCustom("slots_3reel_wheel1"),
                                        GameContext.Instance.Config.GetCustom("slots_3reel_wheel2"),
                                        GameContext.Instance.Config.GetCustom("slots_3reel_wheel3")};

        slotItems = new int[3][];

        for (int i = 0; i < 3; i++)
        {
            JSONObject slot3ReelCustomItems = new JSONObject(slot3ReelItemArrays[i]);
            slotItems[i] = new int[slot3ReelCustomItems.list.Count];
            for (int j = 0; j < slot3ReelCustomItems.list.Count; j++)
            {
                // Numbers are cast to int, so any fractional part is dropped.
                slotItems[i][j] = (int)slot3ReelCustomItems.list[j].n;
            }
        }
    }

    void SetupRarityValues()
    {
        rarityValues.Clear();

        // The config string is unescaped before parsing, so escaped quotes become valid JSON.
        string config = System.Text.RegularExpressions.Regex.Unescape(GameContext.Instance.Config.GetCustom("slots_3reel_card_cash"));
        JSONObject rarityValuesJSONObject = new JSONObject(config);

        string[] rarityStrings = { "common", "rare", "epic", "legendary", "unique" };
        Rarity[] rarities = { Rarity.Common, Rarity.Rare, Rarity.Epic, Rarity.Legendary, Rarity.Unique };
        for (int i = 0; i < rarityStrings.Length; i++)
        {
            // Expects all five rarity keys in the config object; Clear above keeps Add from
            // meeting duplicate keys.
            this.rarityValues.Add(rarities[i], (int)rarityValuesJSONObject.GetField(rarityStrings[i]).n);
        }
    }

    #region Server
    void GiveSpinReward()
    {
        Player p = GameContext.Instance.Player;

        // At level 7 this grants 7 XP and 14 cash.
        p.AddXp(p.level);
        p.AddCash(p.level * 2);
    }

    int GetBidId()
    {
        // Regular to Golden map to 1 to 4, the same ids winId uses for safes; any other type sends
        // 0.
        int bidId = 0;
        switch (bid.type)
        {
            case Safe.Type.Regular:
                bidId = 1;
                break;
            case Safe.Type.Reinforced:
                bidId = 2;
                break;
            case Safe.Type.Titanium:
                bidId = 3;
                break;
            case Safe.Type.Golden:
                bidId = 4;
                break;
        }

        return bidId;
    }

    int GetReelStopItemId()
    {
        int itemId = 0;

        if (hasWon)
        {
            bool hasrewardbeenset = false;
            // A random start spreads wins over different strip positions when the symbol appears
            // more than once.
            int startpoint = UnityEngine.Random.Range(0, slotItems[stoppingReelIndex].Length);
            for (int i = startpoint; i < slotItems[stoppingReelIndex].Length; i++)
            {
                if (slotItems[stoppingReelIndex][i] == winId)
                {
                    itemId = i;
                    hasrewardbeenset = true;
                    break;
                }
            }

            // Wraps around to search the part before startpoint; if the symbol is nowhere on the
            // strip, position 0 is used.
            if (!hasrewardbeenset)
            {
                for (int i = 0; i < startpoint; i++)
                {
                    if (slotItems[stoppingReelIndex][i] == winId)
                    {
                        itemId = i;
                        hasrewardbeenset = true;
                        break;
                    }
                }
            }
        }
        else
        {
            // On a loss each reel lands on a random position.
            itemId = UnityEngine.Random.Range(0, slotItems[stoppingReelIndex].Length);
            if (stoppingReelIndex == 2)
            {
                int iLoopBreak = 0;
                // For the third reel, steps forward with wraparound while its symbol would equal
                // both earlier reels' symbols, so a loss never shows three of a kind.
                while (slotItems[2][itemId] == slotItems[0][slotReels[0].targetItem] && slotItems[2][itemId] == slotItems[1][slotReels[1].targetItem] && iLoopBreak < slotItems[stoppingReelIndex].Length)
                {
                    itemId = (itemId + 1) % slotItems[stoppingReelIndex].Length;
                }
            }
        }

        return itemId;
    }

    Dictionary<Rarity, int> GetSafeCards()
    {
        // Only the first content list of the safe's drop table is rolled.
        int cityCheck = SafeUtils.GetCityCheck(bid.type, bid.city);
        List<SafeUtils.SafeContentList> safeContent = SafeUtils.DropTables[bid.type][cityCheck].content;
        SafeUtils.SafeContentList safeList = safeContent[0];

        Dictionary<Rarity, int> cardResults = new Dictionary<Rarity, int>();

        foreach (SafeUtils.SafeContent safeContentIter in safeList.list)
        {
            // Each entry is rolled on its own against its chance: with chance 0.3 it is kept when
            // the random value is at most 0.3. Kept amounts add up per rarity and zero amounts are
            // skipped.
            if (UnityEngine.Random.value <= safeContentIter.chance)
            {
                KeyValuePair<Rarity, int> cardResult = new KeyValuePair<Rarity, int>(safeContentIter.rarity, safeContentIter.amount);
                if (cardResult.Value > 0)
                {
                    if (!cardResults.ContainsKey(cardResult.Key))
                        cardResults[cardResult.Key] = 0;
                    cardResults[cardResult.Key] += cardResult.Value;
                }
            }
        }

        return cardResults;
    }

    int GetWinAmount(int rewardId)
    {
        int winAmount = 0;

        switch (rewardId)
        {
            // Cash win: e.g. 3 common cards valued at 10 and 1 rare valued at 50 give 80, plus the
            // .Value of the safe's gold range.
            case 5: //$
                Dictionary<Rarity, int> cardResults = GetSafeCards();

                foreach (KeyValuePair<Rarity, int> cardResult in cardResults)
                {
                    winAmount += rarityValues[cardResult.Key] * cardResult.Value;
                }

                winAmount += SafeUtils.GetMinMaxGoldInSafe(bid).Value;
                break;
            case 6: //RC
                // Chips win: 10 cards in the safe's first content list with factor 1.5 give 15
                // chips.
                winAmount = Mathf.RoundToInt(SafeUtils.GetNumCardsInContentList(bid.GetFirstContentList()) * rewardChipsFactor);
                break;
            default:
                // Safe wins report an amount of 1, meaning one safe.
                winAmount = 1;
                break;
        }

        return winAmount;
    }

    SlotsRewardProvider.RewardType GetRewardType()
    {
        SlotsRewardProvider.RewardType rewardType = SlotsRewardProvider.RewardType.None;
        // Jackpot and cash symbol both pay as Cash; ids outside 0 to 6 give None.
        switch (winId)
        {
            case 0:     //JP
                rewardType = SlotsRewardProvider.RewardType.Cash;
                break;
            case 1:     //Regular Safe
                rewardType = SlotsRewardProvider.RewardType.RegularSafe;
                break;
            case 2:     //Reinforced Safe
                rewardType = SlotsRewardProvider.RewardType.ReinforcedSafe;
                break;
            case 3:     //Titanium Safe
                rewardType = SlotsRewardProvider.RewardType.TitaniumSafe;
                break;
            case 4:     //Golden Safe
                rewardType = SlotsRewardProvider.RewardType.GoldenSafe;
                break;
            case 5:     //$
                rewardType = SlotsRewardProvider.RewardType.Cash;
                break;
            case 6:     // RC
                rewardType = SlotsRewardProvider.RewardType.Chips;
                break;
        }
        return rewardType;
    }

    string GetRewardString()
    {
        string rewardString = string.Empty;
        // Short codes for the reward popup; ids outside 0 to 6 give an empty string.
        switch (winId)
        {
            case 0:     //JP
                rewardString = "cash";
                break;
            case 1:     //Regular Safe
                rewardString = "rsafe";
                break;
            case 2:     //Reinforced Safe
                rewardString = "rfsafe";
                break;
            case 3:     //Titanium Safe
                rewardString = "tsafe";
                break;
            case 4:     //Golden Safe
                rewardString = "gsafe";
                break;
            case 5:     //$
                rewardString = "cash";
                break;
            case 6:     // RC
                rewardString = "rchips";
                break;
        }
        return rewardString;
    }

    JSONObject GetTutorialReward()
    {
        JSONObject jsonObject = null;

        //Override for FTUE
        if (!FtueFlow.Instance.IsCompleted(FtueFlow.FtuePart.Godfather))
        {
            int rewardId = 1;
            // Before the Battle3 part is complete the tutorial always pays the cash symbol.
            if (!FtueFlow.Instance.IsCompleted(FtueFlow.FtuePart.Battle3))
            {
                var randomValue = UnityEngine.Random.Range(0f, 100f);
                rewardId = 5;
            }
            else
            {
                var randomValue = UnityEngine.Random.Range(0f, 100f);
                rewardId = 1;
                // With a roll from 0 to 100: above 76 gives a reinforced safe, above 34.9 cash, 30
                // to 34.9 chips, and 30 or below a regular safe.
                if (randomValue > 76)
                {
                    rewardId = 2;
                }
                else if (randomValue > (23.3f + 11.6f))
                {
                    rewardId = 5;
                }
                else if (randomValue > 30)
                {
                    rewardId = 6;
                }
            }

            // Same fields OnSpinResponse reads, so the scripted win goes down the normal symbol
            // path.
            jsonObject = new JSONObject("{\"isWin\":true,\"isJp\":false,\"symbolid\":" + rewardId + "}");
        }

        return jsonObject;
    }

    void PlayWheelSound()
    {
        AudioManager.SoundClip[] turnwheelClips = new AudioManager.SoundClip[4]{AudioManager.SoundClip.WheelOfFortuneSlotMachine1,
                                            AudioManager.SoundClip.WheelOfFortuneSlotMachine2,
                                            AudioManager.SoundClip.WheelOfFortuneSlotMachine3,
                                            AudioManager.SoundClip.WheelOfFortuneSlotMachine4
            };
        if (turnwheelClips.Length > 0)
        {
            // Picks one of the four wheel clips by the index Rand.Range(0, 4) returns.
            AudioManager.Instance.PlaySound(turnwheelClips[Rand.Range(0, 4)]);
        }
    }
    #endregion
}

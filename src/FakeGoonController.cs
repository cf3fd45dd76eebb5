/*
 * Keeps a list of locally generated goon entries that pay the player small daily cash amounts and
 * a one-off chip gift. GetTax rolls a random cash amount for each entry not yet collected in the
 * current day and records it. GetGift grants four chips once more than a day has passed since
 * creationTime. Both return zero until FtueFlow reports finished. Serialize and Deserialize carry
 * the list, creationTime and the gift flag through JSON, and Serialize fixes creationTime on the
 * first save. ShowFakeProfile fills the shared profile popup and temporarily rewires its Kick
 * button to remove the entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FakeGoonController {

    public int numFakeGoons
    {
        get { return fakeGoons.Count; }
    }
    private List<FakeGoon> fakeGoons = new List<FakeGoon>();
    /// <summary>
    /// Game time of the first save; the gift becomes available more than 86400 seconds after it.
    /// </summary>
    private long creationTime;
    private bool isGiftCollected;

    /// <summary>
    /// A struct, so changing a scalar field means copying an element, editing it and writing it
    /// back, as GetTax does. The cash and chips lists are shared references and change in place.
    /// </summary>
    public struct FakeGoon {
        public string name;
        public string profileTexture;
        public int level, reputation;
        public List<int> cash, chips;
        public long collectionTime;

        public int cashTax
        {
            get
            {
				int cashAmount = 0;
				// Reading this property also trims the history to the newest seven values,
				// dropping the oldest first, and then sums them. Example: ten entries lose the
				// first three, and the last seven are added up.
				if (cash.Count > 7) {
					cash.RemoveRange (0, cash.Count - 7);
				}

                for (int i = 0; i < cash.Count; ++i) {
                    cashAmount += cash[i];
                }
                return cashAmount;
            }
        }

        public int chipsGift
        {
            get
            {
				int chipsAmount = 0;
				// Same seven-value trim and sum as cashTax, applied to chips.
				if (chips.Count > 7) {
					chips.RemoveRange(0, chips.Count - 7);
				}
                for (int i = 0; i < chips.Count; ++i) {
                    chipsAmount += chips[i];
                }
                return chipsAmount;
            }
        }
    }

    public void AddFakeGoon(string name, string profileTexture, int level, int reputation) {
        FakeGoon goon = new FakeGoon();
        goon.name = name;
        goon.profileTexture = profileTexture;
        goon.level = level;
        goon.reputation = reputation;
        // A collectionTime of zero marks the entry as never collected, and GetTax treats such an
        // entry as due.
        goon.collectionTime = 0;
        goon.cash = new List<int>();
        goon.chips = new List<int>();
        fakeGoons.Add(goon);
    }

    public void ClearFakeGoons() {
        fakeGoons.Clear();
    }

    public FakeGoon GetFakeGoon(int index) {
        return fakeGoons[index];
    }

    /// <summary>
    /// Matches playerId against name, so a fake entry is identified by its name; an empty list
    /// gives false.
    /// </summary>
    public bool IsFakeGoon(string playerId) {
        bool result = false;

        for (int i = 0; i < fakeGoons.Count; ++i) {
            if (fakeGoons[i].name == playerId) {
                result = true;
                break;
            }
        }

        return result;
    }

    public bool HasGift() {
        if (!Singleton<FtueFlow>.Instance.IsFtueFinished()) return false;
        // Same condition GetGift checks before paying: the gift is not yet taken and strictly more
        // than 86400 seconds have passed since creationTime.
        return !isGiftCollected && Singleton<GameContext>.Instance.Time - creationTime > 24 * 60 * 60;
    }

    public int GetTax() {
        if (!Singleton<FtueFlow>.Instance.IsFtueFinished()) return 0;

        int sum = 0;

        long day = 24 * 60 * 60;
        // Seconds since the last multiple of 86400 in game time. An entry is due if its last
        // collection is at least that long ago, meaning it came before the current day began.
        // Example: Time 90000 gives 3600, so an entry collected at 86000 (4000 ago) is due and one
        // collected at 87000 (3000 ago) is not.
        long timeFromBeginningOfDay = Singleton<GameContext>.Instance.Time % day;

        for (int i = 0; i < fakeGoons.Count; ++i) {
            long collectionTime = fakeGoons[i].collectionTime;
            if (collectionTime == 0 || (Singleton<GameContext>.Instance.Time - collectionTime >= timeFromBeginningOfDay)) {
                // The int overload of Random.Range excludes the upper bound, so each payment is 2
                // to 9.
                int value = Random.Range(2, 10);
                FakeGoon goon = fakeGoons[i];
                goon.cash.Add(value);
                goon.collectionTime = Singleton<GameContext>.Instance.Time;
                // Writes the changed copy back because FakeGoon is a struct; the cash Add has
                // already changed the shared list.
                fakeGoons[i] = goon;
                
                sum += value;
            }
        }
        return sum;
    }

    public int GetGift() {
        if (!Singleton<FtueFlow>.Instance.IsFtueFinished()) return 0;

        int chips = 0;

        // Only the first entry records the chips, and only if the list is not empty;
        // isGiftCollected then blocks any repeat.
        if (!isGiftCollected && fakeGoons.Count > 0 && (Singleton<GameContext>.Instance.Time - creationTime > 24 * 60 * 60)) {
            chips = 4;
            fakeGoons[0].chips.Add(chips);
            isGiftCollected = true;
        }

        return chips;
    }

    public void ShowFakeProfile(string goonName) {
        // An unknown name gives -1, and nothing is shown.
        int goonIndex = GetGoonIndexByName(goonName);

        if (goonIndex >= 0) {
            PopupController.main.Show(PopupType.Profile);

            // Profile JSON built from the entry's name, level and reputation, with every other
            // field fixed.
            JSONObject jsonData = new JSONObject("{\"name\":\"" + fakeGoons[goonIndex].name + "\",\"level\":" + fakeGoons[goonIndex].level + ",\"reputation\":" + fakeGoons[goonIndex].reputation + ",\"highestRep\":" + fakeGoons[goonIndex].reputation + ",\"wins\":0,\"favCard\":\"None\",\"currentDeck\":[{\"id\":\"Bulldozer\",\"level\":1},{\"id\":\"HoundsPack\",\"level\":1},{\"id\":\"VinnyTheBat\",\"level\":1},{\"id\":\"Hounds\",\"level\":1},{\"id\":\"TheBlade\",\"level\":1},{\"id\":\"ConnyAndHyde\",\"level\":1},{\"id\":\"JohnyTheFlame\",\"level\":1},{\"id\":\"TonyTheShotgun\",\"level\":1}],\"unlockedCards\":32,\"availableCards\":32,\"userCode\":\"000000\",\"lastStateUpdate\":\"1484658400\"}");

            PlayerProfile playerProfile = Object.FindObjectOfType<PlayerProfile>();
            playerProfile.SetUserId(fakeGoons[goonIndex].name);
            playerProfile.SetProfile(jsonData);
            
            GameObject bottomProfilePanel = playerProfile.transform.FindDeepChild("LeaveButtonsPanel").gameObject;
            Button kickBtn = bottomProfilePanel.transform.Find("Kick").GetComponent<Button>();
            // Silences the button's first persistent listener so the normal kick action does not
            // fire for this entry. The added listener restores it, closes the popup, removes the
            // entry at the captured index and refreshes the godfather UI.
            kickBtn.onClick.SetPersistentListenerState(0, UnityEventCallState.Off);
            kickBtn.onClick.AddListener(delegate() {
                kickBtn.onClick.RemoveAllListeners();
                kickBtn.onClick.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
                PopupController.main.Pop();
                fakeGoons.RemoveAt(goonIndex);
                Singleton<GameContext>.Instance.ui.godfatherUI.Refresh();
            });
            // Closing the profile without kicking gives the Kick button back to real profiles.
            Popup popup = playerProfile.GetComponent<Popup>();
            // Declared before it is assigned so the delegate can unsubscribe itself, making the
            // restore run once per opening.
            System.Action restore = null;
            restore = delegate() {
                popup.Close -= restore;
                kickBtn.onClick.RemoveAllListeners();
                kickBtn.onClick.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
            };
            popup.Close += restore;
        }
    }

    public JSONObject Serialize() {
        JSONObject data = new JSONObject();

        JSONObject goonList = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < fakeGoons.Count; ++i) {
            JSONObject goonObject = new JSONObject();
            goonObject.AddField("name", fakeGoons[i].name);
            goonObject.AddField("avatar", fakeGoons[i].profileTexture);
            goonObject.AddField("level", fakeGoons[i].level);
            goonObject.AddField("reputation", fakeGoons[i].reputation);
            // Long timestamps are stored as strings, and Deserialize reads them back with
            // long.Parse.
            goonObject.AddField("collection", fakeGoons[i].collectionTime.ToString());
            JSONObject cashValues = new JSONObject(JSONObject.Type.ARRAY);
            for (int cashIndex = 0; cashIndex < fakeGoons[i].cash.Count; ++cashIndex)
                cashValues.Add(fakeGoons[i].cash[cashIndex]);
            goonObject.AddField("cash", cashValues);

            JSONObject chipValues = new JSONObject(JSONObject.Type.ARRAY);
            for (int chipIndex = 0; chipIndex < fakeGoons[i].chips.Count; ++chipIndex)
                chipValues.Add(fakeGoons[i].chips[chipIndex]);
            goonObject.AddField("chips", chipValues);

            goonList.Add(goonObject);
        }

        // Fixed at the first save, so the one-day gift timer starts then rather than when entries
        // are added.
        if (creationTime == 0) {
            creationTime = Singleton<GameContext>.Instance.Time;
        }
        data.AddField("creation", creationTime.ToString());
        data.AddField("gift", isGiftCollected);            
        data.AddField("goonsList", goonList);

        return data;
    }

    /// <summary>
    /// Replaces the current list. Absent creation and collection values fall back to the current
    /// time and "0". Absent name, avatar, level and reputation fall back to empty, empty, 1 and 0.
    /// </summary>
    public void Deserialize(JSONObject data) {
        if (data == null) return;

        fakeGoons.Clear();

        string creation = null; 
        data.GetField(ref creation, "creation", delegate(string val) {
            creation = Singleton<GameContext>.Instance.Time.ToString();
        });
        creationTime = long.Parse(creation);

        data.GetField(ref isGiftCollected, "gift");
        
        JSONObject goonList = data.GetField("goonsList");
        for (int i = 0; i < goonList.list.Count; ++i) {
            FakeGoon goon = new FakeGoon();
            goonList.list[i].GetField(ref goon.name, "name", delegate(string val) {
                goon.name = string.Empty;
            });
            goonList.list[i].GetField(ref goon.profileTexture, "avatar", delegate(string val) {
                goon.profileTexture = string.Empty;
            });

            goonList.list[i].GetField(ref goon.level, "level", delegate(string val) {
                goon.level = 1;
            });

            goonList.list[i].GetField(ref goon.reputation, "reputation", delegate(string val) {
                goon.reputation = 0;
            });

            string timestamp = null;
            goonList.list[i].GetField(ref timestamp, "collection", delegate(string val) {
                timestamp = "0";
            });
            goon.collectionTime = long.Parse(timestamp);

            JSONObject cashValues = goonList.list[i].GetField("cash");
            goon.cash = new List<int>();
            for (int cashIndex = 0; cashIndex < cashValues.list.Count; ++cashIndex)
                goon.cash.Add((int)cashValues.list[cashIndex].n);

            JSONObject chipValues = goonList.list[i].GetField("chips");
            goon.chips = new List<int>();
            for (int chipIndex = 0; chipIndex < chipValues.list.Count; ++chipIndex)
                goon.chips.Add((int)chipValues.list[chipIndex].n);

            fakeGoons.Add(goon);
        }
    }

    /// <summary>
    /// Linear search by name; the first match wins, and -1 means no entry has that name.
    /// </summary>
    private int GetGoonIndexByName(string goonName) {
        for (int i = 0; i < fakeGoons.Count; ++i) {
            if (fakeGoons[i].name == goonName) {
                return i;
            }
        }
        return -1;
    }
}

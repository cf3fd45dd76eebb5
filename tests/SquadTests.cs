/*
 * Tests the squad chat, fake goons, mode-unlock messages, purchase tracking, the UDP pinger and
 * asset bundle loading inside an in-process scene. Each test starts with
 * LeaderboardTests.NewScene, which returns the BackendServer that the tests seed and then check,
 * or with Engine.Clear. Engine.Tick advances time so that deferred UI updates, animations and
 * coroutines run. Add, Message and Messages build prefabs and chat payloads, and reduce a chat
 * view to one string that a single assertion can compare.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AssetBundles;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class SquadTests
{
    /// <summary>
    /// Loads the prefab at the Resources path and instantiates it under the object named "Canvas",
    /// passing false so its world position is not kept, then returns its T component. If no Canvas
    /// exists, GameObject.Find returns null and the .transform access throws, so callers create the
    /// scene first.
    /// </summary>
    static T Add<T>(string view) where T : Component
    {
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>(view), GameObject.Find("Canvas").transform, false).GetComponent<T>();
    }

    /// <summary>
    /// Builds the JSON payload a chat row is made from. ts is a string, yet the first test finds
    /// "200" stored as lastChatTimestamp 200.
    /// </summary>
    static JSONObject Message(string chatId, string userId, string name, string text, string ts)
    {
        JSONObject msg = new JSONObject();
        msg.AddField("chatid", chatId);
        msg.AddField("userid", userId);
        msg.AddField("name", name);
        msg.AddField("msg", text);
        msg.AddField("ts", ts);
        return msg;
    }

    static string Messages(ChatController chat)
    {
        // Turns each row under Viewport/Content into "Sender:Message", adds " own" when the row
        // has an Image and " protector" when its Protector child is active, and joins the rows
        // with ", ". An empty chat gives "".
        return string.Join(", ", chat.transform.FindDeepChild("Viewport/Content").Cast<Transform>()
            .Select(t => LeaderboardTests.Label(t, "Sender") + ":" + LeaderboardTests.Label(t, "Message")
                + (t.GetComponent<Image>() != null ? " own" : "") + (t.FindDeepChild("Protector").gameObject.activeSelf ? " protector" : "")));
    }

    [Fact]
    public void ChatShowsSendsAndReceivesSquadMessages()
    {
        BackendServer server = LeaderboardTests.NewScene();
        server.AddPlayer("me", "Me", 1500);
        server.AddPlayer("g1", "Gina", 900);
        // Makes g1 a goon in the squad "me", so its messages belong to the player's own squad
        // chat.
        server.goons.Add(new BackendServer.Goon { userid = "g1", squad = "me" });
        GameContext.Instance.Network.GetCredentials();
        // Camera.main looks for an object tagged MainCamera, so the tag is set along with the
        // Camera.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameContext.Instance.ui.godfatherUI = Add<GodfatherUI>("Prefabs/UI/GodfatherUI");
        GodfatherUtil gf = GameContext.Instance.Player.gf;
        gf.godfatherId = null;
        // Seeds three unread messages and shows the badge, so the test can see Setup later reset
        // the count and hide the badge.
        gf.numUnreadChatMessages = 3;
        GameContext.Instance.ui.godfatherUI.UpdateChatNotifications();

        ChatController chat = Add<ChatController>("Prefabs/UI/Chat");
        // Setup with false opens the squad chat. The timestamp check expects 200, the ts of the
        // second message. The player's own row is the one marked own and protector.
        chat.Setup(new List<JSONObject> { Message("me", "g1", "Gina", "hi", "100"), Message("me", "me", "Me", "yo", "200") }, false);
        Assert.Equal("Your squad chat", LeaderboardTests.Label(chat.transform, "Title"));
        Assert.Equal("Gina:hi, Me:yo own protector", Messages(chat));
        Assert.Equal(0, gf.numUnreadChatMessages);
        Assert.Equal(200, gf.lastChatTimestamp);
        Assert.False(GameContext.Instance.ui.godfatherUI.transform.FindDeepChild("ChatNotification").gameObject.activeSelf);

        chat.transform.FindDeepChild("InputField/Text").GetComponent<Text>().text = "hello";
        chat.SendMessage();
        // The sent text is stored in the server's chat list under the chat id "me".
        Assert.Equal("hello", server.chats["me"].Last()["msg"].str);
        Assert.EndsWith("Me:hello own protector", Messages(chat));

        // Only the post to chat "me" and the realtime message for chat "other" follow. The
        // assertion shows that just "back" is added, so messages for another chat id are not
        // shown.
        server.PostChatMessage("g1", "me", "back");
        server.PostChatMessage("g1", "other", "elsewhere");
        chat.OnRealtimeMessage(Message("other", "g1", "Gina", "not here", "300"));
        Assert.EndsWith("Me:hello own protector, Gina:back", Messages(chat));

        // Clearing lastOpened lets the last assertion show that StartWritingMessage opens no
        // keyboard in a protector chat with no godfather.
        TouchScreenKeyboard.lastOpened = null;
        chat.Setup(new List<JSONObject>(), true);
        // The tick lets the protector view finish its update before its title, rows and
        // NoGodfatherText are read.
        Engine.Tick(0.1f);
        Assert.Equal("Your protector chat", LeaderboardTests.Label(chat.transform, "Title"));
        Assert.Equal("", Messages(chat));
        Assert.True(chat.transform.FindDeepChild("NoGodfatherText").gameObject.activeSelf);
        chat.StartWritingMessage();
        Assert.Null(TouchScreenKeyboard.lastOpened);
    }

    [Fact]
    public void FakeGoonsPayTaxAndGiftAndCanBeKicked()
    {
        BackendServer server = LeaderboardTests.NewScene();
        GameContext.Instance.ui.godfatherUI = Add<GodfatherUI>("Prefabs/UI/GodfatherUI");
        FakeGoonController goons = new FakeGoonController();
        goons.AddFakeGoon("Tony", "avatar1", 3, 120);
        goons.AddFakeGoon("Vito", "avatar2", 5, 300);

        // With an empty FTUE list, both tax and gift are 0.
        SetFtueFinished(false);
        Assert.Equal(0, goons.GetTax());
        Assert.Equal(0, goons.GetGift());

        SetFtueFinished(true);
        int tax = goons.GetTax();
        // Tax is the sum of both goons' cashTax and is paid once. A second call returns 0, and the
        // gift of 4 is also given only once.
        Assert.InRange(tax, 4, 18);
        Assert.Equal(tax, goons.GetFakeGoon(0).cashTax + goons.GetFakeGoon(1).cashTax);
        Assert.Equal(0, goons.GetTax());
        Assert.Equal(4, goons.GetGift());
        Assert.Equal(0, goons.GetGift());

        FakeGoonController copy = new FakeGoonController();
        // A Serialize/Deserialize round trip keeps the count, names, levels and cashTax. It also
        // keeps the gift as already taken.
        copy.Deserialize(goons.Serialize());
        Assert.Equal(2, copy.numFakeGoons);
        Assert.Equal("Vito", copy.GetFakeGoon(1).name);
        Assert.Equal(5, copy.GetFakeGoon(1).level);
        Assert.Equal(goons.GetFakeGoon(0).cashTax, copy.GetFakeGoon(0).cashTax);
        Assert.False(copy.HasGift());

        // A hand-written record with creation set to now and a nine-entry cash list gives a
        // cashTax of 15. Leaving out level gives level 1, and "gift":false gives a gift of 0.
        copy.Deserialize(new JSONObject("{\"creation\":\"" + GameContext.Instance.Time + "\",\"gift\":false,\"goonsList\":[{\"name\":\"Sal\",\"cash\":[1,1,1,1,1,1,1,5,5],\"chips\":[]}]}"));
        Assert.Equal(15, copy.GetFakeGoon(0).cashTax);
        Assert.Equal(1, copy.GetFakeGoon(0).level);
        Assert.Equal(0, copy.GetGift());

        // The server gets a goon entry for the fake goon about to be kicked.
        server.goons.Add(new BackendServer.Goon { userid = "Tony", squad = "me" });
        // One profile is opened and popped first, so GetFirstPopup then returns the second one.
        goons.ShowFakeProfile("Vito");
        PopupController.main.Pop();
        goons.ShowFakeProfile("Tony");
        Transform profile = PopupController.main.GetFirstPopup(PopupType.Profile).transform;
        Assert.True(profile.gameObject.activeSelf);
        Assert.Equal("Tony", LeaderboardTests.Label(profile, "NameText"));
        // The reputation shown is the fourth AddFakeGoon argument.
        Assert.Equal("120", LeaderboardTests.Label(profile, "ReputationText"));
        // Kicking closes the profile and removes that fake goon while the other stays. One server
        // goon entry is left.
        profile.FindDeepChild("LeaveButtonsPanel/Kick").GetComponent<Button>().onClick.Invoke();
        Assert.False(profile.gameObject.activeSelf);
        Assert.Equal(1, goons.numFakeGoons);
        Assert.False(goons.IsFakeGoon("Tony"));
        Assert.True(goons.IsFakeGoon("Vito"));
        Assert.Single(server.goons);
    }

    /// <summary>
    /// Marks the FTUE finished by filling the player's ftue list with every FtuePart value, or
    /// unfinished by leaving it empty.
    /// </summary>
    static void SetFtueFinished(bool finished)
    {
        List<FtueFlow.FtuePart> ftue = GameContext.Instance.Player.ftue;
        ftue.Clear();
        if (finished)
            ftue.AddRange((FtueFlow.FtuePart[])Enum.GetValues(typeof(FtueFlow.FtuePart)));
    }

    [Fact]
    public void ModeUnlockMessageUnlocksTheCurrentMode()
    {
        LeaderboardTests.NewScene();
        WindowController.main.Show(WindowType.Menu);
        Transform desk = GameObject.Find("Canvas/Menu/BottomDesk").transform;
        Player player = GameContext.Instance.Player;
        // Both modes start locked, so the test can see that closing the message unlocks only the
        // current game type.
        player.isCoOpUnlocked = player.isDeathmatchUnlocked = false;
        GameContext.Instance.ui.CurrentGameType = MatchController.GameType.Coop;
        Transform message = Add<CongratsMessageController>("Prefabs/UI/Popups/ModeUnlockMessage").transform;
        message.Find("CloseButton").GetComponent<Button>().onClick.Invoke();

        Assert.True(player.isCoOpUnlocked);
        Assert.False(desk.Find("Coop/Unlock").gameObject.activeSelf);
        Assert.True(desk.Find("DM/Unlock").gameObject.activeSelf);
        // Closing starts the close animation. After a 1.1 s tick the message object is destroyed,
        // and Unity's overloaded == reports it as null.
        Assert.True(message.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ModeUnlockMessageClose"));
        Engine.Tick(1.1f);
        Assert.True(message == null);
        GameContext.Instance.ui.CurrentGameType = MatchController.GameType.Deathmatch;
        Add<CongratsMessageController>("Prefabs/UI/Popups/ModeUnlockMessage").transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(player.isDeathmatchUnlocked);
        Assert.False(desk.Find("DM/Unlock").gameObject.activeSelf);
    }

    [Fact]
    public void PurchaseIsTrackedWithAppsFlyerAndTheActivity()
    {
        Engine.Clear();
        // Clearing the recorded Android calls lets Single find the one TrackInapp call made here.
        AndroidJavaObject.calls.Clear();
        Product product = new Product
        {
            definition = new ProductDefinition { storeSpecificId = "store.chips.10" },
            metadata = new ProductMetadata { isoCurrencyCode = "EUR", localizedPrice = 4.99m }
        };
        new GameObject("Tracker").AddComponent<LanleRoAppsFlyer>().TrackInapp(product);

        Assert.Equal("EUR", AppsFlyer.currencyCode);
        Assert.Equal(GameContext.Instance.GetUserCode(), AppsFlyer.customerUserID);
        var call = AndroidJavaObject.calls.Single(c => c.method == "TrackInapp");
        // The store id, currency code, the price as a string and "1" are passed in that order.
        Assert.Equal(new object[] { "store.chips.10", "EUR", "4.99", "1" }, call.args);
    }

    [Fact]
    public void PingerPicksTheHostThatAnswered()
    {
        Engine.Clear();
        // The local echo server answers UDP on port 54322 until it is disposed.
        using (new UdpEcho(54322))
        {
            UDPServerPinger pinger = new UDPServerPinger();
            pinger.PingServers();
            DateTime end = DateTime.Now.AddSeconds(5);
            // Polls for up to five real seconds, advancing the pinger by 0.1 s and sleeping 50 ms
            // each round, until it picks host index 1.
            while (DateTime.Now < end && pinger.GetBestHostIndex() != 1)
            {
                pinger.Update(0.1f);
                Thread.Sleep(50);
            }
            Assert.Equal(1, pinger.GetBestHostIndex());
        }
    }

    [Fact]
    public void AssetBundleOperationsCompleteAndPublishTheManifest()
    {
        Engine.Clear();
        GameObject asset = new GameObject("Asset");
        AssetBundleLoadAssetOperationSimulation simulated = new AssetBundleLoadAssetOperationSimulation(asset);
        // The simulated operation is already complete, so MoveNext is false. GetAsset returns the
        // asset only for its own type and null for any other.
        Assert.False(simulated.MoveNext());
        Assert.Same(asset, simulated.GetAsset<GameObject>());
        Assert.Null(simulated.GetAsset<TextAsset>());

        // The manifest is cleared, so the assertions can see when Initialize publishes it.
        AssetBundleManager.AssetBundleManifestObject = null;
        AssetBundleLoadManifestOperation operation = AssetBundleManager.Initialize("bundles");
        bool resumed = false;
        IEnumerator Wait()
        {
            yield return operation;
            resumed = true;
        }
        // Wait runs on the scene's AssetBundleManager. The first tick leaves it suspended with no
        // manifest. The second tick finishes the operation, resumes Wait and publishes the
        // manifest that the operation returns.
        UnityEngine.Object.FindObjectOfType<AssetBundleManager>().StartCoroutine(Wait());
        Engine.Tick(0.1f);
        Assert.False(resumed);
        Assert.Null(AssetBundleManager.AssetBundleManifestObject);
        Engine.Tick(0.1f);
        Assert.True(resumed);
        Assert.NotNull(AssetBundleManager.AssetBundleManifestObject);
        Assert.Same(AssetBundleManager.AssetBundleManifestObject, operation.GetAsset<AssetBundleManifest>());
    }
}

/*
 * Checks the match's on-screen parts against a running match. Each test builds the GameObjects and
 * children that a component looks up by name, adds the component last, and then advances the match
 * with the MatchTests helpers or Engine.Tick before reading texts, active states, animator states
 * and transforms. Notices are found among the direct children of the Canvas that StartMatch
 * creates. The tests cover the clock and its time notices, emotes and their rate limit, the debug
 * panel, unit and tower animators, camera shake, bullets, a shaker, and a cutscene player that
 * runs without a match.
 */
using System.Collections.Generic;
using System.Linq;
using Lockstep;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PresentationTests
{
    static GameObject Child(GameObject parent, string name) {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    static T Child<T>(GameObject parent, string name) where T : Component {
        return Child(parent, name).AddComponent<T>();
    }

    /// <summary>
    /// Searches only the direct children of the Canvas, by name prefix, so instantiated objects
    /// whose names end in "(Clone)" still match.
    /// </summary>
    static List<Transform> OnCanvas(string prefix) {
        return GameObject.Find("Canvas").transform.Cast<Transform>().Where(t => t.name.StartsWith(prefix)).ToList();
    }

    /// <summary>
    /// One more tick after the step is reached lets per-frame code show that step.
    /// </summary>
    static void TickUntil(MatchController mc, uint step) {
        MatchTests.RunToStep(mc, step);
        Engine.Tick(1f / 30f);
    }

    [Fact]
    public void ClockShowsTimeLeftNoticesAndOvertime() {
        MatchController mc = MatchTests.StartMatch();
        // Removing all simulated objects keeps buildings from fighting, so only time drives the
        // clock.
        mc.simulator.GetSimObjects().Clear();
        GameObject clock = new GameObject("Clock");
        Text title = Child<Text>(clock, "Title");
        Text text = Child<Text>(clock, "Text");
        // The component is added after its Title and Text children already exist.
        clock.AddComponent<TimeCounter>();
        Engine.Tick(1f / 30f);
        // "3:00" at step 0 and "1:00" at step 1200 mean the clock counts ten steps a second: 1200
        // steps is 120 seconds.
        Assert.Equal("3:00", text.text);

        // Setting simStep directly skips ahead without running the steps in between.
        mc.stepManager.simStep = 1190;
        TickUntil(mc, 1200);
        Assert.Equal("1:00", text.text);
        // The one-minute notice uses the same prefab as the 30-second one and shows 60 in it.
        Assert.Equal("60", OnCanvas("TimeLeft30Seconds").Single().Find("30Text").GetComponent<Text>().text);
        Assert.Equal("OneMinuteRemaining", AudioManager.Instance.GetComponent<AudioSource>().clip.name);
        TickUntil(mc, 1229);
        // The token production notice appears between steps 1229 and 1231.
        Assert.Empty(OnCanvas("TokenProduction"));
        TickUntil(mc, 1231);
        Assert.Single(OnCanvas("TokenProduction"));

        mc.stepManager.simStep = 1490;
        TickUntil(mc, 1500);
        // Last picks the new notice, because the one from step 1200 may still be on the canvas.
        Assert.Equal("30", OnCanvas("TimeLeft30Seconds").Last().Find("30Text").GetComponent<Text>().text);

        mc.stepManager.simStep = 1700;
        TickUntil(mc, 1720);
        Assert.Equal(Color.red, text.color); // 28 s left
        TickUntil(mc, 1730);
        Assert.NotEqual(Color.red, text.color);
        TickUntil(mc, 1795);
        // By step 1795 five ten-second notices are on the canvas, read in child order.
        Assert.Equal(new[] { "1", "2", "3", "4", "5" }, OnCanvas("TimeLeft10Seconds").Select(t => t.Find("NumberText").GetComponent<Text>().text));
        // The title stays empty during regular time.
        Assert.Equal("", title.text);
        TickUntil(mc, 1810);
        Assert.Equal("OVERTIME", title.text);
        // Step 1810 is one second into overtime at ten steps a second, so a minute of overtime
        // shows 0:59.
        Assert.Equal("0:59", text.text);
        Assert.Single(OnCanvas("SuddenDeath"));
    }

    [Fact]
    public void EmoteGoesThroughTheNextStepAndSpamShowsWaitMessage() {
        MatchController mc = MatchTests.StartMatch();
        // The panel starts inactive, so the search has to include inactive objects.
        EmoteController emotes = Object.FindObjectOfType<EmoteController>(true);
        Assert.False(emotes.gameObject.activeSelf);
        HandController hand = mc.players[0].GetHandController();
        emotes.TogglePanelVisible();
        // While the panel is open, the hand's CanvasGroup is fully transparent.
        Assert.Equal(0f, hand.transform.FindDeepChild("Hand").GetComponent<CanvasGroup>().alpha);

        emotes.OnEmoteClicked((int)EmoteController.Emotes.Thanks);
        Assert.Equal(1f, hand.transform.FindDeepChild("Hand").GetComponent<CanvasGroup>().alpha);
        // A click queues an EmoteCommand for the next step instead of acting at once.
        uint step = mc.stepManager.SimStep + 1;
        Assert.IsType<EmoteCommand>(mc.commandManager.collection.commands[step].Single());
        TickUntil(mc, step);
        Transform text = OnCanvas("EmoteText").Single();
        Assert.Equal("Thanks!", text.Find("Text").GetComponent<Text>().text);
        // Player 0's emote appears on the left, as shown by layer 1 of the animator.
        Assert.True(text.GetComponent<Animator>().GetCurrentAnimatorStateInfo(1).IsName("EmoteTextAppearLeft"));

        // the opponent's emotes show by its side, each replacing its last
        mc.commandManager.collection.AddCommand(mc.stepManager.SimStep + 1, new EmoteCommand(1, (byte)EmoteController.Emotes.GoodLuck));
        TickUntil(mc, mc.stepManager.SimStep + 1);
        text = OnCanvas("EmoteText").Last();
        Assert.Equal("Good luck!", text.Find("Text").GetComponent<Text>().text);
        Assert.True(text.GetComponent<Animator>().GetCurrentAnimatorStateInfo(1).IsName("EmoteTextAppearRight"));
        mc.commandManager.collection.AddCommand(mc.stepManager.SimStep + 1, new EmoteCommand(1, (byte)EmoteController.Emotes.ThumbsUp));
        TickUntil(mc, mc.stepManager.SimStep + 1);
        // Only one text remains, because the new opponent emote replaced the previous one.
        Assert.Single(OnCanvas("EmoteText"));
        // The thumbs-up emote also uses a face animator: its side is on layer 1 and the emote
        // itself on layer 0.
        Animator face = OnCanvas("EmoteFace").Single().GetComponent<Animator>();
        Assert.True(face.GetCurrentAnimatorStateInfo(1).IsName("EmoteSmileyAppearRight"));
        Assert.True(face.GetCurrentAnimatorStateInfo(0).IsName("ThumbsUp"));

        // Quick clicks use up the allowance, so the next click after these three is refused.
        for (int i = 0; i < 3; i++) {
            emotes.OnEmoteClicked((int)EmoteController.Emotes.Thanks);
        }
        int queued = mc.commandManager.collection.commands.Values.Sum(c => c.Count);
        // The refusal message appears on the first card in the hand.
        Text message = hand.GetHand()[0].transform.Find("DebugMessage").GetComponent<Text>();
        Assert.False(message.gameObject.activeSelf);
        emotes.OnEmoteClicked((int)EmoteController.Emotes.Thanks);
        Assert.Equal(queued, mc.commandManager.collection.commands.Values.Sum(c => c.Count));
        Assert.True(message.gameObject.activeSelf);
        Assert.Equal("Wait a while before sending emotes!", message.text);
    }

    [Fact]
    public void DebugPanelShowsStepsSetsSpeedAndTogglesColliders() {
        MatchController mc = MatchTests.StartMatch();
        // Each child is named the way the panel looks it up, and the panel is added after they
        // exist.
        GameObject view = new GameObject("DebugPanel");
        Text step = Child<Text>(view, "CurrentStep");
        Child<Text>(view, "SimDelta");
        Child<Text>(view, "AdvanceSteps");
        Child<Text>(view, "LastStepDif");
        Text player = Child<Text>(view, "PlayerId");
        Slider slider = Child<Slider>(view, "SpeedControl");
        DebugPanel panel = view.AddComponent<DebugPanel>();
        // The radius views act as templates; the building one carries Collider and Buildable
        // children.
        panel.unitRadius = new GameObject("UnitRadiusView");
        panel.buildingRadius = new GameObject("BuildingRadiusView");
        Child(panel.buildingRadius, "Collider");
        Child(panel.buildingRadius, "Buildable");
        TickUntil(mc, 3);
        // The texts update on the frame after step 3.
        Assert.Equal("Current Step: " + mc.stepManager.simStep, step.text);
        Assert.Equal("player Id : 0", player.text);

        slider.maxValue = 3f;
        slider.value = 2f;
        // The slider's value is applied only when OnSliderValueChanged is called, which happens
        // here directly, and the speed then equals the value.
        panel.OnSliderValueChanged();
        Assert.Equal(2f, mc.stepManager.speed);

        Unit unit = (Unit)mc.simulator.Spawn(Resources.Load<GameObject>("Prefabs/Cards/TheBlade"), new Vector2d(0.0, -4.0), 0, 1);
        // Turning colliders on adds a UnitRadius view under units and a BuildingRadius view under
        // buildings.
        panel.ToggleViewUnitColliders(true);
        Assert.NotNull(unit.transform.Find("UnitRadius"));
        Transform tower = mc.defaultBuildings[1].transform.Find("BuildingRadius");
        // The tower's collider view is scaled to (2, 2, 0).
        Assert.Equal(new Vector3(2, 2, 0), tower.Find("Collider").localScale);
        panel.ToggleViewUnitColliders(false);
        // The views disappear only after a tick.
        Engine.Tick(1f / 30f);
        Assert.Null(unit.transform.Find("UnitRadius"));
        Assert.Null(mc.defaultBuildings[1].transform.Find("BuildingRadius"));
    }

    [Fact]
    public void AnimatorsBulletsAndShakesFollowTheMatch() {
        MatchController mc = MatchTests.StartMatch();
        Unit blade = (Unit)mc.simulator.Spawn(Resources.Load<GameObject>("Prefabs/Cards/TheBlade"), new Vector2d(-5.1, -2.0), 0, 1);
        TickUntil(mc, 20);
        UnitAnimator walker = (UnitAnimator)blade.animator;
        Assert.Equal("move_0", walker.lastAnim); // walking up the screen
        CrownBuildingAnimator tower = (CrownBuildingAnimator)mc.defaultBuildings[4].GetComponent<CrownBuilding>().animator;
        // Allows up to 300 ticks, ten seconds, for the tower to start any attack animation.
        for (int i = 0; i < 300 && !tower.lastAnim.StartsWith("attack_"); i++) {
            Engine.Tick(1f / 30f);
        }
        Assert.StartsWith("attack_", tower.lastAnim);

        // a missile strike shakes the camera, which settles, and bumps the device
        Transform camera = Camera.main.transform;
        Vector3 rest = camera.localPosition;
        mc.simulator.Spawn(Resources.Load<GameObject>("Prefabs/Cards/AirStrike"), new Vector2d(5.1, 6.5), 0, 1);
        bool shook = false;
        // The position is sampled on every tick because the shake is brief. After 90 ticks, three
        // seconds, the camera must be back exactly at rest.
        for (int i = 0; i < 90; i++) {
            Engine.Tick(1f / 30f);
            shook |= camera.localPosition != rest;
        }
        Assert.True(shook);
        Assert.Equal(rest, camera.localPosition);
        // The strike also leaves the haptic mode at three weak bumps.
        Assert.Equal(HapticFeedbackMode.THREE_WEAK_BUMPS, HapticFeedback.instance.lastMode);

        GameObject bullet = new GameObject("Bullet");
        Bullet b = bullet.AddComponent<Bullet>();
        b.effectOnReach = new GameObject("Hit");
        // The bullet flies from the origin to (3, 0). After 20 ticks, two thirds of a second, it
        // has destroyed itself and spawned a copy of its reach effect.
        b.Setup(Vector2.zero, new Vector2(3, 0), 0.5f);
        for (int i = 0; i < 20; i++) {
            Engine.Tick(1f / 30f);
        }
        // Unity's overloaded equality makes a destroyed object compare equal to null.
        Assert.True(bullet == null);
        Assert.NotNull(GameObject.Find("Hit(Clone)"));

        Shaker shaker = new GameObject("Shaker").AddComponent<Shaker>();
        shaker.shakeTarget = new GameObject("Sign");
        // Equal minimum and maximum cooldowns fix the wait between shakes at half a second, which
        // falls within the 20 ticks.
        shaker.shakeMinCooldown = shaker.shakeMaxCooldown = 0.5f;
        bool turned = false;
        for (int i = 0; i < 20; i++) {
            Engine.Tick(1f / 30f);
            // Any rotation of the target during the ticks counts as a shake.
            turned |= shaker.shakeTarget.transform.eulerAngles != Vector3.zero;
        }
        Assert.True(turned);
    }
    [Fact]
    public void CutsceneFadesInMovesOnClicksAndCloses() {
        // There is no match here; clearing the engine removes objects left by earlier tests.
        Engine.Clear();
        GameObject root = new GameObject("Cutscene");
        Button background = Child<Button>(root, "Background");
        GameObject view = new GameObject("Player");
        view.AddComponent<RectTransform>().sizeDelta = new Vector2(640, 100);
        view.transform.SetParent(root.transform);
        Image first = Child<Image>(view, "Scene1");
        Child<Image>(view, "Scene2");
        CutscenePlayer cutscene = view.AddComponent<CutscenePlayer>();
        // Each entry belongs to one scene: x and y are its anchored position and z its scale, as
        // the asserts check.
        cutscene.positionZoom = new[] { new Vector3(10, 20, 1.5f), new Vector3(30, 40, 2f) };
        bool ended = false;
        cutscene.onCutsceneEnded += () => ended = true;
        for (int i = 0; i < 15; i++) {
            Engine.Tick(1f / 30f);
        }
        // Half a second in, the first scene is partway through fading in.
        Assert.InRange(first.color.a, 0.3f, 0.7f);
        for (int i = 0; i < 55; i++) {
            Engine.Tick(1f / 30f);
        }
        // By about 2.3 seconds the view has settled on the first scene's position and zoom.
        Assert.Equal(new Vector2(10, 20), view.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal(1.5f, view.transform.localScale.x);

        // A background click moves on to the second scene.
        background.onClick.Invoke();
        for (int i = 0; i < 20; i++) {
            Engine.Tick(1f / 30f);
        }
        Assert.Equal(new Vector2(30, 40), view.GetComponent<RectTransform>().anchoredPosition);
        // A click on the last scene closes the cutscene: the root goes inactive and
        // onCutsceneEnded fires.
        background.onClick.Invoke();
        Engine.Tick(1f / 30f);
        Assert.False(root.activeSelf);
        Assert.True(ended);
    }
}

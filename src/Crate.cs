/*
 * Runs a pickup crate that reappears on a timer and rewards the team whose object touches it. In
 * the NotSpawned state, Simulate counts spawnTimer down and then spawns the crate on one of two
 * mirrored points. In the Spawned state, CheckCollisions tests every MapObject against the pickup
 * radius, and OnPickup hides the crate, rolls a reward and grants it through that team's
 * MatchProcessor. A floating icon and text show the reward. Subscribers to onCratePickup are
 * notified after each grant.
 */
using Lockstep;
using Spine;
using Spine.Unity;
using DG.Tweening;
using UnityEngine;

public class Crate : SimObject
{
    #region variables

    /// <summary>
    /// Raised after a reward has been granted.
    /// </summary>
    public event System.Action onCratePickup;

    public Sprite cashIcon;
    public Sprite chipsIcon;
    public Sprite tokensIcon;

    [SerializeField]
    [ReadOnly]
    private State state;
    
    [FixedNumber]
    public long pickupRadius = FixedMath.One;

    [FixedNumber]
    public long spawnInterval = FixedMath.One;
    [FixedNumber]
    public long spawnTimer;


    /// <summary>
    /// Assigned in OnCreate; CheckCollisions and the reward methods need it.
    /// </summary>
    private Simulator simulator;
    private SkeletonAnimation skeletonAnimation;

    #endregion variables

    private enum State
    {
        None,
        NotSpawned,
        Spawned
    }

    #region setup
    private void Awake()
    {
        skeletonAnimation = transform.FindDeepChild("Visual").GetComponent<SkeletonAnimation>();
    }

    void Start() {
        skeletonAnimation.state.Start += delegate(TrackEntry a) {
            // Each time an animation starts, the skeleton returns to its setup pose first, so
            // leftovers from the previous animation do not show.
            skeletonAnimation.skeleton.SetToSetupPose();
        };
    }

    public bool IsSpawned()
    {
        return state == State.Spawned;
    }

    public override void OnCreate(Simulator simulator)
    {
        this.simulator = simulator;
    }

    public void Setup(Map map)
    {
        if (map.objectsParent) {
            transform.SetParent(map.objectsParent);
        }
        state = State.NotSpawned;
        spawnTimer = this.spawnInterval;
    }
    #endregion setup

    #region simulate
    public override void Simulate(long delta)
    {
        if (state == State.NotSpawned) {
            spawnTimer -= delta;
            if (spawnTimer <= 0) {
                Vector2d spawnPos = new Vector2d(5.1, 0);
                // Mirrors the spawn point to negative x when Rand.Range(2) returns 1.
                if (Rand.Range(2) == 1) {
                    // reverse spawn pos.x
                    spawnPos.x = -spawnPos.x;
                }
                Spawn(spawnPos);
            }
        }
    }

    public override void RenderUpdate(float progress)
    {
    }
    #endregion simulate

    public override void CheckCollisions()
    {
        if (state == State.Spawned) {
            foreach (SimObject obj in simulator.GetSimObjects().Values) {
                if (obj != this && obj is MapObject) {
                    MapObject mapObj = (MapObject)obj;
                    // Compares squared distances against the squared sum of pickup radius and
                    // object radius, avoiding a square root.
                    if (position.SqrDistance(mapObj.position) <= (pickupRadius + mapObj.GetRadius()).Pow2())
                        OnPickup(mapObj);
                }
            }
        }
    }

    protected void OnPickup(MapObject obj) {
        // Guards repeat calls within one collision pass: after the first pickup the state is
        // NotSpawned and later overlaps are ignored.
        if (state != State.Spawned) {
            return;
        }
        state = State.NotSpawned;
        skeletonAnimation.state.SetAnimation(0, "disappear", false);
        
        int roll = Rand.Range(100);
        int result = 2;

        // Rolls in 0..9 give chips, 10..54 give cash and the rest give tokens: a roll of 30 yields
        // cash.
        if (roll < 10) {
            result = 1;
        }
        else if (roll < 55) {
            result = 0;
        }
        else if (roll < 100) {
            result = 2;
        }

        if (Singleton<GameContext>.Instance.matchType == MatchController.MatchType.Training ||
            Singleton<GameContext>.Instance.matchType == MatchController.MatchType.Ftue) {
            // Training and Ftue matches always give tokens, whatever the roll.
            result = 2;
        }

        switch (result) {
            case 0:
                GiveCash(obj.team);
                break;
            case 1:
                GiveChips(obj.team);
                break;
            case 2:
                GiveTokens(obj.team);
                break;
        }

        if (onCratePickup != null) {
            onCratePickup();
        }
    }

    public void Spawn(Vector2d position)
    {
        this.position = position;
        this.state = State.Spawned;
        this.spawnTimer = spawnInterval;
        skeletonAnimation.state.SetAnimation(0, "appear", false);
        skeletonAnimation.state.AddAnimation(0, "idle", true, 0f);
        transform.position = position.ToVector3();

        AudioManager.Instance.PlaySound(AudioManager.SoundClip.CrateDrop);
    }

    private void GiveTokens(int team)
    {
        MatchProcessor processor = (MatchProcessor)simulator.GetCommandProcessor(team);
        // Added as energy on the picking team's processor and shown as the same number.
        int val = Rand.Range(1, 5);

        processor.AddEnergy(FixedMath.Create(val), false);

        CreatePickupInfoText(tokensIcon, string.Format("+{0}", val));
    }

    private void GiveCash(int team)
    {
        MatchProcessor processor = (MatchProcessor)simulator.GetCommandProcessor(team);
        // The processor rolls and adds the amount, and the crate only displays it.
        int cash = processor.RollCrateCash();
        processor.AddEarnedCash(cash);
        
        CreatePickupInfoText(cashIcon, string.Format("+{0}", cash));
    }

    private void GiveChips(int team)
    {
        MatchProcessor processor = (MatchProcessor)simulator.GetCommandProcessor(team);
        int chips = processor.RollCrateChips();
        processor.AddEarnedChips(chips);

        CreatePickupInfoText(chipsIcon, string.Format("+{0}", chips));
    }

    private void CreatePickupInfoText(Sprite sprite, string text)
    {
        const string PREFAB_PATH = "Prefabs/UI/PickupInfo";

        // Loads the prefab via GSResources and expects children named Icon and Text and a
        // CanvasGroup on the root.
        GameObject pickupInfo = GameObject.Instantiate(GSResources.Load(PREFAB_PATH) as GameObject);

        pickupInfo.transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite = sprite;
        pickupInfo.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = text;

        // Parented to the InfoCanvas object while keeping local layout, then placed at the crate's
        // world position.
        pickupInfo.transform.SetParent(GameObject.Find("InfoCanvas").transform, false);
        pickupInfo.transform.position = transform.position;

        float positionY = pickupInfo.transform.localPosition.y;

        float duration = 3.0f;
        
        // Over three seconds the label rises 200 local units, punches its scale once, fades its
        // group to transparent and fades the icon's outline.
        var tween = pickupInfo.transform.DOLocalMoveY(positionY + 200, duration);
        tween.SetEase(Ease.InCirc);

        pickupInfo.transform.DOPunchScale(new Vector3(2.0f, 2.0f, 2.0f), 0.5f, 5, 0.5f);

        var tween1 = pickupInfo.GetComponent<CanvasGroup>().DOFade(0.0f, duration);
        tween1.SetEase(Ease.InCirc);

        pickupInfo.transform.Find("Icon").GetComponent<UnityEngine.UI.Outline>().DOColor(new Color(0, 0, 0, 0), duration);
    }
}

/*
 * Builds and referees a two-team match. Awake registers the controller in GameContext, creates the
 * command manager, map and simulator, seeds Rand, then creates one MatchProcessor per team, spawns
 * each team's HQ and two towers, adds the hand and emote UI and the crate, and connects to the
 * match relay for online matches. GetResult turns the winner into a result from the local player's
 * side, using the simulation step count as the match clock. Units the simulator creates are passed
 * on through onUnitSpawned.
 */
using System;
using System.Collections.Generic;
using Lockstep;
using UnityEngine;

public class MatchController : MonoBehaviour
{
    public const int SECONDS_BEFORE_OVERTIME = 180;
    public const int SECONDS_BEFORE_MATCH_OVER = 240;
    public const int NUM_PLAYERS = 2;

    // arena positions (fixed point); team 0 at the bottom, team 1 mirrored at the top
    private const long HQ_Y = 622592;       // 9.5
    private const long TOWER_X = 334234;    // 5.1
    private const long TOWER_Y = 425984;    // 6.5

    public enum GameType
    {
        Versus,
        Coop,
        Deathmatch
    }

    public enum MatchType
    {
        Training,
        Ftue,
        Online
    }

    public GameType gameType = GameType.Versus;
    public int myPlayer = 0;
    public int seed = 1;
    public string matchHost = "127.0.0.1";
    public int matchPort = 54320;

    public MatchProcessor[] players;
    public List<GameObject> defaultBuildings = new List<GameObject>();
    public SimStepManager stepManager;
    public CommandManager commandManager;
    public Map map;
    public Simulator simulator;
    public MatchNetwork matchNetwork;
    public Crate crate;

    public event Action<Unit> onUnitSpawned;

    private List<CrownBuilding> crownBuildings = new List<CrownBuilding>();

    public bool IsOvertime
    {
        get { return GetSecondsElapsed() > SECONDS_BEFORE_OVERTIME; }
    }

    void Awake()
    {
        // Done first so code reading GameContext's mc, such as team colouring by myPlayer, finds
        // this controller.
        Singleton<GameContext>.Instance.mc = this;

        commandManager = new CommandManager();
        map = new Map();
        simulator = new Simulator(map);
        simulator.onCreateObject.Add(OnCreateObject);
        // Seeded before the processors are built, since their deck shuffles draw from Rand; the
        // same seed gives the same hands.
        Rand.InitState(seed);

        stepManager = GetComponent<SimStepManager>();
        if (stepManager) {
            stepManager.Setup(this);
        }

        // Both teams are built from the local player's active deck.
        List<Card> deck = GetActiveDeck();
        players = new MatchProcessor[NUM_PLAYERS];
        for (int team = 0; team < NUM_PLAYERS; team++) {
            players[team] = new MatchProcessor(this, team, deck);
            simulator.AddCommandProcessor(team, players[team]);
        }

        // Needs the processors in place, since it stores each team's HQ in them.
        SpawnDefaultBuildings();

        GameObject hand = Instantiate(GSResources.Load("Prefabs/UI/Battle/Hand") as GameObject, GameObject.Find("Canvas").transform, false);
        // Only the local team's processor gets the hand UI.
        players[myPlayer].handController = hand.GetComponent<HandController>();
        GameObject emotes = Instantiate(GSResources.Load("Prefabs/UI/Battle/EmotePanel") as GameObject, GameObject.Find("Canvas").transform, false);
        emotes.GetComponent<EmoteController>().Setup(NUM_PLAYERS);

        crate = Instantiate(GSResources.Load("Prefabs/Crate") as GameObject).GetComponent<Crate>();
        crate.Setup(map);
        simulator.AddObject(crate);

        if (Singleton<GameContext>.Instance.matchType == MatchType.Online) {
            matchNetwork = new MatchNetwork(commandManager);
            matchNetwork.Connect(matchHost, matchPort);
        }
    }

    public MatchResult GetResult()
    {
        int winner = GetWinner();
        if (winner == -1) {
            return MatchResult.NONE;
        }
        if (winner == -2) {
            return MatchResult.DRAW;
        }
        return winner == myPlayer ? MatchResult.WIN : MatchResult.LOSE;
    }

    // team that won, -1 while the match runs, -2 for a draw
    private int GetWinner()
    {
        bool alive0 = players[0].IsAlive();
        bool alive1 = players[1].IsAlive();
        if (!alive0 || !alive1) {
            // A single HQ standing makes its team the winner; none standing is a draw.
            return alive0 ? 0 : (alive1 ? 1 : -2);
        }

        // sudden death: in overtime the first team ahead on crown buildings wins
        if (!IsOvertime) {
            return -1;
        }
        // At 200 s with three crown buildings against two, the difference is 1 and team 0 wins at
        // once.
        int buildingDifference = CountCrownBuildings(0) - CountCrownBuildings(1);
        if (buildingDifference != 0) {
            return buildingDifference > 0 ? 0 : 1;
        }

        // Equal crown counts keep the match going until 240 s, when the HQ with more health wins
        // and equal health is a draw.
        if (GetSecondsElapsed() < SECONDS_BEFORE_MATCH_OVER) {
            return -1;
        }
        long healthDifference = players[0].hq.GetHealth() - players[1].hq.GetHealth();
        if (healthDifference != 0) {
            return healthDifference > 0 ? 0 : 1;
        }
        return -2;
    }

    private int CountCrownBuildings(int team)
    {
        int count = 0;
        foreach (CrownBuilding building in crownBuildings) {
            if (building.team == team && building.alive) {
                count++;
            }
        }
        return count;
    }

    private int GetSecondsElapsed()
    {
        // Step count times step length is fixed-point time; shifting by SHIFT_AMOUNT truncates to
        // whole seconds, so 180.9 s counts as 180 and IsOvertime turns true only from 181.
        return (int)((stepManager.simStep * stepManager.GetStepTime()) >> FixedMath.SHIFT_AMOUNT);
    }

    private List<Card> GetActiveDeck()
    {
        Player player = Singleton<GameContext>.Instance.Player;
        List<Card> deck = new List<Card>();
        // The second dimension of decks holds the slots of each deck; each slot of the active deck
        // indexes a card in player.cards.
        for (int i = 0; i < player.decks.GetLength(1); i++) {
            deck.Add(player.cards[player.decks[player.activeDeck, i]]);
        }
        return deck;
    }

    private void SpawnDefaultBuildings()
    {
        GameObject hqPrefab = GSResources.Load("Prefabs/Buildings/HQ") as GameObject;
        GameObject towerPrefab = GSResources.Load("Prefabs/Buildings/Tower") as GameObject;

        for (int team = 0; team < NUM_PLAYERS; team++) {
            // Team 0 sits at negative y and team 1 at the mirrored positive y; each gets its HQ on
            // the centre line and a tower on either side, all at level 1.
            long side = team == 0 ? -1 : 1;
            players[team].hq = SpawnCrownBuilding(hqPrefab, new Vector2d(0L, HQ_Y * side), team);
            SpawnCrownBuilding(towerPrefab, new Vector2d(-TOWER_X, TOWER_Y * side), team);
            SpawnCrownBuilding(towerPrefab, new Vector2d(TOWER_X, TOWER_Y * side), team);
        }
    }

    private CrownBuilding SpawnCrownBuilding(GameObject prefab, Vector2d position, int team)
    {
        CrownBuilding building = (CrownBuilding)simulator.Spawn(prefab, position, team, 1);
        defaultBuildings.Add(building.gameObject);
        crownBuildings.Add(building);
        return building;
    }

    private void OnCreateObject(SimObject obj)
    {
        Unit unit = obj as Unit;
        // Only Units are forwarded, and only when something has subscribed.
        if (unit != null && onUnitSpawned != null) {
            onUnitSpawned(unit);
        }
    }
}

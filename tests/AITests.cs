/*
 * Runs short matches from MatchTests.StartMatch with an AI on team 1 and checks what it does.
 * Commands pairs each queued UseCardCommand of a team with the simulation step it is queued for.
 * WaitForCommand ticks the engine at 30 frames a second until team 1 has one. Three tests let the
 * AI play and check the card, place and step it picks. The last builds an AIEnvironment and asks
 * decision nodes and the NormalDifficulty tree for answers as a crate and units appear.
 */
using System.Collections.Generic;
using System.Linq;
using Lockstep;
using UnityEngine;
using Xunit;

public class AITests
{
    static AIController AddAI(AIController.Difficulty difficulty = AIController.Difficulty.Normal) {
        AIController ai = new GameObject("AI").AddComponent<AIController>();
        ai.teamId = 1;
        ai.difficulty = difficulty;
        return ai;
    }

    /// <summary>
    /// The collection maps a step to its commands. This flattens it, keeps only UseCardCommands
    /// whose playerId is the team, and keeps the step as the key.
    /// </summary>
    static List<KeyValuePair<uint, UseCardCommand>> Commands(MatchController mc, int team) {
        return mc.commandManager.collection.commands
            .SelectMany(kv => kv.Value.OfType<UseCardCommand>().Select(c => new KeyValuePair<uint, UseCardCommand>(kv.Key, c)))
            .Where(kv => kv.Value.playerId == team).ToList();
    }

    // ticks until the AI has queued a command (or the time is up)
    static KeyValuePair<uint, UseCardCommand> WaitForCommand(MatchController mc, float seconds) {
        // The bound counts frames, so 3 seconds allows up to 90 ticks of 1/30 s. SingleOrDefault
        // gives a pair with a null Value when nothing was queued, and throws if team 1 queued more
        // than one.
        for (int i = 0; i < seconds * 30 && Commands(mc, 1).Count == 0; i++) {
            Engine.Tick(1f / 30f);
        }
        return Commands(mc, 1).SingleOrDefault();
    }

    static Unit SpawnEnemy(MatchController mc, string card, double x, double y) {
        // Units placed here are counted in AIEnvironment.enemyUnits, as the last test shows.
        return (Unit)mc.simulator.Spawn(Resources.Load<GameObject>("Prefabs/Cards/" + card), new Vector2d(x, y), 0, 1, true);
    }

    static float Distance(Vector2d a, double x, double y) {
        return Vector2.Distance(new Vector2(a.x.ToFloat(), a.y.ToFloat()), new Vector2((float)x, (float)y));
    }

    [Fact]
    public void NormalAIPicksCrateOnlyWhenAffordableAndRunsItAtItsStep() {
        Random.InitState(3);
        MatchController mc = MatchTests.StartMatch();
        AddAI();
        MatchProcessor ai = mc.players[1];
        // With 2 energy and a multiplier of 0 the energy does not grow, and the AI must queue
        // nothing in 90 ticks.
        ai.energy = FixedMath.One * 2;
        ai.energyMultiplier = 0;
        mc.crate.Spawn(new Vector2d(-5.1, 0.0));
        Assert.Null(WaitForCommand(mc, 3).Value);

        // With full energy the command must be for the next simulation step, within 1.5 of (-5.1,
        // 1.5), and inside team 1's zone.
        ai.energy = MatchProcessor.MAX_ENERGY;
        var command = WaitForCommand(mc, 2);
        Assert.Equal(mc.stepManager.SimStep + 1, command.Key);
        Card card = ai.GetCardFromHand(command.Value.handId);
        Assert.Equal(CardType.Unit, card.type);
        Assert.True(Distance(command.Value.position, -5.1, 1.5) < 1.5);
        Assert.True(mc.map.IsInZone(command.Value.position, 1));

        var spawned = new List<uint>();
        // Each team-1 spawn records its step, so the list must hold numUnits copies of the
        // command's step. The energy check needs the multiplier to still be 0, so that the summon
        // cost is the only change.
        mc.onUnitSpawned += u => { if (u.team == 1) spawned.Add(mc.stepManager.SimStep); };
        MatchTests.RunToStep(mc, command.Key);
        Assert.Equal(Enumerable.Repeat(command.Key, card.data.numUnits), spawned);
        Assert.Equal(MatchProcessor.MAX_ENERGY - card.GetSummonCost(), ai.energy);
    }

    [Fact]
    public void NormalAIDefendsWithUnitsThatCanHitTheAttackers() {
        Random.InitState(3);
        MatchController mc = MatchTests.StartMatch();
        AddAI();
        mc.players[1].energy = MatchProcessor.MAX_ENERGY;
        Engine.Tick(1f / 30f);
        // For three ground Blades at y 7.5, the card's attack must not be limited to buildings,
        // and it must land within 2 of their middle.
        foreach (double x in new[] { -1.0, 0.0, 1.0 }) {
            SpawnEnemy(mc, "TheBlade", x, 7.5);
        }
        var command = WaitForCommand(mc, 2).Value;
        AttackModule attack = mc.players[1].GetCardFromHand(command.handId).GetPrefab().GetComponent<AttackModule>();
        Assert.NotEqual(AttackModule.TargetType.Building, attack.targetType);
        Assert.True(Distance(command.position, 0, 7.5) < 2);

        // A new match with the same seed and three VinnyTheBat flyers at x -5.1. The card must hit
        // air and ground and land within 2 of the top flyer.
        Random.InitState(3);
        mc = MatchTests.StartMatch();
        AddAI();
        mc.players[1].energy = MatchProcessor.MAX_ENERGY;
        Engine.Tick(1f / 30f);
        foreach (double y in new[] { 3.5, 4.0, 4.5 }) {
            SpawnEnemy(mc, "VinnyTheBat", -5.1, y);
        }
        command = WaitForCommand(mc, 2).Value;
        Card card = mc.players[1].GetCardFromHand(command.handId);
        Assert.Equal(AttackModule.TargetType.AirGround, card.GetPrefab().GetComponent<AttackModule>().targetType);
        Assert.True(Distance(command.position, -5.1, 4.5) < 2);
    }

    [Fact]
    public void FakePlayerPlaysTheBestValueForTheCost() {
        Random.InitState(5);
        MatchController mc = MatchTests.StartMatch();
        AIController ai = AddAI(AIController.Difficulty.FakePlayer);
        mc.players[1].energy = MatchProcessor.MAX_ENERGY;
        var command = WaitForCommand(mc, 2).Value;

        var environment = new AIEnvironment(mc, ai);
        // Evaluates the four hand slots. Comparing values rather than indexes lets a tie for the
        // best value per cost pass.
        var evaluations = Enumerable.Range(0, 4).Select(i => new UseCardAction().EvaluateCard(i, environment)).ToList();
        Assert.Equal(evaluations.Max(e => e.valuePerCost), evaluations[command.handId].valuePerCost);
        Assert.True(mc.map.IsInZone(command.position, 1));
    }

    [Fact]
    public void DecisionNodesAnswerOnTheMatchAndTheTreeWalksToTheirAction() {
        MatchController mc = MatchTests.StartMatch();
        AIController ai = AddAI();
        var env = new AIEnvironment(mc, ai);
        var tree = new NormalDifficulty();
        // At the start there is no threat and no crate, and the AI's energy is at least 5 but
        // under 6, as the HasEnergy checks show.
        Assert.False(new ShouldDefend().IsPositive(env));
        Assert.False(new HasCrateDropped().IsPositive(env));
        Assert.Null(tree.MakeDecision(env)); // no threat, no crate: ShouldAttack leads nowhere
        Assert.False(new IsGroundAttack(IsGroundAttack.Location.Everywhere).IsPositive(env));
        Assert.True(new HasEnergy(5).IsPositive(env));
        Assert.False(new HasEnergy(6).IsPositive(env));
        Card unit = Singleton<GameContext>.Instance.Player.cards["TheBlade"];
        Assert.True(new IsUnitCard(unit).IsPositive(env));
        Assert.False(new IsUnitCard(Singleton<GameContext>.Instance.Player.cards["AirStrike"]).IsPositive(env));
        Assert.False(new IsUnitCard(null).IsPositive(env));

        mc.crate.Spawn(new Vector2d(5.1, 0.0));
        // The crate flags are read after UpdateState. A crate at x 5.1 sets only the right-bridge
        // flag and leads the tree to PickCrate.
        env.UpdateState();
        Assert.True(env.hasCrateDroppedOnRightBridge && !env.hasCrateDroppedOnLeftBridge);
        Assert.IsType<PickCrate>(tree.MakeDecision(env));

        // one enemy before the bridge on the right
        SpawnEnemy(mc, "TheBlade", 5.1, 1.5);
        // The Blade at y 1.5 has not crossed, so neither node fires yet.
        Assert.False(new HasEnemyCrossedTheBridge().IsPositive(env));
        Assert.False(new IsLeftSideUnderAttack().IsPositive(env));
        // two flyers over the left side, near the HQ
        SpawnEnemy(mc, "VinnyTheBat", -3, 8);
        SpawnEnemy(mc, "VinnyTheBat", -6, 4);
        // With the flyers added, the crossing, HQ and left-side nodes and ShouldDefend all become
        // true. IsGroundAttack holds only at the right bridge, where the Blade is, since only
        // flyers reach the left tower and the HQ.
        Assert.Equal(3, env.enemyUnits.Count);
        Assert.True(new HasEnemyCrossedTheBridge().IsPositive(env));
        Assert.True(new IsHQUnderAttack().IsPositive(env));
        Assert.True(new IsLeftSideUnderAttack().IsPositive(env));
        Assert.True(new ShouldDefend().IsPositive(env));
        Assert.False(new IsGroundAttack(IsGroundAttack.Location.LeftTower).IsPositive(env));
        Assert.False(new IsGroundAttack(IsGroundAttack.Location.HQ).IsPositive(env));
        Assert.True(new IsGroundAttack(IsGroundAttack.Location.RightBridge).IsPositive(env));
        Assert.IsType<SpawnUnitOnDefense>(tree.MakeDecision(env));

        // more own units on our side than attackers: no defence
        foreach (double x in new[] { -3.0, -1.0, 1.0, 3.0 }) {
            mc.simulator.Spawn(Resources.Load<GameObject>("Prefabs/Cards/TheBlade"), new Vector2d(x, 5.0), 1, 1);
        }
        // Spawned with 1 where SpawnEnemy passes 0, these count as friendly, and four against
        // three enemies turns ShouldDefend false.
        Assert.Equal(4, env.friendlyUnits.Count);
        Assert.False(new ShouldDefend().IsPositive(env));
    }
}

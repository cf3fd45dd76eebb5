/*
 * Drives whole matches through the lockstep engine. StartMatch builds a fresh scene with a
 * MatchController, RunToStep ticks the engine until the simulation reaches a step, and commands
 * are queued on the command collection at explicit steps so their effects can be checked at
 * exactly that step. The tests cover card play and payment, the timed result rules, rebuilding
 * commands from protobuf reconnect data, and an online match that advances only when a local
 * MatchRelay closes steps. StartMatch and RunToStep are also used by the presentation tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Google.Protobuf;
using Lockstep;
using UnityEngine;
using Viceprotocol.Commands;
using Xunit;

public class MatchTests
{
    // the scene roots the scripts find by name, as the start makes them
    internal static MatchController StartMatch(MatchController.MatchType type = MatchController.MatchType.Training) {
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        Singleton<GameContext>.Instance.matchType = type;
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraShake>();
        new GameObject("Canvas").AddComponent<RectTransform>();
        new GameObject("InfoCanvas").AddComponent<RectTransform>();
        GameObject simulator = new GameObject("Simulator");
        simulator.AddComponent<SimStepManager>();
        return simulator.AddComponent<MatchController>();
    }

    internal static void RunToStep(MatchController mc, uint step) {
        // Ticks a thirtieth of a second at a time until SimStep reaches the target. The cap of
        // 100000 ticks ends the loop when the simulation stalls, and the caller's asserts then
        // report it.
        for (int i = 0; i < 100000 && mc.stepManager.SimStep < step; i++) {
            Engine.Tick(1f / 30f);
        }
    }

    /// <summary>
    /// Returns the first slot, from 0 up to HAND_SIZE - 1, whose card satisfies the predicate; an
    /// XunitException fails the test when none does.
    /// </summary>
    internal static byte HandSlot(MatchProcessor player, System.Func<Card, bool> match) {
        for (byte i = 0; i < MatchProcessor.HAND_SIZE; i++) {
            if (match(player.GetCardFromHand(i))) {
                return i;
            }
        }
        throw new Xunit.Sdk.XunitException("no such card in hand");
    }

    static List<KeyValuePair<uint, Unit>> RecordSpawns(MatchController mc) {
        var spawned = new List<KeyValuePair<uint, Unit>>();
        // Each entry pairs the sim step current when the event fires with the unit, so a test can
        // check which step a command took effect on.
        mc.onUnitSpawned += u => spawned.Add(new KeyValuePair<uint, Unit>(mc.stepManager.SimStep, u));
        return spawned;
    }

    static void Kill(MapObject target) {
        // Deals the target's health plus one fixed-point unit, which is more than enough to
        // destroy it. 1 - team names the other team, for example 1 for a team-0 target.
        target.TakeDamage(new Damage(target.GetHealth() + FixedMath.One, Damage.Type.Unit, target, 1 - target.team, target));
    }

    [Fact]
    public void CommandSpawnsPaidUnitsAtItsStepAndHQLossEndsMatch() {
        MatchController mc = StartMatch();
        Assert.Equal(6, mc.defaultBuildings.Count);
        Assert.Equal(3, mc.defaultBuildings.Count(b => b.GetComponent<CrownBuilding>().team == 1));
        MatchProcessor me = mc.players[0];
        Assert.All(Enumerable.Range(0, 4), i => Assert.NotNull(me.GetCardFromHand(i)));
        Assert.Equal(MatchProcessor.START_ENERGY, me.energy);

        byte slot = HandSlot(me, c => c.id == "HoundsPack" || c.id == "TheBlade" || c.id == "ConnyAndHyde");
        Card card = me.GetCardFromHand(slot);
        Card next = me.nextCard;
        var spawned = RecordSpawns(mc);
        // Queues the card for player 0 at step 5; at step 4 nothing may have spawned yet.
        mc.commandManager.collection.AddCommand(5, new UseCardCommand(0, slot, new Vector2d(-5.1, -4)));
        RunToStep(mc, 4);
        Assert.Empty(spawned);
        RunToStep(mc, 5);

        Assert.Equal(card.data.numUnits, spawned.Count);
        Assert.All(spawned, s => { Assert.Equal(5u, s.Key); Assert.Equal(0, s.Value.team); });
        // Player 1 has played nothing and gains energy the same way, so the energy gap between the
        // players is the cost paid.
        Assert.Equal(card.GetSummonCost(), mc.players[1].energy - me.energy);
        // The next card fills the slot that was played.
        Assert.Same(next, me.GetCardFromHand(slot));

        // a card that cannot be paid is not played
        me.energy = 0;
        // Energy and its multiplier are zeroed so player 0 cannot pay at step 6; the card in slot
        // 0 must stay in hand and nothing spawns.
        me.energyMultiplier = 0;
        Card kept = me.GetCardFromHand(0);
        mc.commandManager.collection.AddCommand(6, new UseCardCommand(0, 0, new Vector2d(-5.1, -4)));
        RunToStep(mc, 6);
        Assert.Equal(card.data.numUnits, spawned.Count);
        Assert.Same(kept, me.GetCardFromHand(0));

        // units walk up their lane and the enemy tower shoots back
        Unit unit = spawned[0].Value;
        long startY = unit.position.y;
        RunToStep(mc, 150);
        // Passes if the unit died on the way or moved more than one unit up the y axis.
        Assert.True(!unit.alive || unit.position.y > startY + FixedMath.One);

        Kill(mc.players[1].hq);
        RunToStep(mc, 151);
        Assert.Equal(MatchResult.WIN, mc.GetResult());
        uint endStep = mc.stepManager.SimStep;
        // A full second of ticks after the win advances no step, because the simulation stops once
        // a result exists.
        Engine.Tick(1f);
        Assert.Equal(endStep, mc.stepManager.SimStep);
    }

    [Fact]
    public void TimeDecidesByCrownBuildingsThenHQHealth() {
        MatchController mc = StartMatch();
        mc.simulator.GetSimObjects().Clear(); // nothing fights: only the clock and the rules act
        MatchProcessor me = mc.players[0];
        RunToStep(mc, 100);
        // Player 0 loses a side crown building, so player 1 leads on crown buildings.
        Kill(mc.defaultBuildings.Select(b => b.GetComponent<CrownBuilding>()).First(b => b.team == 0 && !b.headquarters));
        RunToStep(mc, 1800);
        Assert.False(mc.IsOvertime);
        Assert.Equal(MatchResult.NONE, mc.GetResult());
        // The asserts place the end of regular time between steps 1800 and 1810.
        RunToStep(mc, 1810);
        // sudden death: the first team ahead on crown buildings in overtime wins
        Assert.True(mc.IsOvertime);
        Assert.Equal(MatchResult.LOSE, mc.GetResult());

        mc = StartMatch();
        mc.simulator.GetSimObjects().Clear();
        // One point of damage to player 1's HQ is the only difference. Crown buildings are level,
        // so the result waits for overtime to end at step 2400 and then goes to the side with more
        // HQ health.
        mc.players[1].hq.TakeDamage(new Damage(FixedMath.One, Damage.Type.Unit, mc.players[1].hq, 0, me.hq));
        RunToStep(mc, 2399);
        Assert.Equal(MatchResult.NONE, mc.GetResult());
        RunToStep(mc, 2400);
        Assert.Equal(MatchResult.WIN, mc.GetResult());

        mc = StartMatch();
        mc.simulator.GetSimObjects().Clear();
        // With nothing changed, the end of overtime gives a draw.
        RunToStep(mc, 2400);
        Assert.Equal(MatchResult.DRAW, mc.GetResult());
    }

    static PackedCommand Pack(global::Command command) {
        // Serializes the command's protocol message to bytes under its Id, which is the
        // per-command shape a reconnect message carries.
        return new PackedCommand { Command = command.Id, Msg = command.CreateProtocol().ToByteString() };
    }

    [Fact]
    public void ReconnectDataRebuildsCommandsAndFillsEmptySteps() {
        var reconnect = new ReconnectCommand();
        var step3 = new StepCommands { Step = 3 };
        step3.Pack.Add(Pack(new global::UseCardCommand(1, 2, new Vector2d(FixedMath.One * 3, FixedMath.One * 5))));
        var step7 = new StepCommands { Step = 7 };
        step7.Pack.Add(Pack(new global::EmoteCommand(0, 4)));
        reconnect.Steps.Add(step3);
        reconnect.Steps.Add(step7);
        var manager = new CommandManager();
        manager.collection.AddCommand(2, new global::EmoteCommand(1, 1)); // stale local data goes

        // Parsing the serialized bytes checks what comes off the wire, not the objects built
        // above. 10 is the last step, and every step up to it must be marked present even when it
        // has no commands.
        manager.InitCommandsFromReconnectData(ReconnectCommand.Parser.ParseFrom(reconnect.ToByteArray()), 10);

        Assert.All(Enumerable.Range(1, 10), s => Assert.True(manager.HasSteps((uint)s)));
        // Only steps 3 and 7 hold commands; the stale step 2 emote is gone.
        Assert.Equal(new[] { 3u, 7u }, manager.collection.commands.Where(kv => kv.Value.Count > 0).Select(kv => kv.Key).OrderBy(s => s));
        var useCard = Assert.IsType<global::UseCardCommand>(manager.GetCommands(3).Single());
        Assert.Equal(1, useCard.playerId);
        Assert.Equal(2, useCard.handId);
        Assert.Equal(new Vector2d(FixedMath.One * 3, FixedMath.One * 5), useCard.position);
        var emote = Assert.IsType<global::EmoteCommand>(manager.GetCommands(7).Single());
        Assert.Equal(0, emote.playerId);
        Assert.Equal(4, emote.emoteId);
    }

    [Fact]
    public void OnlineMatchRunsRelayedCommandAtTheRelaysStep() {
        // The relay listens on a fixed loopback port and closes a step only when Step is called.
        var relay = new MatchRelay(new IPEndPoint(IPAddress.Loopback, 54320));
        MatchController mc = StartMatch(MatchController.MatchType.Online);
        var spawned = RecordSpawns(mc);
        for (int i = 0; i < 10; i++) {
            Engine.Tick(1f / 30f);
        }
        Assert.Equal(0u, mc.stepManager.SimStep); // waits for the relay
        // Two closed steps let the client advance to step 2 and no further.
        relay.Step();
        relay.Step();
        for (int i = 0; i < 10; i++) {
            Engine.Tick(1f / 30f);
        }
        Assert.Equal(2u, mc.stepManager.SimStep);

        // Picks any unit card that player 0 can currently pay for.
        byte slot = HandSlot(mc.players[0], c => c.type == CardType.Unit && c.GetSummonCost() <= mc.players[0].energy);
        mc.matchNetwork.SendGameCommand(new global::UseCardCommand(0, slot, new Vector2d(0.0, -4.0)));
        // The command goes to the relay's open step, 3, the one after the last closed step.
        Assert.Equal(3u, relay.OpenStep);
        for (int i = 0; i < 10; i++) {
            Engine.Tick(1f / 30f);
        }
        // The command runs only once the relay closes step 3.
        Assert.Empty(spawned);
        relay.Step();
        Engine.Tick(0.2f);
        Assert.NotEmpty(spawned);
        Assert.All(spawned, s => { Assert.Equal(3u, s.Key); Assert.Equal(0, s.Value.team); });

        // Reconnect data rebuilds the client's commands: step 3 holds the sent card and steps 1
        // and 2 are empty.
        relay.SendReconnect();
        Assert.IsType<global::UseCardCommand>(mc.commandManager.GetCommands(3).Single());
        Assert.All(new uint[] { 1, 2 }, s => Assert.Empty(mc.commandManager.GetCommands(s)));
        // The singleton outlives the test, so its match type is set back to Training, which is
        // StartMatch's default.
        Singleton<GameContext>.Instance.matchType = MatchController.MatchType.Training;
    }
}

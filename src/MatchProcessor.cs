/*
 * Holds one team's match state: a shuffled card cycle of four hand slots, a next card and a queue,
 * plus energy that refills each tick up to a cap. Commands from the simulator arrive in
 * ProcessCommand; card plays are paid for, spawn their units and rotate the cycle, while other
 * commands run against this processor. Cash and chips from crates are totalled here, and the team
 * counts as alive while its HQ stands.
 */
using System.Collections.Generic;
using Lockstep;
using UnityEngine;

public class MatchProcessor : CommandProcessor
{
    public const int HAND_SIZE = 4;
    public const long START_ENERGY = FixedMath.One * 5;
    public const long MAX_ENERGY = FixedMath.One * 10;
    public const long ENERGY_PER_SECOND = FixedMath.One * 2 / 5;
    public const long UNIT_SPACING = FixedMath.One * 2 / 5; // between the units of one card

    public int team;
    public long energy = START_ENERGY;
    public long energyMultiplier = FixedMath.One;
    public int earnedCash;
    public int earnedChips;
    public CrownBuilding hq;
    public HandController handController;
    public Card nextCard;

    private MatchController matchController;
    private Card[] hand = new Card[HAND_SIZE];
    private Queue<Card> deck = new Queue<Card>();

    public MatchProcessor(MatchController matchController, int team, List<Card> cards)
    {
        this.matchController = matchController;
        this.team = team;

        List<Card> shuffled = new List<Card>(cards);
        // Swaps from the back with a slot drawn by Rand, so the order follows Rand's state. The
        // card list needs at least HAND_SIZE + 1 cards, as Dequeue throws on an empty queue.
        for (int i = shuffled.Count - 1; i > 0; i--) {
            int j = Rand.Range(i + 1);
            Card card = shuffled[i];
            shuffled[i] = shuffled[j];
            shuffled[j] = card;
        }
        foreach (Card card in shuffled) {
            deck.Enqueue(card);
        }
        for (int i = 0; i < HAND_SIZE; i++) {
            hand[i] = deck.Dequeue();
        }
        nextCard = deck.Dequeue();
    }

    public override void Simulate(long delta)
    {
        // Per tick the gain is delta * 0.4 * energyMultiplier; a 0.1 s tick adds 0.04 tokens, and
        // 0.08 once 120 s have passed.
        long gain = FixedMath.Mul(FixedMath.Mul(delta, ENERGY_PER_SECOND), energyMultiplier);
        // tokens come twice as fast in the last minute of regular time and in overtime
        SimStepManager stepManager = matchController.stepManager;
        if (stepManager.simStep * stepManager.GetStepTime() >= FixedMath.One * (MatchController.SECONDS_BEFORE_OVERTIME - 60)) {
            gain *= 2;
        }
        AddEnergy(gain, false);
    }

    public override void ProcessCommand(Command command)
    {
        UseCardCommand useCard = command as UseCardCommand;
        if (useCard == null) {
            command.Execute(this);
            return;
        }

        Card card = GetCardFromHand(useCard.handId);
        long cost = card.GetSummonCost();
        // A play the team cannot afford is dropped without touching energy or hand.
        if (cost > energy) {
            return;
        }
        energy -= cost;

        GameObject prefab = card.GetPrefab();
        int numUnits = Mathf.Max(card.data.numUnits, 1);
        for (int i = 0; i < numUnits; i++) {
            // Spreads the units along x around the target point: three units get offsets -0.4, 0
            // and 0.4, two get -0.2 and 0.2.
            Vector2d offset = new Vector2d(UNIT_SPACING * (2 * i - (numUnits - 1)) / 2, 0L);
            matchController.simulator.Spawn(prefab, useCard.position + offset, team, card.level);
        }

        hand[useCard.handId] = nextCard;
        // The played card goes to the back of the queue and the waiting next card takes its hand
        // slot.
        deck.Enqueue(card);
        nextCard = deck.Dequeue();
    }

    public long GetAvailableEnergy()
    {
        // energy less what the commands waiting for a later step will spend
        long available = energy;
        foreach (var step in matchController.commandManager.collection.commands) {
            if (step.Key <= matchController.stepManager.SimStep) {
                continue;
            }
            foreach (Command command in step.Value) {
                UseCardCommand useCard = command as UseCardCommand;
                if (useCard != null && useCard.playerId == team) {
                    // Prices the card in that slot now, and the result can fall below zero.
                    available -= GetCardFromHand(useCard.handId).GetSummonCost();
                }
            }
        }
        return available;
    }

    public Card GetCardFromHand(int handId)
    {
        return hand[handId];
    }

    public void AddEnergy(long amount, bool ignoreMax)
    {
        energy += amount;
        if (!ignoreMax && energy > MAX_ENERGY) {
            energy = MAX_ENERGY;
        }
    }

    public int RollCrateCash()
    {
        return Rand.Range(10, 51);
    }

    public void AddEarnedCash(int cash)
    {
        earnedCash += cash;
    }

    public int RollCrateChips()
    {
        return Rand.Range(1, 4);
    }

    public void AddEarnedChips(int chips)
    {
        earnedChips += chips;
    }

    public bool IsAlive()
    {
        // Needs hq, which MatchController sets when it spawns the buildings.
        return hq.alive;
    }

    public HandController GetHandController()
    {
        return handController;
    }
}

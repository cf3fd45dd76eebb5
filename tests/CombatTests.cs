using System.Collections.Generic;
using System.Linq;
using Lockstep;
using UnityEngine;
using Xunit;

public class CombatTests
{
    const long STEP = FixedMath.One / 10;

    static void NewScene() {
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
    }

    // a bare simulation without visuals
    static Simulator NewSimulator() {
        NewScene();
        Simulator sim = new Simulator(new Map());
        sim.visualsEnabled = false;
        return sim;
    }

    // the scene roots the program makes, with the match set up by MatchController
    static MatchController NewMatch() {
        NewScene();
        Singleton<GameContext>.Instance.matchType = MatchController.MatchType.Training;
        new GameObject("Canvas").AddComponent<RectTransform>();
        new GameObject("InfoCanvas").AddComponent<RectTransform>();
        GameObject root = new GameObject("Simulator");
        root.AddComponent<SimStepManager>();
        return root.AddComponent<MatchController>();
    }

    // tests place objects anywhere (ignoreZone)
    static T Spawn<T>(Simulator sim, string view, Vector2d pos, int team) where T : SimObject {
        return (T)sim.Spawn(Resources.Load<GameObject>("Prefabs/" + view), pos, team, 1, true);
    }

    static T Spawn<T>(Simulator sim, string view, double x, double y, int team) where T : SimObject {
        return Spawn<T>(sim, view, new Vector2d(x, y), team);
    }

    static void Run(Simulator sim, double seconds) {
        for (int i = 0; i < seconds * 10; i++) {
            sim.Step(STEP);
        }
    }

    static float Hp(MapObject o) {
        return o.GetHealth().ToFloat();
    }

    [Fact]
    public void UnitsHitTheirTargetOrAnArea() {
        Simulator sim = NewSimulator();
        // no crown buildings: units only move to chase what they see
        Unit tony = Spawn<Unit>(sim, "Cards/TonyTheShotgun", -6, -6, 0);
        Unit[] left = { Spawn<Unit>(sim, "Cards/HoundsPack", -6.3, -2, 1), Spawn<Unit>(sim, "Cards/HoundsPack", -5.7, -2, 1) };
        Unit johny = Spawn<Unit>(sim, "Cards/JohnyTheFlame", 6, -6, 0);
        Unit[] right = { Spawn<Unit>(sim, "Cards/HoundsPack", 5.7, -2, 1), Spawn<Unit>(sim, "Cards/HoundsPack", 6.3, -2, 1) };
        Run(sim, 0.9);
        Assert.All(left.Concat(right), h => Assert.Equal(180f, Hp(h)));
        for (int i = 0; i < 20 && left.All(h => Hp(h) == 180f); i++) {
            sim.Step(STEP);
        }
        // a targeted shot hurts one hound only
        Assert.Equal(new[] { 120f, 180f }, left.Select(Hp).OrderBy(h => h).ToArray());
        for (int i = 0; i < 20 && right.All(h => Hp(h) == 180f); i++) {
            sim.Step(STEP);
        }
        // the flame lands on an area and hurts both
        Assert.All(right, h => Assert.Equal(100f, Hp(h)));
        Assert.Equal(400f, Hp(tony));
        Assert.Equal(500f, Hp(johny));
    }

    [Fact]
    public void SpellsHitAfterTheirDelay() {
        Simulator sim = NewSimulator();
        CrownBuilding tower = Spawn<CrownBuilding>(sim, "Buildings/Tower", 5.1, -6.5, 0);
        Unit near = Spawn<Unit>(sim, "Cards/TheBlade", 5.1, -4, 0);
        Unit far = Spawn<Unit>(sim, "Cards/TheBlade", 0, -4, 0);
        DamageSpell strike = Spawn<DamageSpell>(sim, "Cards/AirStrike", 5.1, -5.5, 1);
        Run(sim, 1.4);
        Assert.Equal(700f, Hp(near));
        Run(sim, 0.2);
        Assert.Equal(300f, Hp(near));
        Assert.Equal(700f, Hp(far));
        // crown buildings take a share of spell damage
        Assert.InRange(Hp(tower), 1839.5f, 1840.5f);
        Assert.DoesNotContain(strike, sim.GetSimObjects().Values);

        // a lasting spell: nothing during its delay, a blow when it starts, a burn while it lasts
        DirtyBombSpell bomb = Spawn<DirtyBombSpell>(sim, "Spells/DirtyBombSpell", 0, -4, 1);
        Assert.Equal(bomb.GetPotentialValueInPosition(1, bomb.position, sim), bomb.GetPotentialValueInPosition(1, bomb.position));
        Run(sim, 0.9);
        Assert.Equal(700f, Hp(far));
        Run(sim, 0.3);
        Assert.InRange(Hp(far), 700f - 150 - 40 * 0.3f, 700f - 150);
        Run(sim, 3);
        Assert.InRange(Hp(far), 429.5f, 430.5f);
        Assert.DoesNotContain(bomb, sim.GetSimObjects().Values);
        Run(sim, 1);
        Assert.InRange(Hp(far), 429.5f, 430.5f);
    }

    [Fact]
    public void SacrificeTakesOwnUnitsForTheirTokens() {
        MatchController mc = NewMatch();
        Simulator sim = mc.simulator;
        Unit own = Spawn<Unit>(sim, "Cards/TheBlade", 0, -4, 0);
        Unit summoned = Spawn<Unit>(sim, "Cards/HoundsPack", 1, -4, 0);
        summoned.IsSummoned = true;
        Unit ownFar = Spawn<Unit>(sim, "Cards/TheBlade", -4, -4, 0);
        Unit enemy = Spawn<Unit>(sim, "Cards/TheBlade", -1, -4, 1);
        SacrificeSpell spell = Spawn<SacrificeSpell>(sim, "Spells/SacrificeSpell", 0, -4, 0);
        Assert.Equal(FixedMath.One * 3, spell.GetPotentialValueInPosition(0, spell.position, sim));
        mc.players[0].energy = 0;
        Run(sim, 0.6);
        Assert.False(own.alive || summoned.alive);
        Assert.True(ownFar.alive && enemy.alive);
        // the blade's 3 tokens (a summoned unit gives none) besides 0.6 s of regeneration
        Assert.InRange(mc.players[0].energy.ToFloat(), 3.2f, 3.3f);
    }

    [Fact]
    public void CratePickupRewardsThePicker() {
        MatchController mc = NewMatch();
        Simulator sim = mc.simulator;
        MatchProcessor mine = mc.players[0], theirs = mc.players[1];
        HashSet<string> kinds = new HashSet<string>();
        for (int round = 0; round < 8; round++) {
            // team 0 stands on both bridges when the crate drops
            Spawn<Unit>(sim, "Cards/HoundsPack", -5.1, 0, 0);
            Spawn<Unit>(sim, "Cards/HoundsPack", 5.1, 0, 0);
            mc.crate.spawnTimer = STEP;
            mine.energy = 0;
            long theirEnergy = theirs.energy, cash = mine.earnedCash, chips = mine.earnedChips;
            sim.Step(STEP);
            Assert.False(mc.crate.IsSpawned());
            Assert.InRange(System.Math.Abs(mc.crate.position.x.ToFloat()), 5.09f, 5.11f);
            float tokens = (mine.energy - FixedMath.Mul(STEP, MatchProcessor.ENERGY_PER_SECOND)).ToFloat();
            Assert.Equal(theirEnergy + FixedMath.Mul(STEP, MatchProcessor.ENERGY_PER_SECOND), theirs.energy);
            // exactly one reward a pickup: 1-4 tokens, 10-50 cash or 1-3 chips
            List<string> got = new List<string>();
            if (tokens > 0.5f && tokens < 4.5f) {
                got.Add("tokens");
            }
            if (mine.earnedCash - cash >= 10 && mine.earnedCash - cash <= 50) {
                got.Add("cash");
            }
            if (mine.earnedChips - chips >= 1 && mine.earnedChips - chips <= 3) {
                got.Add("chips");
            }
            Assert.Single(got);
            kinds.Add(got[0]);
            // a training match always gives tokens; the later pickups roll as online
            Singleton<GameContext>.Instance.matchType = MatchController.MatchType.Online;
        }
        Singleton<GameContext>.Instance.matchType = MatchController.MatchType.Training;
        Assert.True(kinds.Count >= 2);
    }

    [Fact]
    public void BuildingSummonsDecaysAndFreesItsCells() {
        Simulator sim = NewSimulator();
        Map map = sim.map;
        Building hounds = Spawn<Building>(sim, "Cards/Hounds", 0, -4, 0);
        Grid grid = map.grid;
        int cx = grid.GetXFromPos(hounds.position), cy = grid.GetYFromPos(hounds.position);
        Assert.True(grid.HasAnyFlags(cx + 2, cy - 2, NodeFlags.Unwalkable));
        Assert.False(grid.HasAnyFlags(cx + 3, cy, NodeFlags.Unwalkable));
        Assert.True(grid.HasAnyFlags(cx + 3, cy, NodeFlags.Unbuildable));
        Assert.False(grid.HasAnyFlags(cx + 4, cy, NodeFlags.Unbuildable));
        // a unit dropped on it lands on the nearest walkable cell
        GameObject blade = Resources.Load<GameObject>("Prefabs/Cards/TheBlade");
        Vector2d moved = map.FindClosestPlacablePosition(hounds.position, blade, 0, false);
        Assert.False(grid.HasAnyFlags(grid.GetClosestNodeIndex(moved), NodeFlags.Unwalkable));
        Assert.InRange(moved.Distance(hounds.position).ToFloat(), 1.4f, 2f);

        Run(sim, 12); // deployed after 1 s, then it loses 900 hp in 30 s
        Assert.InRange(Hp(hounds), 565f, 575f);
        List<Unit> summoned = sim.GetSimObjects().Values.OfType<Unit>().ToList();
        Assert.Equal(2, summoned.Count);
        Assert.All(summoned, u => Assert.True(u.IsSummoned && u.team == 0 && u.position.y > hounds.position.y));
        Assert.True(summoned[0].position.Distance(summoned[1].position) >= summoned[0].radius * 2 - 2); // pushed apart

        Run(sim, 21);
        Assert.False(hounds.alive);
        Assert.DoesNotContain(hounds, sim.GetSimObjects().Values);
        for (int x = cx - 3; x <= cx + 3; x++) {
            Assert.False(grid.HasAnyFlags(x, cy, NodeFlags.Unwalkable | NodeFlags.Unbuildable));
        }
    }

    [Fact]
    public void CardsLandOnTheNearestFreeCellOfTheirZone() {
        Simulator sim = NewSimulator();
        Map map = sim.map;
        GameObject blade = Resources.Load<GameObject>("Prefabs/Cards/TheBlade");
        GameObject hounds = Resources.Load<GameObject>("Prefabs/Cards/Hounds");
        // on its own free half a card stays where it was dropped
        Vector2d free = new Vector2d(2.3, -4.2);
        Assert.Equal(free, map.FindClosestPlacablePosition(free, blade, 0, false));
        // on the enemy half or the river it comes back to its own side
        Vector2d fromEnemy = map.FindClosestPlacablePosition(new Vector2d(0, 3.0), blade, 0, false);
        Assert.Equal(new Vector2d(0, -1.5), fromEnemy);
        Assert.Equal(new Vector2d(0, 1.5), map.FindClosestPlacablePosition(new Vector2d(0, -3.0), blade, 1, false));
        Assert.True(map.IsInZone(map.FindClosestPlacablePosition(new Vector2d(-2.0, 0), blade, 0, false), 0));
        // one row outside the zone, the nearest cell is the zone's first row
        Assert.Equal(new Vector2d(3, -1.5), map.FindClosestPlacablePosition(new Vector2d(3.0, -1.0), blade, 0, false));
        // on the edge of a tower, a free cell of the first ring around it
        Spawn<CrownBuilding>(sim, "Buildings/Tower", -5.1, -6.5, 0);
        Assert.Equal(new Vector2d(-3.5, -6.0), map.FindClosestPlacablePosition(new Vector2d(-4.1, -6.5), blade, 0, false));
        // a building dropped on a tower is moved until its footprint clears the tower's
        CrownBuilding tower = Spawn<CrownBuilding>(sim, "Buildings/Tower", 5.1, -6.5, 0);
        Vector2d placed = map.FindClosestPlacablePosition(tower.position, hounds, 0, false);
        Building building = Spawn<Building>(sim, "Cards/Hounds", placed, 0);
        Assert.Equal(placed, building.position);
        Assert.True(map.IsInZone(placed, 0));
        // the nearest ring where the footprint clears the tower's: right above it
        Assert.Equal(new Vector2d(5.0, -3.5), placed);
    }

    [Fact]
    public void UnitsWalkTheirLaneOverTheBridge() {
        Simulator sim = NewSimulator();
        CrownBuilding tower = Spawn<CrownBuilding>(sim, "Buildings/Tower", 5.1, 6.5, 1);
        Unit blade = Spawn<Unit>(sim, "Cards/TheBlade", 0.5, -2, 0);
        Unit bat = Spawn<Unit>(sim, "Cards/VinnyTheBat", 2, -4, 0);
        bool batOverRiver = false;
        for (int i = 0; i < 130; i++) {
            sim.Step(STEP);
            // the ground unit crosses the river on the bridge only, the flying one anywhere
            if (System.Math.Abs(blade.position.y.ToFloat()) < 0.5f) {
                Assert.InRange(blade.position.x.ToFloat(), 4f, 6f);
            }
            batOverRiver |= System.Math.Abs(bat.position.y.ToFloat()) < 0.5f && bat.position.x.ToFloat() < 4f;
        }
        Assert.True(batOverRiver);
        Assert.True(tower.GetHealth() < tower.GetMaxHealth());
        Assert.True(blade.position.y.ToFloat() > 3f && bat.position.y.ToFloat() > 3f);
    }
}

/*
 * Owns every SimObject by integer id and each team's command processor. Per step it runs the
 * processors, then EarlySimulate and Simulate, the pending damages, removal of dead map objects,
 * CheckCollisions and finally LateSimulate. Objects enter through Spawn or AddObject, which assign
 * increasing ids and call OnCreate and the registered creation callbacks. DeleteObject drops them
 * from the id table. RenderUpdate is separate and passes each frame's interpolation fraction to
 * every object in the table.
 */
using System.Collections.Generic;
using Lockstep;
using UnityEngine;

/// <summary>
/// Runs the match's objects and damage one fixed step at a time.
/// </summary>
public class Simulator
{
    public Map map;
    public List<System.Action<SimObject>> onCreateObject = new List<System.Action<SimObject>>();
    public List<Damage> damages = new List<Damage>();
    public bool visualsEnabled = true;

    private Dictionary<int, SimObject> objects = new Dictionary<int, SimObject>();
    private Dictionary<int, CommandProcessor> processors = new Dictionary<int, CommandProcessor>();
    /// <summary>
    /// Ids start at 1 and go up by one per added object, so AddObject does not hand out the same id
    /// twice.
    /// </summary>
    private int nextId = 1;

    public Simulator(Map map) {
        this.map = map;
    }

    public Dictionary<int, SimObject> GetSimObjects() {
        return objects;
    }

    public bool VisualsEnabled() {
        return visualsEnabled;
    }

    public void AddCommandProcessor(int team, CommandProcessor p) {
        processors[team] = p;
    }

    public CommandProcessor GetCommandProcessor(int team) {
        CommandProcessor p;
        // Returns null for a team with no registered processor.
        processors.TryGetValue(team, out p);
        return p;
    }

    public void AddObject(SimObject o) {
        // Any id the object already had is overwritten. OnCreate and the creation callbacks run
        // with the object already in the table.
        o.id = nextId++;
        objects.Add(o.id, o);
        o.OnCreate(this);
        foreach (var callback in onCreateObject) {
            callback(o);
        }
    }

    public void DeleteObject(int id) {
        SimObject o;
        if (!objects.TryGetValue(id, out o)) {
            return;
        }
        // Leaving the table alone stops all further stepping and rendering of the object.
        objects.Remove(id);
        if (!(o is CrownBuilding)) { // a fallen crown building stays on the map as a ruin
            Object.Destroy(o.gameObject);
        }
    }

    public void CreateDamage(Damage d) {
        damages.Add(d);
    }

    public SimObject Spawn(GameObject prefab, Vector2d position, int team, int level, bool ignoreZone = false) {
        GameObject go = Object.Instantiate(prefab);
        if (map.objectsParent) {
            go.transform.SetParent(map.objectsParent);
        }
        SimObject obj = go.GetComponent<SimObject>();
        // Stats are scaled by level before Setup places the object, and before AddObject gives it
        // an id and calls OnCreate.
        obj.InitStats(level);
        if (obj is MapObject) {
            ((MapObject)obj).Setup(position, map, team, ignoreZone);
        } else if (obj is Spell) {
            ((Spell)obj).Setup(position, map, team);
        }
        AddObject(obj);
        return obj;
    }

    public void Step(long delta) {
        foreach (var p in processors.Values) {
            p.Simulate(delta);
        }
        // The snapshot lets phases add or delete objects without changing the loop. The
        // ContainsKey checks skip objects deleted earlier in the same step, and objects created
        // during the step wait for the next one.
        List<SimObject> current = new List<SimObject>(objects.Values);
        foreach (var o in current) {
            if (objects.ContainsKey(o.id)) {
                o.EarlySimulate(delta);
            }
        }
        foreach (var o in current) {
            if (objects.ContainsKey(o.id)) {
                o.Simulate(delta);
            }
        }
        // a damage runs once its delay has passed; damage made during this pass waits for the next step
        foreach (var d in damages.ToArray()) {
            if (d.delay <= 0) {
                damages.Remove(d);
                d.Execute(this);
            } else {
                // Example: a damage created with a delay of two steps (13108) goes 13108, then
                // 6554, then 0, and executes on the third step that sees it.
                d.delay -= delta;
            }
        }
        // Dead map objects are removed only here, after damage. A unit killed this step has
        // already run its Simulate and is gone before collisions.
        foreach (var o in new List<SimObject>(objects.Values)) {
            MapObject m = o as MapObject;
            if (m && !m.alive) {
                DeleteObject(m.id);
            }
        }
        // Taken after the removals, so the collision and late phases see only survivors and need
        // no ContainsKey check.
        current = new List<SimObject>(objects.Values);
        foreach (var o in current) {
            o.CheckCollisions();
        }
        foreach (var o in current) {
            o.LateSimulate(delta);
        }
    }

    public void RenderUpdate(float progress) {
        foreach (var o in objects.Values) {
            o.RenderUpdate(progress);
        }
    }
}

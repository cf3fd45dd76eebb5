/*
 * Builds a scene by hand: a camera with shake, the two canvases, a simulator object carrying the
 * step manager and match controller, and an AI opponent on team 1. It then ticks the engine at a
 * fixed thirtieth of a second until the match has a result or the time cap passes. Last it prints
 * the match clock, each default building's health and the result.
 */
using System;
using Lockstep;
using UnityEngine;

// The engine's part: the scene roots the scripts find by name, their components, then frames.
public static class Program
{
    private const float FRAME = 1f / 30f;
    private const float MAX_MINUTES = 10f;

    public static void Main()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraShake>();

        new GameObject("Canvas").AddComponent<RectTransform>();
        new GameObject("InfoCanvas").AddComponent<RectTransform>();

        GameObject simulator = new GameObject("Simulator");
        simulator.AddComponent<SimStepManager>();
        MatchController mc = simulator.AddComponent<MatchController>();

        AIController opponent = new GameObject("AI").AddComponent<AIController>();
        opponent.teamId = 1;

        // The cap is MAX_MINUTES * 60, that is 600 seconds of Time.time; the loop also ends as
        // soon as GetResult leaves NONE.
        while (mc.GetResult() == MatchResult.NONE && Time.time < MAX_MINUTES * 60) {
            Engine.Tick(FRAME);
        }

        // The clock is simulation steps times the step length in fixed point, so it reports
        // simulated time rather than the frames ticked.
        float seconds = (mc.stepManager.simStep * mc.stepManager.GetStepTime()).ToFloat();
        // Seconds are split into minutes and two-digit seconds, so 125.4 prints as "2:05".
        Console.WriteLine("Clock: {0}:{1:00} ({2} steps)", (int)seconds / 60, (int)seconds % 60, mc.stepManager.simStep);
        foreach (GameObject building in mc.defaultBuildings) {
            CrownBuilding crownBuilding = building.GetComponent<CrownBuilding>();
            Console.WriteLine("Team {0} {1,-5} at ({2,5:0.0}, {3,5:0.0}): {4,6:0} / {5:0}",
                crownBuilding.team, crownBuilding.headquarters ? "HQ" : "Tower",
                crownBuilding.position.x.ToFloat(), crownBuilding.position.y.ToFloat(),
                crownBuilding.GetHealth().ToFloat(), crownBuilding.GetMaxHealth().ToFloat());
        }
        Console.WriteLine("Result: {0}", mc.GetResult());
    }
}

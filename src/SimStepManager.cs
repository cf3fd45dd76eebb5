/*
 * Drives the lockstep simulation from Unity's frame loop. Frame time, scaled by speed,
 * accumulates, and each whole step feeds that step's commands to each player's command processor
 * before Simulator.Step advances the match. Offline matches create each step locally; online
 * matches stall until that step's commands reach the command manager. Setup must run before
 * Update, either from Awake when a MatchController shares the object or by a direct call, because
 * Update reads matchController.
 */
using Lockstep;
using UnityEngine;

public class SimStepManager : MonoBehaviour
{
    public const long STEP_TIME = 6554; // 0.1 s

    public uint simStep;
    public float speed = 1f;
    public CommandManager commandManager;

    private MatchController matchController;
    private float accumulatedTime;

    public uint SimStep
    {
        get { return simStep; }
    }

    void Awake()
    {
        MatchController mc = GetComponent<MatchController>();
        if (mc) {
            Setup(mc);
        }
    }

    public void Setup(MatchController mc)
    {
        matchController = mc;
        mc.stepManager = this;
        commandManager = mc.commandManager;
    }

    public void SetSpeed(float speed)
    {
        this.speed = speed;
    }

    public long GetStepTime()
    {
        return STEP_TIME;
    }

    public long GetSimDelta()
    {
        return STEP_TIME;
    }

    void Update()
    {
        float stepSeconds = GetStepTime().ToFloat();
        accumulatedTime += Time.deltaTime * speed;

        // Several steps can run in one frame to catch up after a slow frame. Stepping stops
        // entirely once the match has a result.
        while (accumulatedTime >= stepSeconds && matchController.GetResult() == MatchResult.NONE) {
            uint step = simStep + 1;
            if (Singleton<GameContext>.Instance.matchType != MatchController.MatchType.Online) {
                commandManager.collection.CreateStep(step);
            }
            // online: wait for the relay to send this step
            if (!commandManager.HasSteps(step)) {
                break;
            }

            // The counter advances only once the step's commands are known to exist. A stalled
            // online step is retried next frame, and the accumulated time is kept.
            simStep = step;
            foreach (Command command in commandManager.GetCommands(step)) {
                matchController.simulator.GetCommandProcessor(command.playerId).ProcessCommand(command);
            }
            matchController.simulator.Step(GetStepTime());
            accumulatedTime -= stepSeconds;
        }

        // The leftover fraction of a step goes to interpolation: 0.05 s left of 0.1 s gives 0.5.
        // It is clamped because a stall can leave more than a whole step accumulated.
        matchController.simulator.RenderUpdate(Mathf.Clamp01(accumulatedTime / stepSeconds));
    }
}

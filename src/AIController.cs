/*
 * Drives one AI player each frame. It builds an AIEnvironment and a decision tree for the chosen
 * difficulty. It then adds to a timer, scaled by simulation speed and skill, and when the timer
 * reaches actionFrequency it refreshes the environment, asks the tree for an action and runs it. A
 * static step counter shared by every controller lets at most one decision resolve per simulation
 * step across all AI instances. While an intro panel exists, decisions wait until a skill-scaled
 * timeout sets safetyActivated.
 */
using UnityEngine;

public class AIController : MonoBehaviour
{
	public enum Difficulty
	{
		Normal,
		FakePlayer
	}

	private static uint s_lastActionResolutionStep;

	private const int INTRO_ACTIVATION_SAFETY_TIME = 4;
	public const float MIN_ACTION_TIME_SKILL_MULTIPLIER = 0.1f;

	public int teamId = 1;
	public Difficulty difficulty;
	public float actionFrequency = 1f;
	public float skill = 1.0f;
	public float reputationSkill = 1.0f;
	private float actionTime = 0;
	private DecisionTree decisionTree;
	private AIEnvironment environment;
	private GameIntroPanel gameIntroPanel;
	private bool safetyActivated = false;

	public AIController()
	{
	}

	void Start()
	{
		MatchController matchController = GameObject.FindObjectOfType<MatchController>();
		environment = new AIEnvironment(matchController, this);

		switch(difficulty)
		{
			case Difficulty.Normal:
				decisionTree = new NormalDifficulty();
				break;

			case Difficulty.FakePlayer:
				decisionTree = new FakePlayerDifficulty();
				break;
		}

		this.gameIntroPanel = GameObject.FindObjectOfType<GameIntroPanel>();
		s_lastActionResolutionStep = 0;
	}

	void Update()
	{
		// No action when dead
		if (!environment.aiMatchProcessor.IsAlive() || environment.matchController.GetResult() != MatchResult.NONE)
			return;

		// Example: a skill of 0.05 is clamped to 0.1, so at speed 1 the timer runs at a tenth of
		// real time and reaching actionFrequency 1 takes 10 seconds.
		actionTime += Time.deltaTime * environment.matchController.stepManager.speed * Mathf.Max(skill, MIN_ACTION_TIME_SKILL_MULTIPLIER);

		if (actionTime >= actionFrequency
			&& environment.matchController.stepManager.SimStep > s_lastActionResolutionStep
			&& (gameIntroPanel == null || safetyActivated))
		{
			environment.UpdateState();
			AIAction action = decisionTree.MakeDecision(environment);
			if (action != null)
				action.DoAction(environment);

			actionTime = 0;
			s_lastActionResolutionStep = environment.matchController.stepManager.SimStep;
		} else if (gameIntroPanel != null 
			&& actionTime >= INTRO_ACTIVATION_SAFETY_TIME / Mathf.Max(skill, MIN_ACTION_TIME_SKILL_MULTIPLIER))
		{
			Debug.LogWarning ("Safety activated!!!");
			safetyActivated = true;
		}
	}
}

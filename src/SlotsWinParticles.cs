/*
 * Spawns a reward-specific particle fountain under a Particles child and destroys it after a
 * delay. Start fills the prefab map, so Play before Start finds no prefab and shows nothing. Each
 * spawn can have its sorting layer, start size, start speed and horizontal force adjusted by the
 * public fields; when they hold their defaults the prefab's own values are left untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlotsWinParticles : MonoBehaviour{

	/// <summary>
	/// Hidden from serialization, so the inspector cannot change the three-second lifetime; only
	/// code can.
	/// </summary>
	[NonSerialized]
	public float autoKillTime 		= 3.0f;
	public float startSize 			= 1.0f;
	public float startSpeedMin 		= 2.0f;
	public float startSpeedMax 		= 7.5f;
	public float forceMultiplier 	= 1.0f;
	public string sortingLayer 		= "UI";

	private Transform particlesContainer;
	private Dictionary<SlotsRewardProvider.RewardType, GameObject> prefabs = new Dictionary<SlotsRewardProvider.RewardType, GameObject>();


	private void Start () {

		particlesContainer = transform.FindDeepChild("Particles");

		prefabs.Add(SlotsRewardProvider.RewardType.Cash, GSResources.Load<GameObject>("Prefabs/UI/Slots/SideFountainCash"));
		prefabs.Add(SlotsRewardProvider.RewardType.Chips, GSResources.Load<GameObject>("Prefabs/UI/Slots/SideFountainChipsRegular"));
		prefabs.Add(SlotsRewardProvider.RewardType.GoldenChips, GSResources.Load<GameObject>("Prefabs/UI/Slots/SideFountainChipsGold"));

		prefabs.Add(SlotsRewardProvider.RewardType.RegularSafe, GSResources.Load<GameObject>("Prefabs/UI/Slots/SideFountainSafeRegular"));
		prefabs.Add(SlotsRewardProvider.RewardType.ReinforcedSafe, GSResources.Load<GameObject>("Prefabs/UI/Slots/SideFountainSafeReinforced"));
		prefabs.Add(SlotsRewardProvider.RewardType.TitaniumSafe, GSResources.Load<GameObject>("Prefabs/UI/Slots/SideFountainSafeTitanium"));
		prefabs.Add(SlotsRewardProvider.RewardType.GoldenSafe, GSResources.Load<GameObject>("Prefabs/UI/Slots/SideFountainSafeGold"));

		GameObject cardPrefab = GSResources.Load<GameObject>("Prefabs/UI/Slots/SideFountainCards");
		// All five card rarities share one fountain prefab.
		prefabs.Add(SlotsRewardProvider.RewardType.CommonCard, cardPrefab);
		prefabs.Add(SlotsRewardProvider.RewardType.RareCard, cardPrefab);
		prefabs.Add(SlotsRewardProvider.RewardType.EpicCard, cardPrefab);
		prefabs.Add(SlotsRewardProvider.RewardType.LegendaryCard, cardPrefab);
		prefabs.Add(SlotsRewardProvider.RewardType.UniqueCard, cardPrefab);

	}

	public void Play( SlotsRewardProvider.RewardType rewardType ){

		GameObject particles = null;

		// Reward types without an entry spawn nothing.
		if( prefabs.ContainsKey( rewardType ) ){
			particles = prefabs[rewardType];
		}
		if( particles != null ){
			GameObject instance = GameObject.Instantiate(particles, particlesContainer, false);

			// Applies to the root and its direct children only; deeper descendants keep the
			// prefab's layer.
			if( sortingLayer != "UI" ){
				instance.GetComponent<Renderer>().sortingLayerName = sortingLayer;
				for( int p = 0; p < instance.transform.childCount; p++ ){
					instance.transform.GetChild(p).GetComponent<Renderer>().sortingLayerName = sortingLayer;
				}
			}

			// Change start size
        	if (!Mathf.Approximately(startSize, 1.0f))
        	{
				{
					// Particle system modules are views onto the system, so writing to this local
					// copy changes the instance. The size scales the prefab's own multiplier, e.g.
					// prefab 0.5 with startSize 2 gives 1.
					var main 							= instance.GetComponent<ParticleSystem> ().main;
					main.startSizeMultiplier			*= startSize;
				}

				for( int p = 0; p < instance.transform.childCount; p++ ){
					var main 							= instance.transform.GetChild(p).GetComponent<ParticleSystem> ().main;
					main.startSizeMultiplier			*= startSize;
				}
			}

			// Change start speed
			if (!Mathf.Approximately(startSpeedMin, 2.0f) || !Mathf.Approximately(startSpeedMax, 7.5f))
			{
				{
					var main 							= instance.GetComponent<ParticleSystem> ().main;
					// Replaces rather than scales the prefab speed with a random range, applied
					// when either bound differs from its default.
					main.startSpeed     				= new ParticleSystem.MinMaxCurve (startSpeedMin, startSpeedMax);
				}

				for( int p = 0; p < instance.transform.childCount; p++ ){
					var main 							= instance.transform.GetChild(p).GetComponent<ParticleSystem> ().main;
					main.startSpeed 					= new ParticleSystem.MinMaxCurve (startSpeedMin, startSpeedMax);
				}				
			}

			// Change force
			if (!Mathf.Approximately(forceMultiplier, 1.0f))
			{
				{
					var forceOverLifetime 				= instance.GetComponent<ParticleSystem>().forceOverLifetime;
					// Only the x axis of force over lifetime is scaled.
					forceOverLifetime.xMultiplier		*= forceMultiplier;
				}

				for( int p = 0; p < instance.transform.childCount; p++ ){
					var forceOverLifetime 				= instance.transform.GetChild(p).GetComponent<ParticleSystem>().forceOverLifetime;
					forceOverLifetime.xMultiplier		*= forceMultiplier;
				}				
			}

			// Each spawn gets its own coroutine, so overlapping fountains are removed
			// independently.
			StartCoroutine(RemoveParticlesAfterDelay (instance, autoKillTime));


		}
	}

    IEnumerator RemoveParticlesAfterDelay (GameObject particles, float delay)
    {
		yield return new WaitForSeconds (delay);
		Component.Destroy (particles);
    }


}

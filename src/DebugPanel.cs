/*
 * A debug overlay that, each frame, shows the current lockstep step, the sim delta, how many
 * future steps already hold commands, and the local player id. A slider sets the simulation speed.
 * The panel can also toggle collider markers: a prefab scaled to the radius under each Unit, and a
 * prefab with "Collider" and "Buildable" children under each Building or SimCollider. Start hooks
 * the simulator's object creation so objects spawned later get the same treatment.
 */
using UnityEngine;
using UnityEngine.UI;
using Lockstep;

public class DebugPanel : MonoBehaviour {
	public MatchController mc;
	public Simulator sim;
	public SimStepManager stepManager;
	public GameObject unitRadius;
	public GameObject buildingRadius;
	public Slider gameSpeedSlider;
	
	private Text currentStep;
	private Text simDelta;
	private Text advanceSteps;
	private Text lastStepDif;
	private Text playerId;

	private bool viewUnitCollidersEnabled = false;

	public void Start () {
		mc = GameObject.FindObjectOfType<MatchController>();
		sim = mc.simulator;
		stepManager = mc.stepManager;

        // New objects receive a marker when viewing is on; when it is off, the else branch finds
        // nothing to remove.
        sim.onCreateObject.Add((obj) => { ToggleUnitViewColliderToObj(obj); });

        currentStep = transform.FindDeepChild("CurrentStep").GetComponent<Text> ();
		simDelta = transform.FindDeepChild("SimDelta").GetComponent<Text> ();
		advanceSteps = transform.FindDeepChild("AdvanceSteps").GetComponent<Text> ();
		lastStepDif = transform.FindDeepChild("LastStepDif").GetComponent<Text> ();
		playerId = transform.FindDeepChild("PlayerId").GetComponent<Text> ();
		// Overwrites any slider assigned in the inspector with the child named "SpeedControl".
		gameSpeedSlider = transform.FindDeepChild("SpeedControl").GetComponent<Slider>();
	}

	void Update () {
		RefreshStepsData();
		
		playerId.text = "player Id : " + mc.myPlayer;
	}



	public void OnSliderValueChanged() {
		stepManager.SetSpeed(gameSpeedSlider.value);
	}

	/// <summary>
	/// Reapplies the setting to every existing sim object; switching it off destroys their markers.
	/// </summary>
	public void ToggleViewUnitColliders(bool enabled) {
		viewUnitCollidersEnabled = enabled;
		foreach (SimObject obj in sim.GetSimObjects().Values) {
            ToggleUnitViewColliderToObj(obj);
        }
    }
    void ToggleUnitViewColliderToObj(SimObject obj)
    {
        Unit unit = obj as Unit;
        Building building = obj as Building;
        SimCollider coll = obj as SimCollider;
        if (unit)
        {
            // If a marker already exists, this test fails and the else branch destroys it, even
            // while viewing is enabled.
            if (viewUnitCollidersEnabled && !obj.transform.Find("UnitRadius"))
            {
                float radius = unit.GetRadius().ToFloat();
                GameObject radiusObj = GameObject.Instantiate(unitRadius);
                radiusObj.name = "UnitRadius";
                radiusObj.transform.SetParent(unit.transform);
                // Scale is the diameter, so a radius of 0.5 gives a scale of 1 on each axis.
                radiusObj.transform.localScale = new Vector3(radius * 2, radius * 2, radius * 2);
                radiusObj.transform.localPosition = Vector3.zero;
            }
            else
            {
                Transform radiusObj = unit.transform.Find("UnitRadius");
                if (radiusObj)
                {
                    GameObject.Destroy(radiusObj.gameObject);
                }
            }
        }
        else if (building)
        {
            HandleBoxedColliders(building.transform, building.halfSize, building.halfBuildableSize);
        }
        else if (coll)
        {
            HandleBoxedColliders(coll.transform, coll.halfSize, coll.halfBuildableSize);
        }
    }

    void HandleBoxedColliders(Transform transform, Vector2d halfSize, Vector2d halfBuildableSize)
    {
        // Half extents are doubled to get the full sizes applied to the two child scalers.
        var size = halfSize.ToVector3(0) * 2;
        var buildableSize = (halfBuildableSize).ToVector3(0) * 2;

        if (viewUnitCollidersEnabled && !transform.Find("BuildingRadius"))
        {
            GameObject radiusObj = GameObject.Instantiate(buildingRadius);
            radiusObj.name = "BuildingRadius";
            radiusObj.transform.SetParent(transform);
            radiusObj.transform.localPosition = Vector3.zero;
            var collScaler = radiusObj.transform.Find("Collider");
            collScaler.localScale = size;
            var buildableScaler = radiusObj.transform.Find("Buildable");
            buildableScaler.localScale = buildableSize;
        }
        else
        {
            Transform radiusObj = transform.Find("BuildingRadius");
            if (radiusObj)
            {
                GameObject.Destroy(radiusObj.gameObject);
            }
        }
    }

    private void RefreshStepsData() {
        // stepManager may still be null from Start, so it is fetched again lazily.
        if (stepManager == null) {
            stepManager = mc.stepManager;
        }
        currentStep.text = "Current Step: " + stepManager.simStep;
		simDelta.text = "Sim Delta: " + stepManager.GetSimDelta();
		uint adSteps = 0;
		// Counts consecutive future steps that already have commands and stops at the first gap;
		// if steps +1 and +2 exist but +3 does not, the count is 2.
		while (true) {
			if (stepManager.commandManager.HasSteps(stepManager.SimStep + adSteps + 1)) {
				adSteps++;
			}
			else {
				break;
			}
		}
		advanceSteps.text = "Adv. Steps: " + adSteps;
		if (stepManager.commandManager.collection.commands.Count > 0) {
			// Commands count minus simStep; the label keeps its previous text while the list is
			// empty.
			lastStepDif.text = "Last Step Dif: " + (stepManager.commandManager.collection.commands.Count - stepManager.simStep);
		}
	}

}

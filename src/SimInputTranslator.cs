using UnityEngine;

// Sim-aware class to translate Inputs into Sim-aware structure
public class SimInputTranslator : MonoBehaviour
{
    protected Command         cachedInput;
    protected SimStepManager  stepManager;
    protected CommandManager  inputManager;

    private   uint            delay = 1;

    public int       PlayerId    { get; private set; }
    public uint      CurrentStep { get; protected set; }

    public uint Delay
    {
        get { return delay; }
        set
        {
            if (delay < value) PadEmptyInputs(stepManager.SimStep, CurrentStep + value + 1);
            delay = value;
        }
    }

    // set up Translator to respond properly based on context
    // and connect it to the SimStepManager
    public void Setup(int playerId, SimStepManager stepManager, CommandManager inputManager)
    {
        PlayerId = playerId;
        this.stepManager = stepManager;
        this.inputManager = inputManager;
        cachedInput.playerId = PlayerId;
        Reset();
    }

    public void Reset()
    {
        CurrentStep = stepManager.SimStep;
        PadEmptyInputs(CurrentStep, CurrentStep + Delay + 1);
    }

    // needs to be called in a class' Update()
    public virtual void Update()
    {

    }

    // used to return the struct (when object is a struct :/, for now just passing reference)
    // to enable both implicit and explicit imput cache update
    protected virtual bool UpdateInput(ref Command input)
    {
        return true;
    }

    // deals with recording input, send input to server or wait in local waitlist... needs to populate all gaps inbetween
    protected virtual void OnInputAdd(uint step, Command simInput)
    {
    }

    // pre-pad inputs to a certain amount of SimStep difference
    private void PadEmptyInputs(uint from, uint to)
    {
        for (uint step = from; step <= to; step++)
        {
            inputManager.collection.CreateStep(step);
        }
    }

    // called internally 
    protected void OverrideDelay(uint delay)
    {
        this.delay = delay;
    }
}

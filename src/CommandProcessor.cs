/// <summary>
/// Base for command handlers; command processing and simulation stepping default to no-ops.
/// </summary>
public abstract class CommandProcessor 
{

    protected CommandProcessor() { }

    public virtual void ProcessCommand(Command command) {}

    public virtual void Simulate (long delta) {}

}

/*
 * Groups commands by simulation step, one list per step, and tracks the largest step ever added;
 * CommandManager owns it and reads the dictionary directly.
 */
using System.Collections.Generic;

public class CommandCollection 
{
    public Dictionary<uint, List<Command>> commands = 
        new Dictionary<uint, List<Command>>();

    public CommandManager manager;

    public uint BiggestStep { get; private set; }

    public CommandCollection(CommandManager manager) {
        this.manager = manager;
    }

    public void ClearStep (uint step) {
        if( commands.ContainsKey(step) ){
            commands.Remove(step);
        }
    }

    /// <summary>
    /// Keeps an existing list, so commands already stored for the step survive.
    /// </summary>
    public void CreateStep (uint step) {
        if( ! commands.ContainsKey(step) ){
            commands[step] = new List<Command>();
        }
    }

    public void AddCommand(uint step, Command command)
    {
        if (!commands.ContainsKey(step))
        {
            commands[step] = new List<Command>();
        }

        commands[step].Add(command);

        // Only grows: ClearStep never lowers it, so it can name a step that no longer exists.
        BiggestStep = BiggestStep <= step ? step : BiggestStep;
    }

    public Dictionary<string, object> SaveData ()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        foreach (var kvp in commands)
        {
        }

        return data;
    }
}

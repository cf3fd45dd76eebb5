/*
 * Serves per-step command lists from its CommandCollection and rebuilds them from reconnect data.
 * While Locked, steps always report present and GetCommands swaps in an empty list, so stored
 * commands for that step are dropped.
 */
using System.Collections.Generic;
using Viceprotocol.Commands;
using UnityEngine;

public class CommandManager
{
    public CommandCollection collection;

    public bool Locked { get; set; }

    public CommandManager() 
	{        
        collection = new CommandCollection(this);
    }

    public bool HasInput(uint step) 
	{
        return collection.commands.ContainsKey(step);
    }

    public void Reset() {
        collection.commands.Clear();
    }

    public void ResetUpTo (uint step) {
        for (uint i = 0; i <= step; i++)
        {
            collection.commands.Remove(i);
        }
    }

    /// <summary>
    /// Unlike HasInput, this reports true for any step while Locked.
    /// </summary>
    public bool HasSteps(uint step)
    {   
        if (Locked)
        {
            return true;
        }

        return collection.commands.ContainsKey(step);
    }

    public List<Command> GetCommands(uint step)
    {   
        if (Locked)
        {
            // Clear commands in this step and accpet new commands
            collection.ClearStep (step);
            collection.CreateStep (step);            
        }          


        // Only logs; a missing step still reaches the indexer, which throws KeyNotFoundException.
        if (!collection.commands.ContainsKey (step)) Debug.LogError ("No steps");

        return collection.commands[step];
    }

    public void InitCommandsFromReconnectData(ReconnectCommand reconnectCommand, uint lastStep)
    {
        // Clears steps 0 through lastStep so replayed commands are not appended to stale lists;
        // later steps keep their contents.
        ResetUpTo (lastStep);

        foreach (var step in reconnectCommand.Steps)
        {
            foreach (var command in step.Pack)
            {
                // Only UseCard and Emote entries are rebuilt; other command kinds in the pack are
                // skipped.
                if (command.Command == Viceprotocol.Commands.Command.UseCard)
                {
                    var parsedCommand = Viceprotocol.Commands.UseCardCommand.Parser.ParseFrom(command.Msg);
                    collection.AddCommand (step.Step, UseCardCommand.CreateFromProtocol(parsedCommand));
                }
                else if (command.Command == Viceprotocol.Commands.Command.Emote)
                {
                    var parsedCommand = Viceprotocol.Commands.EmoteCommand.Parser.ParseFrom(command.Msg);
                    collection.AddCommand (step.Step, EmoteCommand.CreateFromProtocol (parsedCommand));
                }
            }
        }

        FillEmptyCommandsToStep (lastStep);
    }

    /// <summary>
    /// Creates empty lists for gaps starting at step 1, e.g. lastStep 3 with data only for step 2
    /// adds steps 1 and 3. Goes through HasSteps, so while Locked nothing is created.
    /// </summary>
    private void FillEmptyCommandsToStep (uint lastStep) {
        for( uint i=1; i<=lastStep; i++ ){            
            if( ! HasSteps(i) ) {
                collection.CreateStep(i);
            }
        }
    }

}

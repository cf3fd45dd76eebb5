/*
 * Base type for player commands: holds the issuing player and a protocol Id, with a no-op Execute
 * and a null CreateProtocol that subclasses override.
 */
using Google.Protobuf;
using Viceprotocol.Commands;

public abstract class Command
{
    public int              playerId;

    public Command()
    {
        this.playerId = -1;
        Id            = Viceprotocol.Commands.Command.None;
    }

    /// <summary>
    /// Leaves Id unset here; only the parameterless constructor or a subclass assigns it.
    /// </summary>
    public Command(int playerId)
    {
        this.playerId = playerId;
    }

    public override string ToString()
    {
        return "Command[" + playerId + "]: " + base.ToString();
    }

    public virtual void Execute(CommandProcessor processor) {}

    public virtual IMessage CreateProtocol()
    {
        return null;
    }

    public Viceprotocol.Commands.Command Id { get; protected set; }
}

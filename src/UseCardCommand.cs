/*
 * Carries one player's order to play the card held in hand slot handId at a map position. Execute
 * hands it to the CommandProcessor, and CreateProtocol and CreateFromProtocol turn it into the
 * protobuf UseCardCommand message and back, splitting the position into X and Y.
 */
using Google.Protobuf;
using Lockstep;

public class UseCardCommand : Command
{
    public byte handId;
    public Vector2d position;

    public UseCardCommand(int playerId, byte handId, Vector2d position) : base(playerId)
    {
        this.handId = handId;
        this.position = position;
        Id = Viceprotocol.Commands.Command.UseCard;
    }

    public override void Execute(CommandProcessor processor)
    {
        processor.ProcessCommand(this);
    }

    public override IMessage CreateProtocol()
    {
        return new Viceprotocol.Commands.UseCardCommand {
            PlayerId = playerId,
            HandId = handId,
            X = position.x,
            Y = position.y
        };
    }

    public static UseCardCommand CreateFromProtocol(Viceprotocol.Commands.UseCardCommand msg)
    {
        return new UseCardCommand(msg.PlayerId, (byte)msg.HandId, new Vector2d(msg.X, msg.Y));
    }
}

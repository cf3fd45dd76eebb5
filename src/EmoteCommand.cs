/*
 * A player's emote as a lockstep command. It is built locally or from its protobuf message, sent
 * as that message, and when executed it is shown by the scene's EmoteController.
 */
using Google.Protobuf;
using UnityEngine;

public class EmoteCommand : Command
{
    public byte emoteId;

    public EmoteCommand(int playerId, byte emoteId) : base(playerId)
    {
        this.emoteId = emoteId;
        Id = Viceprotocol.Commands.Command.Emote;
    }

    public override void Execute(CommandProcessor processor)
    {
        // Passing true also finds an inactive EmoteController.
        EmoteController emoteController = Object.FindObjectOfType<EmoteController>(true);
        emoteController.ShowEmote(playerId, emoteId);
    }

    public override IMessage CreateProtocol()
    {
        return new Viceprotocol.Commands.EmoteCommand {
            PlayerId = playerId,
            EmoteId = emoteId
        };
    }

    public static EmoteCommand CreateFromProtocol(Viceprotocol.Commands.EmoteCommand msg)
    {
        // The message's id is narrowed to a byte.
        return new EmoteCommand(msg.PlayerId, (byte)msg.EmoteId);
    }
}

/*
 * Links the match to a relay server: game commands go out as PackedCommand bytes, and steps coming
 * back are unpacked into the CommandManager's collection under their step number. A reconnect
 * message hands the manager every step it carries together with the highest step number among
 * them.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Google.Protobuf;
using Viceprotocol.Commands;

public class MatchNetwork
{
    private CommandManager commandManager;
    private MatchRelay relay;

    public MatchNetwork(CommandManager commandManager)
    {
        this.commandManager = commandManager;
    }

    public static IPEndPoint GetIPEndPointFromHostName(string hostName, int port, bool throwIfMoreThanOneIP)
    {
        IPAddress[] addresses = Dns.GetHostAddresses(hostName);
        if (addresses.Length == 0) {
            throw new ArgumentException("Unable to retrieve address from specified host name.", "hostName");
        }
        if (throwIfMoreThanOneIP && addresses.Length > 1) {
            throw new ArgumentException("There is more that one IP address to the specified host.", "hostName");
        }
        // Prefers the first IPv4 address and falls back to the first address of any family.
        foreach (IPAddress address in addresses) {
            if (address.AddressFamily == AddressFamily.InterNetwork) {
                return new IPEndPoint(address, port);
            }
        }
        return new IPEndPoint(addresses[0], port);
    }

    public void Connect(string host, int port)
    {
        relay = MatchRelay.Connect(GetIPEndPointFromHostName(host, port, false), OnStep, OnReconnect);
    }

    public void SendGameCommand(global::Command command)
    {
        // Only the command id and its serialized protocol message travel; the receiving side picks
        // the parser by that id in Unpack.
        PackedCommand packed = new PackedCommand {
            Command = command.Id,
            Msg = command.CreateProtocol().ToByteString()
        };
        relay.Send(packed.ToByteArray());
    }

    // one step from the relay: its commands run when the simulation reaches it
    private void OnStep(byte[] data)
    {
        StepCommands step = StepCommands.Parser.ParseFrom(data);
        // The step is created before its commands are added, so a step carrying none is still
        // registered.
        commandManager.collection.CreateStep(step.Step);
        foreach (PackedCommand packed in step.Pack) {
            commandManager.collection.AddCommand(step.Step, Unpack(packed));
        }
    }

    private void OnReconnect(byte[] data)
    {
        ReconnectCommand reconnect = ReconnectCommand.Parser.ParseFrom(data);
        // Stays 0 when the reconnect data holds no steps.
        uint lastStep = 0;
        foreach (StepCommands step in reconnect.Steps) {
            lastStep = Math.Max(lastStep, step.Step);
        }
        commandManager.InitCommandsFromReconnectData(reconnect, lastStep);
    }

    private global::Command Unpack(PackedCommand packed)
    {
        if (packed.Command == Viceprotocol.Commands.Command.UseCard) {
            return global::UseCardCommand.CreateFromProtocol(Viceprotocol.Commands.UseCardCommand.Parser.ParseFrom(packed.Msg));
        }
        // Every command kind other than UseCard is parsed as an emote.
        return global::EmoteCommand.CreateFromProtocol(Viceprotocol.Commands.EmoteCommand.Parser.ParseFrom(packed.Msg));
    }
}

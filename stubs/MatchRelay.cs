// Stand-in for the game's match relay server: in memory, no sockets. It puts each command a client sends into the open step, sends every closed step back to all clients, and can send them a ReconnectCommand of the steps so far.
using System;
using System.Collections.Generic;
using System.Net;
using Google.Protobuf;
using Viceprotocol.Commands;

public class MatchRelay
{
    private static Dictionary<IPEndPoint, MatchRelay> relays = new Dictionary<IPEndPoint, MatchRelay>();

    private List<Action<byte[]>> stepReceivers = new List<Action<byte[]>>();
    private List<Action<byte[]>> reconnectReceivers = new List<Action<byte[]>>();
    private ReconnectCommand history = new ReconnectCommand();
    private StepCommands openStep = new StepCommands { Step = 1 };

    // listens on the end point (replacing an earlier relay there)
    public MatchRelay(IPEndPoint endPoint)
    {
        relays[endPoint] = this;
    }

    public static MatchRelay Connect(IPEndPoint endPoint, Action<byte[]> onStep, Action<byte[]> onReconnect)
    {
        MatchRelay relay = relays[endPoint];
        relay.stepReceivers.Add(onStep);
        relay.reconnectReceivers.Add(onReconnect);
        return relay;
    }

    public uint OpenStep
    {
        get { return openStep.Step; }
    }

    public void Send(byte[] packedCommand)
    {
        openStep.Pack.Add(PackedCommand.Parser.ParseFrom(packedCommand));
    }

    // closes the open step and sends it to every client
    public void Step()
    {
        history.Steps.Add(openStep);
        byte[] data = openStep.ToByteArray();
        openStep = new StepCommands { Step = openStep.Step + 1 };
        foreach (Action<byte[]> receive in stepReceivers) {
            receive(data);
        }
    }

    public void SendReconnect()
    {
        byte[] data = history.ToByteArray();
        foreach (Action<byte[]> receive in reconnectReceivers) {
            receive(data);
        }
    }
}

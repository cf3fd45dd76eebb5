// Stand-in for the match servers' UDP ping endpoint: a UDP echo on loopback answering a "p" with a "p".
using System;
using System.Net;
using System.Net.Sockets;

public class UdpEcho : IDisposable
{
    readonly UdpClient socket;

    public UdpEcho(int port)
    {
        socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        socket.BeginReceive(OnReceive, null);
    }

    void OnReceive(IAsyncResult result)
    {
        try
        {
            IPEndPoint from = null;
            byte[] data = socket.EndReceive(result, ref from);
            if (data.Length == 1 && data[0] == (byte)'p')
                socket.Send(data, 1, from);
            socket.BeginReceive(OnReceive, null);
        }
        catch (ObjectDisposedException)
        {
        }
        catch (SocketException)
        {
        }
    }

    public void Dispose()
    {
        socket.Close();
    }
}

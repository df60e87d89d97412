using System.Net;
using System.Net.Sockets;
using Microsoft.Extensions.Logging;

namespace TalraTra.Snmp.IO.Definition
{
    /// <summary>
    /// An unconnected UDP socket, bound by its factory.
    /// </summary>
    public interface IUdpSocket : IDisposable
    {
        AddressFamily AddressFamily { get; }

        ValueTask<int> ReceiveFromAsync(Memory<byte> bufferMem, SocketAddress receivedAddress, CancellationToken ct);

        ValueTask<int> SendToAsync(ReadOnlyMemory<byte> buffer, IPEndPoint endPoint, CancellationToken ct);
    }

    public interface IUdpSocketFactory
    {
        IUdpSocket Create(AddressFamily addressFamily, ILogger logger);
    }

    /// <summary>
    /// Receives the hex dump lines of every packet sent and received.
    /// </summary>
    public interface IPacketLogger
    {
        void Log(string line);
    }

    /// <summary>
    /// Plays back recorded replies instead of a network: each Next() is one received packet from
    /// SocketAddress.
    /// </summary>
    public interface IUdpReplayer
    {
        byte[] Next();

        SocketAddress SocketAddress { get; }
    }
}

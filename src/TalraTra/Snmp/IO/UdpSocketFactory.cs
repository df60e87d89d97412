/*
 * Builds IUdpSocket instances, choosing one of three shapes by which optional collaborators the
 * factory was given. With a replayer, every socket answers from recorded packets and never touches
 * the network. Otherwise a real UDP socket is bound to an OS-chosen port on the wildcard address
 * of the requested family. When a packet logger is also present, that socket is wrapped so each
 * datagram is hex-dumped before sending or after receiving. The replayer hands out a reply only
 * after it has counted a send, so each request is paired with one recorded packet.
 */
using TalraTra.Snmp.IO.Definition;

using Microsoft.Extensions.Logging;

using System.Net;
using System.Net.Sockets;
using System.Text;

namespace TalraTra.Snmp.IO
{
    internal class UdpSocketFactory(IPacketLogger? packetLogger = null, IUdpReplayer? udpReplayer = null) : IUdpSocketFactory
    {
        private readonly IPacketLogger? packetLogger = packetLogger;
        private readonly IUdpReplayer? udpReplayer = udpReplayer;

        public IUdpSocket Create(AddressFamily addressFamily, ILogger logger)
        {
            // The replayer takes precedence over the packet logger, so replayed traffic is never
            // dumped, and addressFamily and logger go unused in that case.
            if (udpReplayer != null)
            {
                return new UdpSocketReplayer(udpReplayer);
            }

            IUdpSocket s = new UdpSocket(addressFamily, logger);
            if (packetLogger != null)
            {
                s = new UdpSocketWithDumper(s, packetLogger);
            }

            return s;
        }

        /// <summary>
        /// Wraps a bound datagram socket, logging SocketExceptions before rethrowing them
        /// unchanged.
        /// </summary>
        private class UdpSocket : IUdpSocket
        {
            private readonly Socket socket;
            private readonly ILogger logger;

            public UdpSocket(AddressFamily addressFamily, ILogger logger)
            {
                try
                {
                    socket = CreateUdpSocket(addressFamily);
                    AddressFamily = addressFamily;

                    this.logger = logger;

                    // LocalEndPoint shows the port the OS assigned, because CreateUdpSocket binds
                    // to port 0.
                    logger.LogInformation("Binding to {endpoint} for {addressfamily}", socket.LocalEndPoint, addressFamily);
                }
                catch (SocketException ex)
                {
                    logger.LogError(ex, "Exception in UdpSocket");
                    throw;
                }
            }

            public AddressFamily AddressFamily { get; }

            public void Dispose()
            {
                socket.Dispose();
            }

            /// <summary>
            /// The catch only sees exceptions thrown synchronously while starting the receive; a
            /// failure that completes the returned ValueTask later passes through without being
            /// logged here.
            /// </summary>
            public ValueTask<int> ReceiveFromAsync(Memory<byte> bufferMem, SocketAddress receivedAddress, CancellationToken ct)
            {
                try
                {
                    return socket.ReceiveFromAsync(bufferMem, SocketFlags.None, receivedAddress, ct);
                }
                catch (SocketException ex)
                {
                    logger.LogError(ex, "Exception in ReceiveTask");
                    throw;
                }
            }

            /// <summary>
            /// As with receive, only synchronous SocketExceptions are logged; asynchronous failures
            /// surface through the returned ValueTask.
            /// </summary>
            public ValueTask<int> SendToAsync(ReadOnlyMemory<byte> buffer, IPEndPoint endPoint, CancellationToken ct)
            {
                try
                {
                    return socket.SendToAsync(buffer, SocketFlags.None, endPoint, ct);
                }
                catch (SocketException e)
                {
                    logger.LogError(e, "Exception in SendTask");
                    throw;
                }
            }

            /// <summary>
            /// Any family other than InterNetwork is bound to IPv6Any. The socket is bound before
            /// InitSocket runs, so the TTL and control code apply to the already-bound socket.
            /// </summary>
            private static Socket CreateUdpSocket(AddressFamily addressFamily)
            {
                Socket s = new Socket(addressFamily, SocketType.Dgram, ProtocolType.Udp);

                if (addressFamily == AddressFamily.InterNetwork)
                {
                    s.Bind(new IPEndPoint(IPAddress.Any, 0));
                }
                else
                {
                    s.Bind(new IPEndPoint(IPAddress.IPv6Any, 0));
                }

                s.InitSocket();

                return s;
            }
        }

        private interface IPacketDumper
        {
            void DumpSendPacket(ReadOnlyMemory<byte> packet, Definition.Address.SnmpAddress address);

            void DumpReceiverPacket(ReadOnlyMemory<byte> packet, Definition.Address.SnmpAddress address);
        }

        /// <summary>
        /// Decorator that forwards every call to the inner socket and adds a dump of each datagram.
        /// Dispose passes through to the inner socket.
        /// </summary>
        private class UdpSocketWithDumper : IUdpSocket
        {
            private readonly IUdpSocket inner;
            private readonly PacketDumper packetDumper;

            public UdpSocketWithDumper(IUdpSocket inner, IPacketLogger packetLogger)
            {
                this.inner = inner;
                packetDumper = new PacketDumper(packetLogger);
            }

            public AddressFamily AddressFamily => inner.AddressFamily;

            public void Dispose()
            {
                inner.Dispose();
            }

            public ValueTask<int> ReceiveFromAsync(Memory<byte> bufferMem, SocketAddress receivedAddress, CancellationToken ct)
            {
                return ReceiveFromAsyncInternal(bufferMem, receivedAddress, ct);
            }

            private async ValueTask<int> ReceiveFromAsyncInternal(Memory<byte> bufferMem, SocketAddress receivedAddress, CancellationToken ct)
            {
                // Only the received bytes are dumped. For example, a 1500-byte buffer that
                // receives 20 bytes is dumped as 20 bytes, in two lines.
                int length = await inner.ReceiveFromAsync(bufferMem, receivedAddress, ct);

                Memory<byte> packetOnly = bufferMem[..length];
                // receivedAddress holds the sender only after the inner receive has filled it,
                // which is why the dump comes after the await.
                packetDumper.DumpReceiverPacket(packetOnly, Definition.Address.SnmpAddress.Create(receivedAddress));

                return length;
            }

            public ValueTask<int> SendToAsync(ReadOnlyMemory<byte> buffer, IPEndPoint endPoint, CancellationToken ct)
            {
                // The packet is dumped before it is sent, so it is logged even if the send then
                // fails. Only the IP address is passed to the dump, not the port.
                packetDumper.DumpSendPacket(buffer, Definition.Address.SnmpAddress.Create(endPoint.Address));
                return inner.SendToAsync(buffer, endPoint, ct);
            }

            /// <summary>
            /// Keeps separate Tx and Rx counters that both start at 0. Each counter is a plain
            /// field, increased once after a packet's lines are logged.
            /// </summary>
            private class PacketDumper : IPacketDumper
            {
                private long sendPktNo;
                private long receivePktNo;
                private readonly IPacketLogger packetLogger;

                public PacketDumper(IPacketLogger packetLogger)
                {
                    this.packetLogger = packetLogger;
                }

                /// <summary>
                /// Lazily yields dump lines of up to 16 bytes each. A line holds a four-digit hex
                /// offset, the bytes in hex with an extra gap before each group of 8, and a text
                /// column. An empty packet yields no lines.
                /// </summary>
                private IEnumerable<(int, string)> DumpPacket(ReadOnlyMemory<byte> packet)
                {
                    int len = packet.Length;
                    StringBuilder sb = new StringBuilder();
                    StringBuilder textb = new StringBuilder();

                    int index = 0;

                    for (int i = 0; i < len; i++)
                    {
                        if (i % 16 == 0)
                        {
                            // index keeps the offset of the current line's first byte, for the
                            // tuple yielded with that line.
                            index = i;
                            sb.Append(i.ToString("X4")).Append(' ');
                        }

                        if (i % 8 == 0)
                        {
                            sb.Append(' ');
                            textb.Append(' ');
                        }

                        byte b = packet.Span[i];
                        sb.Append(b.ToString("X2")).Append(' ');
                        // Bytes of 32 and above are cast straight to char, so values from 127
                        // upward appear as their Latin-1 characters rather than '.'.
                        if (b >= 32)
                        {
                            textb.Append((char)b);
                        }
                        else
                        {
                            textb.Append('.');
                        }

                        // On the 16th byte the line is complete; both builders are cleared so the
                        // next line starts empty.
                        if (i % 16 == 15)
                        {
                            sb.Append(' ');
                            sb.Append(textb.ToString());
                            yield return (index, sb.ToString());
                            sb.Clear();
                            textb.Clear();
                        }
                    }

                    // Pads a partial last line so its text column lines up. For 20 bytes, the
                    // second line has 4 bytes at offset 0010. Positions 4 to 15 each get three
                    // spaces, and the extra space at position 8 stands in for the group gap.
                    if (len % 16 != 0)
                    {
                        for (int i = len % 16; i < 16; i++)
                        {
                            sb.Append("   "); // XX space
                            if (i % 8 == 0)
                            {
                                sb.Append(' ');
                            }
                        }

                        sb.Append(' ');
                        sb.Append(textb.ToString());

                        yield return (index, sb.ToString());
                    }
                }

                /// <summary>
                /// Logs a header line, then each dump line tagged with the same direction, address
                /// and packet number.
                /// </summary>
                public void DumpSendPacket(ReadOnlyMemory<byte> packet, Definition.Address.SnmpAddress address)
                {
                    packetLogger.Log($"Tx {address} Packet: {sendPktNo}");
                    foreach ((int index, string line) in DumpPacket(packet))
                    {
                        packetLogger.Log($"Tx {address} Packet: {sendPktNo} {line}");
                    }

                    sendPktNo++;
                }

                public void DumpReceiverPacket(ReadOnlyMemory<byte> packet, Definition.Address.SnmpAddress address)
                {
                    packetLogger.Log($"Rx {address} Packet: {receivePktNo}");
                    foreach ((int index, string line) in DumpPacket(packet))
                    {
                        packetLogger.Log($"Rx {address} Packet: {receivePktNo} {line}");
                    }

                    receivePktNo++;
                }
            }
        }

        /// <summary>
        /// Emulates a socket without any network: sends are only counted. Each receive waits for an
        /// uncounted send, then returns the replayer's next packet and its address.
        /// </summary>
        private class UdpSocketReplayer : IUdpSocket
        {
            private readonly IUdpReplayer udpReplayer;

            /// <summary>
            /// Number of sends not yet matched by a receive. SendToAsync increments it and receives
            /// decrement it.
            /// </summary>
            private int RequestsCount;

            public UdpSocketReplayer(IUdpReplayer udpReplayer)
            {
                this.udpReplayer = udpReplayer;
            }

            /// <summary>
            /// Reports InterNetwork whatever family the factory was asked for.
            /// </summary>
            public AddressFamily AddressFamily => AddressFamily.InterNetwork;

            public void Dispose()
            {
            }

            public ValueTask<int> ReceiveFromAsync(Memory<byte> bufferMem, SocketAddress receivedAddress, CancellationToken ct)
            {
                return ReceiveFromAsyncInternal(bufferMem, receivedAddress, ct);
            }

            private async ValueTask<int> ReceiveFromAsyncInternal(Memory<byte> bufferMem, SocketAddress receivedAddress, CancellationToken ct)
            {
                // Polls every millisecond until a send is pending; cancelling ct ends the wait
                // with the cancellation exception thrown by Task.Delay.
                while (RequestsCount == 0)
                {
                    await Task.Delay(1, ct).ConfigureAwait(false);
                }

                // Consumes one pending send. After two sends, two receives return at once with two
                // successive packets.
                Interlocked.Decrement(ref RequestsCount);

                byte[] packet = udpReplayer.Next();
                int packetLength = packet.Length;

                // The size check runs after the decrement, so a rejected receive has already used
                // up one pending send.
                if (packetLength > bufferMem.Length)
                {
                    throw new ArgumentOutOfRangeException(nameof(bufferMem), $"Buffer too small {bufferMem.Length} < {packetLength}");
                }

                // The packet is copied to the start of the buffer, and its length is returned as
                // the received count.
                packet.AsSpan().CopyTo(bufferMem.Span);

                SocketAddress sa = udpReplayer.SocketAddress;

                // Copies the recorded address byte by byte into the caller's SocketAddress, up to
                // sa.Size bytes.
                for (int i = 0; i < sa.Size; i++)
                {
                    receivedAddress[i] = sa[i];
                }

                return packetLength;
            }

            public ValueTask<int> SendToAsync(ReadOnlyMemory<byte> buffer, IPEndPoint endPoint, CancellationToken ct)
            {
                // Nothing is transmitted; the whole buffer is reported as sent, and one reply is
                // unlocked for a waiting receive.
                Interlocked.Increment(ref RequestsCount);
                return ValueTask.FromResult(buffer.Length);
            }
        }
    }
}

/*
 * Runs one UDP socket for one address family, bound to the wildcard address, with two background
 * loops started by the constructor. The receive loop copies each datagram, pairs it with its
 * sender endpoint as a UdpReply and writes it to the reply writer. The send loop drains the
 * request channel exposed as UdpSendChannelWriter and sends each buffer to its endpoint. Both
 * loops stop on the token given at construction, and DisposeAsync waits for them before closing
 * the socket.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TalraTra.Snmp.Definition;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.BufferSenders;

internal class SocketForAddressFamily : ISocketForAddressFamily, IAsyncDisposable
{
    public static class Factory
    {
        /// <summary>
        /// Returns null only when construction throws a SocketException; any other exception
        /// reaches the caller.
        /// </summary>
        public static ISocketForAddressFamily? TryCreate(IUdpReplyWriter replyWriter, AddressFamily addressFamily, ILogger logger, CancellationToken ct)
        {
            try
            {
                return new SocketForAddressFamily(replyWriter, addressFamily, logger, ct);
            }
            catch (SocketException)
            {
                return null;
            }
        }

        /// <summary>
        /// Turns the null from TryCreate into an exception naming the address family.
        /// </summary>
        public static ISocketForAddressFamily Create(IUdpReplyWriter replyWriter, AddressFamily addressFamily, ILogger logger, CancellationToken ct)
        {
            var result = TryCreate(replyWriter, addressFamily, logger, ct);
            if (result is null)
            {
                throw new Exception($"Unable to create socket for {addressFamily}");
            }
            return result;
        }
    }

    private readonly Socket socket;
    private readonly IUdpReplyWriter replyWriter;
    private readonly Task sendTask;
    private readonly ILogger logger;
    /// <summary>
    /// A wildcard endpoint of the socket's family passed to ReceiveFromAsync; the real sender of
    /// each datagram is read from the receive result.
    /// </summary>
    private readonly IPEndPoint remoteEndPoint;
    private readonly Task receiverTask;

    public IUdpRequestWriter UdpSendChannelWriter => requestChannel.Writer;
    /// <summary>
    /// Field initializers run before the constructor body, so the channel exists when SendTask
    /// starts reading it.
    /// </summary>
    private readonly UdpRequestChannel requestChannel = UdpRequestChannel.Create();
    /// <summary>
    /// Advanced only while trace logging is on; each counter is touched by one loop only.
    /// </summary>
    private long sendPktNo;
    private long receivePktNo;

    private SocketForAddressFamily(IUdpReplyWriter replyWriter, AddressFamily addressFamily, ILogger logger, CancellationToken ct)
    {
        socket = new Socket(addressFamily, SocketType.Dgram, ProtocolType.Udp);
        try
        {
            if (addressFamily == AddressFamily.InterNetwork)
            {
                // Port 0 lets the operating system pick the local port, which the log line below
                // reports.
                socket.Bind(new IPEndPoint(IPAddress.Any, 0));
                remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
            }
            else
            {
                socket.Bind(new IPEndPoint(IPAddress.IPv6Any, 0));
                remoteEndPoint = new IPEndPoint(IPAddress.IPv6Any, 0);
            }
            SocketHelper.InitSocket(socket);
        }
        catch
        {
            // A socket that cannot be bound or set up is closed before TryCreate sees the error.
            socket.Dispose();
            throw;
        }
        logger.LogInformation("Binding to {endpoint} for {addressfamily}", socket.LocalEndPoint, addressFamily);
        this.replyWriter = replyWriter;
        this.logger = logger;
        // The fields the loops use are assigned above, so both loops see them once started.
        receiverTask = ReceiverTask(ct);
        logger.LogInformation("receiverTask started at {id} for {addressfamily}", receiverTask.Id, addressFamily);
        sendTask = SendTask(requestChannel.Reader, ct);
        logger.LogInformation("sendTask started at {id} for {addressfamily}", sendTask.Id, addressFamily);
    }

    /// <summary>
    /// Lazily yields one line per 16 bytes: a four-digit hex offset, the bytes in hex with an extra
    /// space before each group of 8, then a text column. For a 20-byte packet it yields the line at
    /// offset 0 with 16 bytes, then the line at offset 16 with 4 bytes and padding.
    /// </summary>
    private IEnumerable<(int index, string message)> DumpPacket(ReadOnlyMemory<byte> packet)
    {
        var len = packet.Length;
        var sb = new StringBuilder();
        var textb = new StringBuilder();
        var index = 0;

        for (var i = 0; i < len; i++)
        {
            if (i % 16 == 0)
            {
                index = i;
                sb.Append(i.ToString("X4")).Append(' ');
            }
            if (i % 8 == 0)
            {
                sb.Append(' ');
                textb.Append(' ');
            }
            var n = packet.Span[i];
            sb.Append(n.ToString("X2")).Append(' ');
            // Bytes below 32 show as '.', and all others are cast straight to char.
            if (n >= 32)
            {
                textb.Append((char)n);
            }
            else
            {
                textb.Append('.');
            }
            if (i % 16 == 15)
            {
                sb.Append(' ');
                sb.Append(textb.ToString());
                yield return (index, sb.ToString());
                sb.Clear();
                textb.Clear();
            }
        }
        // Pads each missing byte column with three spaces plus the group space, so the text column
        // lines up. With 20 bytes, columns 4 to 15 are padded, adding one extra space at column 8.
        if (len % 16 != 0)
        {
            for (var i = len % 16; i < 16; i++)
            {
                sb.Append("   ");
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

    private void DumpSendPacket(ReadOnlyMemory<byte> packet, SnmpAddress address)
    {
        // Returning early skips building the dump and leaves the packet counter unchanged.
        if (!logger.IsEnabled(LogLevel.Trace)) { return; }

        logger.LogTrace("S {address} Packet: {packetNo}", address, sendPktNo);
        foreach (var p in DumpPacket(packet))
        {
            logger.LogTrace("S {address} Packet: {packetNo} {data}", address, sendPktNo, p.message);
        }
        sendPktNo++;
    }
    private void DumpReceiverPacket(ReadOnlyMemory<byte> packet, SnmpAddress? address)
    {
        if (!logger.IsEnabled(LogLevel.Trace)) { return; }

        logger.LogTrace("R {address} Packet: {packetNo}", address, receivePktNo);
        foreach (var p in DumpPacket(packet))
        {
            logger.LogTrace("R {address} Packet: {packetNo} {data}", address, receivePktNo, p.message);
        }
        receivePktNo++;
    }

    private const int MaxBufferSize = 65527;
    private async Task ReceiverTask(CancellationToken ct)
    {
        try
        {
            // One pinned buffer is reused for every receive, so each datagram is copied out with
            // ToArray before the next receive overwrites it.
            var buffer = GC.AllocateArray<byte>(MaxBufferSize, true);
            var bufferMem = buffer.AsMemory();

            while (!ct.IsCancellationRequested)
            {
                try
                {
                    var result = await socket.ReceiveFromAsync(bufferMem, SocketFlags.None, remoteEndPoint, ct).ConfigureAwait(false);

                    var size = result.ReceivedBytes;
                    var packet = bufferMem.Slice(0, size).ToArray();
                    // The address may be null and is used only for logging; the reply keeps the
                    // raw endpoint.
                    var address = SnmpAddressFactory.TryCreate(((IPEndPoint)result.RemoteEndPoint).Address.ToString());
                    DumpReceiverPacket(packet, address);

                    var udpReply = new UdpReply(packet, (IPEndPoint)result.RemoteEndPoint);

                    // Receiving pauses until the writer accepts the reply.
                    await replyWriter.WriteAsync(udpReply, ct).ConfigureAwait(false);
                }
                catch (SocketException ex)
                {
                    //チャネルは閉じない
                    logger.LogError(ex, "Exception in ReceiveTask");
                }
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            // Any exception other than SocketException or cancellation, such as one from the reply
            // writer, ends the receive loop after logging.
            logger.LogError(ex, "Exception in ReceiverTask");
        }
    }
    private async Task SendTask(IUdpRequestReader reader, CancellationToken ct)
    {
        // After a send fails, the outer loop starts reading again, so later requests are still
        // sent. Only cancellation of the token ends it.
        while (!ct.IsCancellationRequested)
        {
            try
            {
                await foreach (var udpReq in reader.ReadAllAsync(ct))
                {
                    DumpSendPacket(udpReq.Buffer, udpReq.RemoteEndPoint.Address);
                    await socket.SendToAsync(udpReq.Buffer, SocketFlags.None, udpReq.RemoteEndPoint.EndPoint, ct).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception in SendTask");
            }
        }
    }

    /// <summary>
    /// Completes only after the construction token is cancelled, since the send loop exits only
    /// then. The empty continuations wait for each loop without rethrowing a fault.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        await sendTask.ContinueWith(p => { });
        await receiverTask.ContinueWith(p => { });
        // The socket is closed only after both loops have stopped, so neither of them uses it
        // after disposal.
        socket.Dispose();
    }
}

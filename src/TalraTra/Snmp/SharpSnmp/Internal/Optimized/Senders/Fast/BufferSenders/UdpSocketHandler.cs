/*
 * Runs two background loops over one UDP socket, both started by the constructor and stopped by
 * one cancellation token. The receive loop copies each datagram out of a reused buffer into a
 * UdpReply tagged with the sender's address and writes it to the reply channel. The send loop
 * sends each request from the IPv4 request channel to its endpoint. DisposeAsync cancels the
 * token, waits for both loops, then disposes the socket.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.BufferSenders
{
    using Microsoft.Extensions.Logging;
    using TalraTra.Snmp.IO.Definition;
    using TalraTra.Snmp.IO.Definition.Address;
    using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;

    internal class UdpSocketHandler : IUdpSocketHandler
    {
        private const int UdpBufferSize = 65527;

        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        private readonly IUdpSocket udpSocket;
        private readonly IUdpChannels udpChannels;
        private readonly Task sendTask;
        private readonly ILogger logger;
        private readonly Task receiverTask;
        private bool disposed;

        public UdpSocketHandler(IUdpSocket udpSocket, IUdpChannels udpChannels, ILogger logger)
        {
            this.udpSocket = udpSocket;
            this.udpChannels = udpChannels;
            this.logger = logger;
            // The fields must be assigned before this line, because each async loop runs
            // synchronously up to its first await inside this call and uses the socket and
            // channels at once.
            receiverTask = ReceiverTask(cts.Token);
            logger.LogInformation("receiverTask started at {id} for {addressfamily}", receiverTask.Id, this.udpSocket.AddressFamily);
            sendTask = SendTask(cts.Token);
            logger.LogInformation("sendTask started at {id} for {addressfamily}", sendTask.Id, this.udpSocket.AddressFamily);
        }

        private async Task ReceiverTask(CancellationToken ct)
        {
            try
            {
                // The buffer is allocated once and reused for every receive, so each datagram is
                // copied out with ToArray before the next receive overwrites it.
                var buffer = GC.AllocateArray<byte>(UdpBufferSize, pinned: true);
                var bufferMem = buffer.AsMemory();
                var socketAddress = new SocketAddress(udpSocket.AddressFamily);
                while (!ct.IsCancellationRequested)
                {
                    // A SocketException only skips the current receive and the loop goes on.
                    // Cancellation and any other exception leave the while loop for the outer
                    // handlers, which ends receiving.
                    try
                    {
                        var result = await udpSocket.ReceiveFromAsync(bufferMem, socketAddress, ct).ConfigureAwait(false);
                        var received = bufferMem.Slice(0, result).ToArray();
                        var reply = new UdpReply(received, SnmpAddress.Create(socketAddress));
                        await udpChannels.ReplyWriter.WriteAsync(reply, ct).ConfigureAwait(false);                        
                    }
                    catch (SocketException e)
                    {
                        logger.LogError(e, "Exception in ReceiveTask");
                    }
                }
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception in ReceiverTask");
            }
        }

        private async Task SendTask(CancellationToken ct)
        {
            // After a logged error, the outer loop starts reading the channel again. After
            // cancellation, the while check ends the loop.
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    await foreach (var request in udpChannels.RequestReader_IPv4.ReadAllAsync(ct))
                    {
                        await udpSocket.SendToAsync(request.Buffer, request.RemoteEndPoint.EndPoint, ct).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException)
                {

                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Exception in SendTask");
                }
            }
        }

        public async ValueTask DisposeAsync()
        {
            if (disposed)
                return;
            disposed = true;
            cts.Cancel();

            // ContinueWith gives a task that completes however the loop ended, so a faulted loop
            // does not make disposal throw. The socket is disposed only after both loops have
            // stopped.
            await sendTask.ContinueWith(p => { });
            await receiverTask.ContinueWith(p => { });
            cts.Dispose();
            udpSocket.Dispose();
        }
    }
}

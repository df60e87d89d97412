/*
 * Routes outgoing UDP requests to a socket sender chosen by address family. Requests written to
 * RequestWriter go into an unbounded channel, and a background loop started in the constructor
 * reads them. The loop hands each request to the IPv4 socket's send channel, or to the IPv6 one if
 * it was created, and logs any other family. Both socket objects get the reply writer passed to
 * the factory and share one cancellation token, which DisposeAsync cancels before disposing them.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.BufferSenders;

using System.Net.Sockets;
using Microsoft.Extensions.Logging;

internal sealed class BufferSenderSocket : IBufferSender, IAsyncDisposable
{
    private readonly ILogger logger;

    public IUdpRequestWriter RequestWriter => requestChannel.Writer;
    private readonly UdpRequestChannel requestChannel = UdpRequestChannel.Create();

    private readonly CancellationTokenSource cts;

    private readonly ISocketForAddressFamily v4;
    /// <summary>
    /// Stays null when TryCreate yields no IPv6 socket, so both the send loop and DisposeAsync
    /// check it before use.
    /// </summary>
    private readonly ISocketForAddressFamily? v6;

    private readonly Task sendTask;

    public sealed class Factory : IBufferSender.IFactory
    {
        private readonly ILogger<Factory> logger;

        public Factory(ILogger<Factory>? logger = null)
        {
            this.logger = logger ?? new Microsoft.Extensions.Logging.Abstractions.NullLogger<Factory>();
        }

        public IBufferSender Create(IUdpReplyWriter replyWriter)
        {
            return new BufferSenderSocket(replyWriter, logger);
        }
    }

    private BufferSenderSocket(IUdpReplyWriter replyWriter, ILogger logger)
    {
        this.logger = logger;

        this.cts = new CancellationTokenSource();

        this.v4 = SocketForAddressFamily.Factory.Create(replyWriter, AddressFamily.InterNetwork, logger, cts.Token);
        this.v6 = SocketForAddressFamily.Factory.TryCreate(replyWriter, AddressFamily.InterNetworkV6, logger, cts.Token);

        // Started only after v4 and v6 are assigned, because the loop reads those fields for every
        // request.
        sendTask = SendTask(requestChannel.Reader, cts.Token);
        logger.LogInformation("SendTask started at id " + sendTask.Id);
    }

    private async Task SendTask(IUdpRequestReader reader, CancellationToken ct)
    {
        try
        {
            await foreach (UdpRequest request in reader.ReadAllAsync(ct))
            {
                var remoteEndpoint = request.RemoteEndPoint.EndPoint;
                // When v6 is null, IPv6 requests fall through to the error branch and are logged,
                // not sent.
                if (remoteEndpoint.AddressFamily == AddressFamily.InterNetwork)
                {
                    await v4.UdpSendChannelWriter.WriteAsync(request, ct).ConfigureAwait(false);
                }
                else if (remoteEndpoint.AddressFamily == AddressFamily.InterNetworkV6 && v6 != null)
                {
                    await v6.UdpSendChannelWriter.WriteAsync(request, ct).ConfigureAwait(false);
                }
                else
                {
                    logger.LogError("Not supported AddressFamily {endpoint}", request.RemoteEndPoint);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // ignore
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Cancelling ends the send loop, which swallows the resulting OperationCanceledException,
        // and signals the token both sockets were built with.
        cts.Cancel();

        await v4.DisposeAsync();
        if (v6 != null) await v6.DisposeAsync();
    }
}

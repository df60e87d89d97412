/*
 * Sends SNMP requests over UDP and matches replies to them, using two background loops that start
 * in the constructor. SendAndReceiveRaw registers the request in the shared pending-request store,
 * writes the packet to the IPv4 request channel and awaits the task returned by the store. The
 * reply loop turns each packet from the reply channel into reply info and passes it to the store,
 * while the timeout loop polls the store every 10 ms. Disposal cancels both loops, waits for them
 * to stop and then disposes the socket handlers.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.BufferSenders; 
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;
using static TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending.ReplyInfo;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

internal sealed class SocketSenderFast : ISocketSender, IAsyncDisposable
{
    private readonly IUdpSocketHandlers udpRequestConsumer;
    private readonly IReplyInfoFactory replyInfoFactory;
    private readonly ISnmpPacketsStatistics snmpPacketsStatistics;
    private readonly IUdpChannels udpChannels;
    private readonly ILogger<SocketSenderFast> logger;
    /// <summary>
    /// Shared by both background loops and cancelled only in DisposeAsync.
    /// </summary>
    private readonly CancellationTokenSource cts = new();
    private readonly Task handleReceivedPacketsTask;
    private readonly Task checkTimeoutTask;

    private IPendingRequestsForAllAgents allPendingRequest;
    private bool disposed;

    public SocketSenderFast(IUdpSocketHandlersFactory udpSocketHandlersFactory,
        IPendingRequestsForAllAgents.IFactory pendingRequestsFactory,
        IReplyInfoFactory replyInfoFactory,
        ISnmpPacketsStatistics snmpPacketsStatistics,
        IUdpChannels udpChannels,
        ILogger<SocketSenderFast> logger = null)
    {
        // The socket handlers created here belong to this object and are disposed in DisposeAsync.
        udpRequestConsumer = udpSocketHandlersFactory.Create();

        this.replyInfoFactory = replyInfoFactory;
        this.snmpPacketsStatistics = snmpPacketsStatistics;
        this.udpChannels = udpChannels;
        this.logger = logger ?? new NullLogger<SocketSenderFast>();

        allPendingRequest = pendingRequestsFactory.Create();

        // The loops start here and use the store and channels, so these must be assigned first.
        handleReceivedPacketsTask = HandleReceivedPacketsTask(cts.Token);
        checkTimeoutTask = CheckTimeoutTask(cts.Token);
    }

    public async ValueTask<SendAndReceiveResult> SendAndReceiveRaw(SendAndReceiveParm parm, CancellationToken ct)
    {
        var addParm = new AddParm(parm);
    
        // The request is registered before it is written, so an entry already exists by the time
        // any reply to it reaches the store.
        var addResult = await allPendingRequest.Add(addParm, ct);
        var p = addParm.GetUdpRequest();

        snmpPacketsStatistics.OnPending(p.Buffer.Length);

        await udpChannels.RequestWriter_IPv4.WriteAsync(p, ct).ConfigureAwait(false);

        return await addResult.Task.ConfigureAwait(false);
    }

    private async Task HandleReceivedPacketsTask(CancellationToken ct)
    {
        try
        {
            await foreach (var p in udpChannels.ReplyReader.ReadAllAsync(ct))
            {
                // Packets for which TryCreate returns null are dropped.
                var info = replyInfoFactory.TryCreate(p);

                if (info != null)
                {
                    await allPendingRequest.Handle(info, ct);
                }

            }
        }
        catch (OperationCanceledException)
        {
            // ignore
        }
        catch (Exception ex)
        {
            // Any other exception ends the reply loop, and no further packets are read.
            logger.LogError(ex, "HandleReceivedPacketsTask: Exception");
        }
    }

    private async Task CheckTimeoutTask(CancellationToken ct)
    {
        try
        {
            // Only cancellation ends the loop, by throwing, so the pending requests are always
            // released below.
            while (true)
            {
                await allPendingRequest.CheckTimeout(ct);
                // The 10 ms delay sets how often timeouts are checked, so a timeout is seen up to
                // about 10 ms late plus the check time.
                await Task.Delay(10, ct).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
            // On cancellation, every request still pending is removed as timed out.
            allPendingRequest.RemoveAllAsTimeout();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "CheckTimeoutTask: Exception");
        }
    }

    public async ValueTask DisposeAsync()
    {
        // The flag makes repeated calls do nothing.
        if (disposed) return;
        disposed = true;

        cts.Cancel();
        // The empty continuation waits for the loop to finish without rethrowing its exception or
        // cancellation.
        await handleReceivedPacketsTask.ContinueWith(p => { });
        await checkTimeoutTask.ContinueWith(p => { });

        // The token source is disposed only after both loops have stopped using its token.
        cts.Dispose();

        await udpRequestConsumer.DisposeAsync();
    }
}

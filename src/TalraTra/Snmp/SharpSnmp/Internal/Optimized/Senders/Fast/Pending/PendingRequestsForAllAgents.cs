/*
 * Tracks at most one outstanding request per agent address, and a single one-slot semaphore
 * serialises every access to the dictionary. Add or TryAdd registers a per-agent entry created by
 * the injected factory and returns the UDP request to send along with the task that will carry its
 * result. Handle routes an incoming reply to the entry for its source address and removes the
 * entry once the entry accepts the reply. CheckTimeout removes entries whose deadline has passed,
 * and RemoveAllAsTimeout times out and removes every entry at once.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Snmp.IO.Definition.Address;
using TalraTra.Snmp.IO.Definition;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;

internal class PendingRequestsForAllAgents : IPendingRequestsForAllAgents
{
    private readonly ITimeTicker timeTicker;
    private readonly IPendingRequestForAgent.IFactory pendingRequestForAgentFactory;
    private readonly ILogger<PendingRequestsForAllAgents> logger;
    /// <summary>
    /// The semaphore has one slot and acts as an asynchronous lock, so callers can await entry
    /// without blocking a thread.
    /// </summary>
    private readonly SemaphoreSlim sync = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Holds one entry per address, so a second request to the same agent waits until the first is
    /// answered or times out.
    /// </summary>
    private readonly Dictionary<SnmpAddress, IPendingRequestForAgent> dict = new Dictionary<SnmpAddress, IPendingRequestForAgent>();

    public PendingRequestsForAllAgents(ITimeTicker timeTicker,
        IPendingRequestForAgent.IFactory pendingRequestForAgentFactory,
        ILogger<PendingRequestsForAllAgents>? logger = null)
    {
        this.timeTicker = timeTicker;
        this.pendingRequestForAgentFactory = pendingRequestForAgentFactory;
        this.logger = logger ?? new NullLogger<PendingRequestsForAllAgents>();
    }

    public async Task<HandleResult_Values> Handle(IReplyInfo replyInfo, CancellationToken ct)
    {
        await this.sync.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // A reply from an address with nothing pending, such as one arriving after a timeout
            // already removed the entry, is logged and dropped.
            if (!this.dict.TryGetValue(replyInfo.Address, out var pendingInfo))
            {
                this.logger.LogError("Nothing pending for address {addr}", replyInfo.Address);
                return HandleResult_Values.NothingPendingFor_Address;
            }
            else
            {
                var handled = pendingInfo.Handle(replyInfo);
                // A rejected reply leaves the entry registered, so a later reply or the timeout
                // can still resolve it.
                if (handled)
                {
                    this.dict.Remove(replyInfo.Address);
                    return HandleResult_Values.Ok;
                }
                else
                {
                    return HandleResult_Values.NotHandled;
                }
            }
        }
        finally
        {
            this.sync.Release();
        }
    }

    public async Task<IPendingRequestsForAllAgents.AddResult?> TryAdd(IPendingRequestsForAllAgents.IAddParm parm, CancellationToken ct)
    {
        await this.sync.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            var address = parm.Address;
            if (this.dict.ContainsKey(address))
            {
                // Returning null instead of waiting lets Add retry; the finally block releases the
                // lock so the current holder can finish.
                return null;
            }
            else
            {
                var pendingRequestInfo = this.pendingRequestForAgentFactory.Create(parm.Timeout, parm.UserRegistry, parm.MessageId);
                this.dict.Add(address, pendingRequestInfo);
                // The entry is registered before the request is handed back for sending, so a
                // reply cannot arrive ahead of its entry.
                var request = parm.GetUdpRequest();
                return new IPendingRequestsForAllAgents.AddResult(request, pendingRequestInfo.TheTask);
            }
        }
        finally
        {
            this.sync.Release();
        }
    }

    public async Task<IPendingRequestsForAllAgents.AddResult> Add(IPendingRequestsForAllAgents.IAddParm parm, CancellationToken ct)
    {
        // Polls with a delay of at least 1 ms until the address is free. Cancellation ends the
        // loop through ThrowIfCancellationRequested or through Task.Delay throwing.
        while (true)
        {
            ct.ThrowIfCancellationRequested();
            var r = await this.TryAdd(parm, ct).ConfigureAwait(false);
            if (r != null)
            {
                return r;
            }
            else
            {
                this.logger.LogTrace("Waiting for access to IP {address}", parm.Address);
                await Task.Delay(1, ct).ConfigureAwait(false);
            }
        }
    }

    public async Task<IEnumerable<SnmpAddress>> CheckTimeout(CancellationToken ct)
    {
        await this.sync.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // One timestamp is read once so that every entry is judged against the same moment.
            var now = this.timeTicker.CurrentTimeTicks;
            var result = this.dict.Where(p =>
            {
                return p.Value.HandleTimeout(now);
            }).ToList();
            foreach (var item in result)
            {
                if (logger.IsEnabled(LogLevel.Trace))
                {
                    this.logger.LogTrace("Timeout on {Address}", item.Key);
                }
                this.dict.Remove(item.Key);
            }
            // Returns only the addresses that were just removed for timing out.
            return result.Select(p => p.Key).ToList();
        }
        finally
        {
            this.sync.Release();
        }
    }

    public void RemoveAllAsTimeout()
    {
        try
        {
            // Uses the blocking Wait rather than WaitAsync, so the calling thread is held until
            // the lock is free.
            this.sync.Wait();
            var list = this.dict.ToList();
            foreach (var item in list)
            {
                // Each entry is timed out regardless of its deadline, using the overload that
                // takes no time argument.
                item.Value.HandleTimeout();
                this.dict.Remove(item.Key);
            }
        }
        finally
        {
            this.sync.Release();
        }
    }

    /// <summary>
    /// Keeps the shared dependencies so that each Create call returns an independent tracker with
    /// its own dictionary and lock.
    /// </summary>
    internal class Factory : IPendingRequestsForAllAgents.IFactory
    {
        private readonly ITimeTicker timeTicker;
        private readonly IPendingRequestForAgent.IFactory pendingRequestForAgentFactory;
        private readonly ILogger<PendingRequestsForAllAgents> logger;

        public Factory(ITimeTicker timeTicker,
            IPendingRequestForAgent.IFactory pendingRequestForAgentFactory,
            ILogger<PendingRequestsForAllAgents>? logger = null)
        {
            this.timeTicker = timeTicker;
            this.pendingRequestForAgentFactory = pendingRequestForAgentFactory;
            this.logger = logger ?? new NullLogger<PendingRequestsForAllAgents>();
        }

        public IPendingRequestsForAllAgents Create()
        {
            return new PendingRequestsForAllAgents(this.timeTicker, this.pendingRequestForAgentFactory, this.logger);
        }
    }
}

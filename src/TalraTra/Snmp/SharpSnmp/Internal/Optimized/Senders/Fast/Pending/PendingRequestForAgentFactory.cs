/*
 * Builds the pending entry for one request, which ties a message id to a TaskCompletionSource and
 * an expiry tick. Create stamps the send tick from the ticker and computes the expiry as that tick
 * plus the timeout in milliseconds. When statistics are supplied, it wraps the entry in a
 * decorator that reports matched replies with their round-trip latency and counts timeouts.
 * Callers await TheTask. Handle completes the task with a parsed reply, and HandleTimeout
 * completes it with the timeout result.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using SyriVik.Snmp;

using TalraTra.Snmp.Definition;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;
internal class PendingRequestForAgentFactory(ITimeTicker timeTicker, ISnmpPacketsStatistics? snmpPacketsStatistics = null, ILogger? logger = null) : IPendingRequestForAgent.IFactory
    {
    public IPendingRequestForAgent Create(ISnmpTimeout timeout, IUserRegistry userRegistry, MessageId_Values messageId)
        {
        var send = timeTicker.CurrentTimeTicks;
        // RunContinuationsAsynchronously keeps the awaiting code from running inline on the thread
        // that calls SetResult, such as the thread that receives replies or scans for timeouts.
        TaskCompletionSource<SendAndReceiveResult> tcs = new(TaskCreationOptions.RunContinuationsAsynchronously);
        TcsAndExpireInfo tcsAndExpireInfo = new(
            MessageId: messageId,
            Send: send,
            Expired: send + timeout.ValueAsMilliSeconds,
            Tcs: tcs
            );

        IPendingRequestForAgent pendingRequest = new PendingRequestForAgent(userRegistry, tcsAndExpireInfo);
        // The statistics decorator is added only when a statistics sink was given, and a missing
        // logger falls back to NullLogger.
        if (snmpPacketsStatistics != null)
            {
            pendingRequest = new PendingRequestForAgentLogger(pendingRequest, timeTicker, snmpPacketsStatistics, logger ?? NullLogger.Instance);
            }
        return pendingRequest;
        }
    private class PendingRequestForAgent(IUserRegistry userRegistry, TcsAndExpireInfo tcsAndExpireInfo) : IPendingRequestForAgent
        {
        public TimeTicks_Values Send { get; } = tcsAndExpireInfo.Send;
        public MessageId_Values MessageId => tcsAndExpireInfo.MessageId;
        public Task<SendAndReceiveResult> TheTask => tcsAndExpireInfo.Tcs.Task;
        public bool Handle(IReplyInfo replyInfo)
            {
            // Parse yields null for a reply this entry cannot accept. Handle then returns false
            // and leaves the task pending, so the caller can treat the reply as unmatched.
            var receive = replyInfo.Parse(userRegistry, tcsAndExpireInfo.MessageId);
            if (receive == null)
                {
                return false;
                }
            tcsAndExpireInfo.Tcs.SetResult(receive);
            return true;
            }

        public void HandleTimeout()
            {
            // SetResult throws on a task that is already completed, so each entry must be
            // completed only once, either by Handle returning true or by a timeout.
            tcsAndExpireInfo.Tcs.SetResult(SendAndReceiveResult.Factory.Timeout);
            }
        public bool HandleTimeout(TimeTicks_Values currentTimeTick)
            {
            // The expiry tick itself counts as expired. With Expired 12000, tick 11999 returns
            // false and tick 12000 completes the task with the timeout result.
            if (currentTimeTick < tcsAndExpireInfo.Expired)
                {
                return false;
                }
            HandleTimeout();
            return true;
            }
        }
    /// <summary>
    /// Forwards every member to the inner entry and adds only statistics and trace logging on top
    /// of its results.
    /// </summary>
    private class PendingRequestForAgentLogger : IPendingRequestForAgent
        {
        private readonly IPendingRequestForAgent inner;
        private readonly ITimeTicker timeTicker;
        private readonly ISnmpPacketsStatistics snmpPacketsStatistics;
        private readonly ILogger logger;
        public PendingRequestForAgentLogger(IPendingRequestForAgent inner, ITimeTicker timeTicker, ISnmpPacketsStatistics snmpPacketsStatistics, ILogger logger)
            {
            this.inner = inner;
            this.timeTicker = timeTicker;
            this.snmpPacketsStatistics = snmpPacketsStatistics;
            this.logger = logger;
            this.logger.LogTrace("Creating DataForAddressLogger");
            }
        public TimeTicks_Values Send => inner.Send;
        public MessageId_Values MessageId => inner.MessageId;
        public Task<SendAndReceiveResult> TheTask => inner.TheTask;
        public bool Handle(IReplyInfo replyInfo)
            {
            var result = inner.Handle(replyInfo);
            if (result == true)
                {
                var now = timeTicker.CurrentTimeTicks;
                // Latency is the current tick minus the send tick stamped in Create. OnOk also
                // lowers the statistics' pending count.
                snmpPacketsStatistics.OnOk(now - inner.Send, replyInfo.MessageSize);
                }
            return result;
            }
        public bool HandleTimeout(TimeTicks_Values currentTimeTick)
            {
            var result = inner.HandleTimeout(currentTimeTick);
            // Counts a timeout only when the inner entry actually expired on this call, so
            // repeated scans before expiry record nothing.
            if(result == true)
                {
                logger.LogTrace("Timeout for {messageid}", MessageId);
                snmpPacketsStatistics.OnTimeout();
                }
            return result;
            }
        /// <summary>
        /// This overload forwards without touching the statistics, unlike the tick-based one.
        /// </summary>
        public void HandleTimeout() => inner.HandleTimeout();
        }
    }

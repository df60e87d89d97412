/*
 * Represents one outstanding request to an agent, keyed by message id with its send tick, whose
 * outcome surfaces through TheTask. Replies and timeouts are fed in through Handle and the two
 * HandleTimeout overloads.
 */
using TalraTra.Snmp.Definition;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;

internal interface IPendingRequestForAgent
{
    MessageId_Values MessageId { get; }
    TimeTicks_Values Send { get; }

    bool Handle(IReplyInfo replyInfo);
    bool HandleTimeout(TimeTicks_Values currentTimeTick);
    void HandleTimeout();
    Task<SendAndReceiveResult> TheTask { get; }

    public interface IFactory
    {
        /// <summary>
        /// Builds a pending request from its timeout, user registry and message id.
        /// </summary>
        IPendingRequestForAgent Create(
            ISnmpTimeout timeout,
            IUserRegistry userRegistry,
            MessageId_Values messageId);
    }
}

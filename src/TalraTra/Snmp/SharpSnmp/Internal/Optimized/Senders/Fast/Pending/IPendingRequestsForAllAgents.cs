/*
 * Holds pending requests across every agent address. Add or TryAdd registers a request and returns
 * its UDP request with the task for its result. Handle routes a reply and reports a
 * HandleResult_Values outcome. CheckTimeout returns a set of addresses, and RemoveAllAsTimeout
 * ends every pending entry as a timeout.
 */
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;

internal interface IPendingRequestsForAllAgents
{
    Task<HandleResult_Values> Handle(IReplyInfo replyInfo, CancellationToken ct);

    Task<AddResult> TryAdd(IAddParm parm, CancellationToken ct);
    Task<AddResult> Add(IAddParm parm, CancellationToken ct);

    Task<IEnumerable<SnmpAddress>> CheckTimeout(CancellationToken ct);

    void RemoveAllAsTimeout();

    public interface IFactory
    {
        IPendingRequestsForAllAgents Create();
    }

    /// <summary>
    /// Pairs the UDP request to send with the task that will carry its result.
    /// </summary>
    public record AddResult(UdpRequest UdpRequest, Task<SendAndReceiveResult> Task);

    public interface IAddParm
    {
        SnmpAddress Address { get; }
        ISnmpTimeout Timeout { get; }
        IUserRegistry UserRegistry { get; }
        MessageId_Values MessageId { get; }
        /// <summary>
        /// Produces the UDP request that AddResult hands back to the caller.
        /// </summary>
        UdpRequest GetUdpRequest();
    }
}

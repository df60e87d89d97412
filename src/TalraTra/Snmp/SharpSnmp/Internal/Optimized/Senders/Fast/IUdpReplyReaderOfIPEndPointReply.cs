/*
 * Contract that exposes received UDP replies as a cancellable async stream.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

public interface IUdpReplyReader
{
    IAsyncEnumerable<UdpReply> ReadAllAsync(CancellationToken ct);
}

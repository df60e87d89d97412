/*
 * Consumer end for UDP replies, exposed as an async sequence that observes a cancellation token.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;

internal interface IUdpReplyReader
{
    IAsyncEnumerable<UdpReply> ReadAllAsync(CancellationToken ct);
}

/*
 * Consumer end for UDP requests, exposed as an async sequence that observes a cancellation token.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;

internal interface IUdpRequestReader
{
    IAsyncEnumerable<UdpRequest> ReadAllAsync(CancellationToken ct);
}

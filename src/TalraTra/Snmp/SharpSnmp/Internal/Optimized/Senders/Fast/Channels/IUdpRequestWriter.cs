/*
 * Producer end that writes one UDP request at a time, asynchronously and cancellably.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;

internal interface IUdpRequestWriter
{
    ValueTask WriteAsync(UdpRequest request, CancellationToken ct);
}

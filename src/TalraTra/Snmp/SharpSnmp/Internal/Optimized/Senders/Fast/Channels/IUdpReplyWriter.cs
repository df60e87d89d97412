/*
 * Producer end that writes one UDP reply at a time, asynchronously and cancellably.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;

internal interface IUdpReplyWriter
{
    ValueTask WriteAsync(UdpReply udpReply, CancellationToken ct);
}

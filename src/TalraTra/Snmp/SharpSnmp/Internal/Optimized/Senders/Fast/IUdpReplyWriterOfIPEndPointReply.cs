/*
 * Contract for asynchronously writing one UDP reply, with cancellation support.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

public interface IUdpReplyWriter
{
    ValueTask WriteAsync(UdpReply udpReply, CancellationToken ct);
}

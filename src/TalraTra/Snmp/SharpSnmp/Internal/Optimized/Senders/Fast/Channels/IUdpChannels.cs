/*
 * Bundles reader and writer ends for UDP replies and for UDP requests; the request pair exists
 * only for IPv4.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;

internal interface IUdpChannels
{
    IUdpReplyReader ReplyReader { get; }
    IUdpReplyWriter ReplyWriter { get; }
    IUdpRequestReader RequestReader_IPv4 { get; }
    IUdpRequestWriter RequestWriter_IPv4 { get; }
}

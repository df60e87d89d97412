/*
 * Factory that yields IUdpSocketHandlers through a single parameterless Create call.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.BufferSenders;

internal interface IUdpSocketHandlersFactory
{
    IUdpSocketHandlers Create();
}

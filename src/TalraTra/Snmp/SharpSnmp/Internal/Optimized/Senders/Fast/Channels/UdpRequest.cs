/*
 * Immutable value pairing a read-only byte buffer with a remote SnmpEndPoint.
 */
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;

internal record struct UdpRequest(
    ReadOnlyMemory<byte> Buffer,
    SnmpEndPoint RemoteEndPoint);

/*
 * Immutable value pairing a read-only byte buffer with an SnmpAddress.
 */
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;

internal record struct UdpReply(
    ReadOnlyMemory<byte> Buffer,
    SnmpAddress SnmpAddress);

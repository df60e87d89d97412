/*
 * Pairs a UDP payload with an ISnmpEndPoint instead of an IPEndPoint.
 */
using System;
using TalraTra.Snmp.Definition;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

/// <summary>
/// Generated equality also depends on how ISnmpEndPoint implements Equals.
/// </summary>
public record struct UdpRequest(ReadOnlyMemory<byte> Buffer, ISnmpEndPoint RemoteEndPoint);

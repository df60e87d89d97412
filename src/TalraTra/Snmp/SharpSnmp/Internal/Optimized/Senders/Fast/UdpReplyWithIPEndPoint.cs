/*
 * Pairs one UDP payload with the remote IP endpoint.
 */
using System;
using System.Net;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

/// <summary>
/// Value equality compares Buffer's memory region, not its bytes.
/// </summary>
public record struct UdpReply(ReadOnlyMemory<byte> Buffer, IPEndPoint RemoteEndPoint);

/*
 * Parses a received byte buffer into an SNMP message, with the user registry available to look up
 * per-user privacy.
 */
using Lextm.SharpSnmpLib.Messaging;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

internal interface IMessageParser
{
    ISnmpMessage ParseMessage(ReadOnlyMemory<byte> buffer, IUserRegistry userRegistry);
}

/*
 * Describes a received reply by its source address and size, and parses it against a user registry
 * and an expected message id.
 */
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;

internal interface IReplyInfo
{
    SnmpAddress Address { get; }

    SendAndReceiveResult Parse(IUserRegistry userRegistry, MessageId_Values messageId);

    long MessageSize { get; }
}

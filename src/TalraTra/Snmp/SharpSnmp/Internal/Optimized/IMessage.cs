/*
 * Wraps a library SNMP message together with its serialized bytes, length, message id and user
 * registry.
 */
using Lextm.SharpSnmpLib.Messaging;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

internal interface IMessage
{
    byte[] ToBytes();

    int Length { get; }

    int MessageId();

    IUserRegistry UserRegistry { get; }

    ISnmpMessage TheSnmpMessage { get; }
}

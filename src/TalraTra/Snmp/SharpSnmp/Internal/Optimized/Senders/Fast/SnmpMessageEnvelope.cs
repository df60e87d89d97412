/*
 * Pairs a SharpSnmpLib message with its message id value.
 */
using Lextm.SharpSnmpLib.Messaging;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

internal record struct SnmpMessageEnvelope
    (
    ISnmpMessage SnmpMessage,
    MessageId_Values MessageId
    );

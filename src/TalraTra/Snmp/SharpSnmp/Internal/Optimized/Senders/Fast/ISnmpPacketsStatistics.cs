/*
 * Receives counting events over a packet's life. These are: pending with its size, answered with
 * latency and size, timed out, unmatched by address or by message id, and answered only after
 * timing out.
 */
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

internal interface ISnmpPacketsStatistics
{
    void OnPending(long messageSize);
    void OnOk(TimeTicks_Values latency, long messageSize);
    void OnTimeout();
    void OnPacketWithoutCorrespondingAddress();
    void OnPacketWithoutCorrespondingMessageId();
    void OnOkAfterTimeout(TimeTicks_Values latency, SnmpAddress snmpAddress);
}

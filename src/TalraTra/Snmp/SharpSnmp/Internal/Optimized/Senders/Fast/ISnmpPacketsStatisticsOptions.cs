/*
 * Contract with one switch for detailed ok-after-timeout latency statistics.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

public interface ISnmpPacketsStatisticsOptions
{
    void UseOkAfterTimeoutLatencyDetailed(Boolean value);
}

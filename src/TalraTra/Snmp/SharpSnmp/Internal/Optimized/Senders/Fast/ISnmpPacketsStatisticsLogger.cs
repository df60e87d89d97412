/*
 * Contract that returns packet statistics as a list of text lines.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

public interface ISnmpPacketsStatisticsLogger
{
    List<String> LogStatistics();
}

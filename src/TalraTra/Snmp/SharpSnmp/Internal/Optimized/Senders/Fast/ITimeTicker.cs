/*
 * Supplies the current time as TimeTicks_Values, the form pending requests use for send ticks and
 * timeout checks.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

internal interface ITimeTicker
{
    TimeTicks_Values CurrentTimeTicks { get; }
}

/*
 * Supplies the current tick from Environment.TickCount64, in milliseconds.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;
internal class TimeTicker : ITimeTicker
    {
    public TimeTicks_Values CurrentTimeTicks => Environment.TickCount64;
    }

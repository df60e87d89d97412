/*
 * Compares two OID snapshots: one checks, with OidValue equality and set semantics, whether either
 * holds a value the other lacks; the other lists this snapshot's keys that are absent from the
 * target.
 */
using System.Linq;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.PrinterOids;

public static class PrinterOidExtensionMethods
{
    public static bool HasDifferentOidValues(this PrinterOid me, PrinterOid target)
    {
        return me.Values.Except(target.Values).Any() || target.Values.Except(me.Values).Any();
    }

    public static string[] GetMissingOid(this PrinterOid me, PrinterOid target)
    {
        return me.Values.Where(x => !target.Values.Any(value => value.Key == x.Key)).Select(x => x.Key).ToArray();
    }
}

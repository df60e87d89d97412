using SyriVik.Snmp;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;

namespace TalraTra.Client.Modules.Snmp;

/// <summary>
/// The forms of get and walk the agent's SNMP code calls: the variable read, or nothing when the
/// printer answers with an error or not at all.
/// </summary>
public static class SnmpLibServiceExtensions
{
    public static async Task<ISnmpVariable?> Get(this ISnmpLibService snmpLib, ICommonParm common, SnmpOid oid, CancellationToken ct)
        => await snmpLib.Get(new ISnmpLibService.GetParm(common, oid), ct).ConfigureAwait(false) is IGetResultOk ok ? ok.Variable : null;

    /// <summary>
    /// A failed walk gives the variables read before the failure (none unless the walk options keep them).
    /// </summary>
    public static async Task<IList<ISnmpVariable>> Walk(this ISnmpLibService snmpLib, ICommonParm common, SnmpOid oid, SnmpWalkOptions walkOptions, CancellationToken ct)
        => await snmpLib.Walk(new ISnmpLibService.WalkParm(common, oid, walkOptions), ct).ConfigureAwait(false) is IWalkResultOk ok
            ? ok.Variables
            : Array.Empty<ISnmpVariable>();

    public static async Task<ISnmpVariable?> GetOidValueNoThrow(this ISnmpLibService snmpLib, SnmpOid oid, ICommonParm common, CancellationToken ct)
    {
        try
        {
            return await snmpLib.Get(common, oid, ct).ConfigureAwait(false);
        }
        catch (Exception) when (!ct.IsCancellationRequested)
        {
            return null;
        }
    }

    public static async Task<IList<ISnmpVariable>> WalkOidValueNoThrow(this ISnmpLibService snmpLib, SnmpOid oid, ICommonParm common, SnmpWalkOptions walkOptions, CancellationToken ct)
    {
        try
        {
            return await snmpLib.Walk(common, oid, walkOptions, ct).ConfigureAwait(false);
        }
        catch (Exception) when (!ct.IsCancellationRequested)
        {
            return Array.Empty<ISnmpVariable>();
        }
    }
}

/*
 * Runs an SNMP walk from ISnmpLibService walk parameters and returns the walk result
 * asynchronously.
 */
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

internal interface ISnmpLibWalkServiceInternal
{
    Task<IWalkResult> InternalWalk(ISnmpLibService.WalkParm parm, CancellationToken ct);
}

/*
 * Combines the get and walk entry points with the same signatures as the separate get and walk
 * internal interfaces, without inheriting from either.
 */
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

internal interface ISnmpLibServiceInternal
{
    Task<IGetResult> InternalGet(ISnmpLibService.GetParm parm, CancellationToken ct);

    Task<IWalkResult> InternalWalk(ISnmpLibService.WalkParm parm, CancellationToken ct);
}

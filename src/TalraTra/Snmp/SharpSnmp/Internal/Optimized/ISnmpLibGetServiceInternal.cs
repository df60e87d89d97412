/*
 * Performs one SNMP get from ISnmpLibService get parameters and returns the get result
 * asynchronously.
 */
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

internal interface ISnmpLibGetServiceInternal
{
    Task<IGetResult> InternalGet(ISnmpLibService.GetParm parm, CancellationToken ct);
}

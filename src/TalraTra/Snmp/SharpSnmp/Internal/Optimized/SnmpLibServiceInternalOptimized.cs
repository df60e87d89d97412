/*
 * Implements ISnmpLibServiceInternal by forwarding Get calls to the get service and Walk calls to
 * the walk service, adding no logic of its own. Parameters and the cancellation token pass through
 * unchanged, and each method returns the delegate's task without awaiting it.
 */
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized
{
    internal sealed class SnmpLibServiceInternalOptimized : ISnmpLibServiceInternal
    {
        private readonly ISnmpLibGetServiceInternal snmpLibGetServiceInternal;
        private readonly ISnmpLibWalkServiceInternal snmpLibWalkServiceInternal;

        public SnmpLibServiceInternalOptimized(
            ISnmpLibGetServiceInternal snmpLibGetServiceInternal,
            ISnmpLibWalkServiceInternal snmpLibWalkServiceInternal)
        {
            this.snmpLibGetServiceInternal = snmpLibGetServiceInternal;
            this.snmpLibWalkServiceInternal = snmpLibWalkServiceInternal;
        }

        public Task<IGetResult> InternalGet(ISnmpLibService.GetParm parm, CancellationToken ct)
        {
            return snmpLibGetServiceInternal.InternalGet(parm, ct);
        }

        /// <summary>
        /// Walks are handled by a separate service from Gets; only the injected instances decide
        /// how either is done.
        /// </summary>
        public Task<IWalkResult> InternalWalk(ISnmpLibService.WalkParm parm, CancellationToken ct)
        {
            return snmpLibWalkServiceInternal.InternalWalk(parm, ct);
        }
    }
}

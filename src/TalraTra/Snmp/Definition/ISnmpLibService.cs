/*
 * Declares SNMP get and walk operations with their parameter records, and a default online check
 * built on Get alone. IsPrinterOnline sends a sequential Get per OID until one succeeds.
 */
using TalraTra.Snmp.Definition.OperationResult;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Snmp.Definition
{
    public interface ISnmpLibService
    {
        public record GetParm(ICommonParm Common, SnmpOid Oid);

        public record WalkParm(ICommonParm Common,
                               SnmpOid Oid,
                               SnmpWalkOptions WalkOptions)
        {
            /// <summary>
            /// Summarizes the target and settings on one line, taking the timeout chosen for walks.
            /// </summary>
            public string LogLine =>
                $"{Common.EndPoint.Address.ToStringValue()}, {Oid}, {Common.ProtocolSettings.VersionName}, {Common.EndPoint.Port.Value}, {Common.ProtocolSettings.ErrorName}, {Common.SendToOptions.For(OptionsSelector.Walk).Timeout}";
        }

        public record IsPrinterOnlineParm(ICommonParm Common,
                                          IEnumerable<SnmpOid> Oids);

        public Task<IGetResult> Get(GetParm parm, CancellationToken ct);

        public Task<IWalkResult> Walk(WalkParm parm, CancellationToken ct);

        public async Task<bool> IsPrinterOnline(IsPrinterOnlineParm parm, CancellationToken ct)
        {
            // An empty OID list gives false without sending anything.
            if (!parm.Oids.Any()) return false;

            foreach (var oid in parm.Oids)
            {
                var getParm = new GetParm(parm.Common, oid);
                var result = await Get(getParm, ct);
                // The first OK result ends the loop, so with three OIDs where the second succeeds,
                // only two Gets run.
                if (GetResultHandler.IsOk(result)) return true;
            }

            return false;
        }
    }
}

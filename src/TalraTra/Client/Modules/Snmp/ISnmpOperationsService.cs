/*
 * SNMP get and walk calls, each in a single-OID form and a ByPrinterConfiguration form that adds
 * detection OIDs and a root OID; walks also take SnmpWalkOptions, and all four return OidValue[].
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.Snmp;

public interface ISnmpOperationsService
{
    Task<OidValue[]> GetByPrinterConfiguration(ICommonParm common, IEnumerable<SnmpOid> detectionOids, SnmpOid rootOid, CancellationToken ct);

    Task<OidValue[]> Get(ICommonParm common, SnmpOid oid, CancellationToken ct);

    Task<OidValue[]> WalkByPrinterConfiguration(ICommonParm common, IEnumerable<SnmpOid> detectionOids, SnmpOid rootOid, SnmpWalkOptions walkOptions, CancellationToken ct);

    Task<OidValue[]> Walk(ICommonParm common, SnmpOid oid, SnmpWalkOptions walkOptions, CancellationToken ct);
}

/*
 * Builds the SendAndReceiveParm for each kind of socket request. Each builder takes the same
 * inputs as the matching IOptimizedSocket method, minus the cancellation token. Every v3 builder
 * here takes a report message, so this factory has no counterpart to the socket's report-less v3
 * overloads.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using TalraTra.Snmp.Definition;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

internal interface ISendAndReceiveParmFactory
{
    SendAndReceiveParm GetV1V2(IOptimizedSocket.IGetParmV1V2 parm);

    SendAndReceiveParm GetV3(IOptimizedSocket.IGetParmV3 parm, ISnmpMessage report);

    SendAndReceiveParm GetNextV3(IOptimizedSocket.IGetParmV3 parm, ISnmpMessage report);

    SendAndReceiveParm GetNextV1V2(IEndPointAndOptions endPointAndOptions, OctetString community, Variable nextOid,
        VersionCode versionCode);

    SendAndReceiveParm GetBulkV2(IEndPointAndOptions endPointAndOptions, OctetString community, Variable nextOid,
        int maxRepetitions);

    SendAndReceiveParm GetBulkV3(IEndPointAndOptions endPointAndOptions, Variable nextOid, int maxRepetitions,
        IProtocolSettingsV3 protocolSettingsV3, ISnmpMessage report);

    /// <summary>
    /// Needs only the endpoint and an SNMP type, with no credentials, OID or report.
    /// </summary>
    SendAndReceiveParm GetReport(IEndPointAndOptions endPointAndOptions, SnmpType snmpType);
}

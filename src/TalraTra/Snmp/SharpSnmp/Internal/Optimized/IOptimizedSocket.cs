/*
 * Declares the asynchronous SNMP requests a socket offers (report, get, get-next and get-bulk for
 * v1/v2 and v3) and the parameter types for get requests. GetReport returns a report message
 * wrapped in an envelope. The v3 get and get-next calls come in two overloads, one of which also
 * takes a report message. GetBulkV3 takes a report and returns a report alongside its result as a
 * tuple.
 */
using System.Text;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using SyriVik.Snmp;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

internal interface IOptimizedSocket
{
    ValueTask<IReportMessageEnvelope> GetReport(IEndPointAndOptions endPointAndOptions, SnmpType snmpType, CancellationToken ct);
    ValueTask<ISnmpMessage> GetV1V2(IGetParmV1V2 parm, CancellationToken ct);
    ValueTask<ISnmpMessage> GetV3(IGetParmV3 parm, ISnmpMessage report, CancellationToken ct);
    ValueTask<ISnmpMessage> GetV3(IGetParmV3 parm, CancellationToken ct);
    ValueTask<ISnmpMessage> GetNextV3(IGetParmV3 parm, ISnmpMessage report, CancellationToken ct);
    ValueTask<ISnmpMessage> GetNextV3(IGetParmV3 parm, CancellationToken ct);
    /// <summary>
    /// The version code is passed in, so this one method serves both v1 and v2 get-next, with the
    /// next OID carried as a library Variable.
    /// </summary>
    ValueTask<ISnmpMessage> GetNextV1V2(IEndPointAndOptions endPointAndOptions, OctetString community, Variable nextOid, VersionCode versionCode, CancellationToken ct);
    ValueTask<ISnmpMessage> GetBulkV2(IEndPointAndOptions endPointAndOptions, OctetString community, Variable nextOid, int maxRepetitions, CancellationToken ct);
    /// <summary>
    /// maxRepetitions is the get-bulk repetition count; a report goes in and a report comes back
    /// with the result.
    /// </summary>
    ValueTask<(ISnmpMessage theResult, ISnmpMessage theReport)> GetBulkV3(IEndPointAndOptions endPointAndOptions, Variable nextOid, int maxRepetitions, IProtocolSettingsV3 protocolSettingsV3, ISnmpMessage report, CancellationToken ct);

    /// <summary>
    /// Value-type get parameters for v1/v2. EndPoint and SendToOptions are not stored: they read
    /// through to EndPointAndOptions on each access.
    /// </summary>
    public record struct GetParmV1V2(
        IEndPointAndOptions EndPointAndOptions,
        SnmpOid Oid,
        IProtocolSettingsV1V2 SettingsV1V2,
        Encoding Encoding) : IGetParmV1V2
    {
        public SnmpEndPoint EndPoint => EndPointAndOptions.EndPoint;

        public ISnmpSendToOptions SendToOptions => EndPointAndOptions.SendToOptions;
    }

    /// <summary>
    /// Sealed reference-type record for v3 get parameters. Like the v1/v2 struct, it derives
    /// EndPoint and SendToOptions from EndPointAndOptions.
    /// </summary>
    public sealed record GetParmV3(
        IEndPointAndOptions EndPointAndOptions,
        SnmpOid Oid,
        IProtocolSettingsV3 SettingsV3,
        Encoding Encoding) : IGetParmV3
    {
        public SnmpEndPoint EndPoint => EndPointAndOptions.EndPoint;

        public ISnmpSendToOptions SendToOptions => EndPointAndOptions.SendToOptions;
    }

    public interface IGetParmV1V2
    {
        IEndPointAndOptions EndPointAndOptions { get; }
        SnmpOid Oid { get; }
        IProtocolSettingsV1V2 SettingsV1V2 { get; }
        Encoding Encoding { get; }
    }

    public interface IGetParmV3
    {
        IEndPointAndOptions EndPointAndOptions { get; }
        SnmpOid Oid { get; }
        IProtocolSettingsV3 SettingsV3 { get; }
        Encoding Encoding { get; }
        /// <summary>
        /// Unlike IGetParmV1V2, the v3 contract requires these two shortcuts into
        /// EndPointAndOptions.
        /// </summary>
        SnmpEndPoint EndPoint { get; }
        ISnmpSendToOptions SendToOptions { get; }
    }
}

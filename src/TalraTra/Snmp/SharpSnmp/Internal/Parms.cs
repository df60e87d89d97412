/*
 * Immutable records bundle the arguments for SNMP requests: an endpoint-and-options pair plus, in
 * four of the five, an OID, protocol settings and a text encoding. The settings type (V1/V2 or V3)
 * fixes the protocol version. Each record exposes EndPoint and SendToOptions as computed shortcuts
 * into EndPointAndOptions rather than stored copies.
 */
using TalraTra.Snmp.Definition;
using System.Text;

namespace TalraTra.Snmp.SharpSnmp.Internal;

/// <summary>
/// Record equality compares all four positional members, each by its own Equals.
/// </summary>
public sealed record GetParmV1V2(IEndPointAndOptions EndPointAndOptions, SnmpOid Oid, IProtocolSettingsV1V2 SettingsV1V2,
                        Encoding Encoding)
{
    public ISnmpEndPoint EndPoint => EndPointAndOptions.EndPoint;
    public ISnmpSendToOptions SendToOptions => EndPointAndOptions.SendToOptions;
}

public sealed record GetParmV3(IEndPointAndOptions EndPointAndOptions, SnmpOid Oid, IProtocolSettingsV3 SettingsV3,
                               Encoding Encoding)
{
    public ISnmpEndPoint EndPoint => EndPointAndOptions.EndPoint;
    public ISnmpSendToOptions SendToOptions => EndPointAndOptions.SendToOptions;
}

/// <summary>
/// Carries only the endpoint pair, with no OID, settings or encoding.
/// </summary>
public sealed record HasV3Parm(IEndPointAndOptions EndPointAndOptions)
{
    public ISnmpEndPoint EndPoint => EndPointAndOptions.EndPoint;
    public ISnmpSendToOptions SendToOptions => EndPointAndOptions.SendToOptions;
}

public sealed record HasV3ProtocolParm(IEndPointAndOptions EndPointAndOptions, SnmpOid Oid, IProtocolSettingsV3 SettingsV3,
                       Encoding Encoding)
{
    public ISnmpEndPoint EndPoint => EndPointAndOptions.EndPoint;
    public ISnmpSendToOptions SendToOptions => EndPointAndOptions.SendToOptions;
}

public sealed record HasV1V2ProtocolParm(IEndPointAndOptions EndPointAndOptions, SnmpOid Oid, IProtocolSettingsV1V2 SettingsV1V2,
                      Encoding Encoding)
{
    public ISnmpEndPoint EndPoint => EndPointAndOptions.EndPoint;
    public ISnmpSendToOptions SendToOptions => EndPointAndOptions.SendToOptions;
}

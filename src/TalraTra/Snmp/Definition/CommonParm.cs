using System.Net;
using System.Text;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Snmp.Definition;

/// <summary>
/// A device's SNMP address and port.
/// </summary>
public interface ISnmpEndPoint
{
    IPEndPoint EndPoint { get; }
    SnmpAddress Address { get; }
    SnmpPort Port { get; }
}

/// <summary>
/// Where a request goes and the timeouts and retries it is sent with.
/// </summary>
public interface IEndPointAndOptions
{
    SnmpEndPoint EndPoint { get; }
    ISnmpSendToOptions SendToOptions { get; }
}

public record EndPointAndOptions(SnmpEndPoint EndPoint, ISnmpSendToOptions SendToOptions) : IEndPointAndOptions;

/// <summary>
/// What every get and walk needs: endpoint and options, credentials and the text encoding.
/// </summary>
public interface ICommonParm
{
    IEndPointAndOptions EndPointAndOptions { get; }
    SnmpEndPoint EndPoint { get; }
    ISnmpSendToOptions SendToOptions { get; }
    IProtocolSettings ProtocolSettings { get; }
    Encoding Encoding { get; }
    string AsLogMessage();
}

public record CommonParm(IEndPointAndOptions EndPointAndOptions, IProtocolSettings ProtocolSettings, Encoding Encoding) : ICommonParm
{
    public SnmpEndPoint EndPoint => EndPointAndOptions.EndPoint;

    public ISnmpSendToOptions SendToOptions => EndPointAndOptions.SendToOptions;

    /// <summary>
    /// Address, port and protocol, without passwords.
    /// </summary>
    public string AsLogMessage() => $"ip: {EndPoint.Address.ToStringValue()}, port: {EndPoint.Port.Value}, protocol: {ProtocolSettings.ErrorName}";
}

using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.Printers;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.Snmp;

/// <summary>
/// What the discovery rules found for one device; Brand is empty (or null in the service-agent
/// modes) when no rule matched, Model is "MODEL NOT FOUND" when no model OID answered.
/// </summary>
public record BrandAndModel(
    string? Brand,
    string? Model,
    string? SerialNumber,
    Credential? Credential,
    Printer? LocalPrinter,
    string[] DetectionOids,
    string[]? WakeUpOids,
    string? SystemName = null,
    string? ProductNumber = null,
    string? SpecificModel = null);

/// <summary>
/// The outcome of the IP tests of one address: the SNMP protocol and credential it answered to
/// (null when it did not), the TCP ports open, and the MAC once it is known.
/// </summary>
public class IpTesterResult
{
    public IpTesterResult(string ipAddress, IProtocolSettings? protocolSettings, Credential? credential, int[] ports)
    {
        IpAddress = ipAddress;
        ProtocolSettings = protocolSettings;
        Credential = credential;
        Ports = ports;
    }

    public string IpAddress { get; }
    public string? MacAddress { get; set; }
    public IProtocolSettings? ProtocolSettings { get; }
    public Credential? Credential { get; }
    public int[] Ports { get; }
    public bool AnswersSnmp => ProtocolSettings != null;
}

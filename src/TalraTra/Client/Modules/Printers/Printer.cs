using System.Net;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.Printers.Sqlite;
using TalraTra.Client.Utilities;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Client.Modules.Printers;

/// <summary>
/// Number of scans that found changes (Full) and of scans in a row that found none (NoChange), per
/// category.
/// </summary>
public record PrinterScanIndex(
    int AttributesFull,
    int AttributesNoChange,
    int ErrorsFull,
    int ErrorsNoChange,
    int MetersFull,
    int MetersNoChange,
    int SuppliesFull,
    int SuppliesNoChange,
    int ZebraSettingsFull,
    int ZebraSettingsNoChange)
{
    public static PrinterScanIndex EMPTY = new(0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
}

/// <summary>
/// A printer of a customer configuration, as the backend registered it.
/// </summary>
public record Printer(
    PrinterId Id,
    int CustomerId,
    int CustomerConfigurationId,
    string Brand,
    string Model,
    PrinterStatus Status,
    IPrinterEnvironment Environment,
    CredentialsV2? CredentialsV2,
    CredentialsV3? CredentialsV3,
    PrinterScanIndex PrinterScanIndex) : IPrinter
{
    public const int SnmpPort = 161;

    /// <summary>
    /// The printer's own SNMP credentials under the given version name.
    /// </summary>
    public IProtocolSettings Protocol(string versionName) =>
        ProtocolSettings.Factory.Create(
            versionName,
            CredentialsV2?.Community,
            CredentialsV3?.AuthenticationPassword,
            CredentialsV3?.AuthenticationProtocol,
            CredentialsV3?.PrivacyPassword,
            CredentialsV3?.PrivacyProtocol,
            CredentialsV3?.Username,
            CredentialsV3?.ContextName);

    public IProtocolSettings Protocol() => Protocol(Environment.GetVersionName());

    /// <summary>
    /// The printer's address on the given port, the SNMP port when none is given.
    /// </summary>
    public ISnmpEndPoint GetEndPoint(int? port = null) =>
        SnmpEndPoint.Factory.Create(IPAddress.Parse(Environment.Ip), port ?? SnmpPort);

    public Credential GetCredential() => new(new CredentialId(0), CustomerId, CredentialsV2, CredentialsV3);

    public PrinterDocument ToDocument(ICipherService cipherService) => PrinterDocument.From(this, cipherService);
}

/// <summary>
/// Where and how a printer answers; the With methods return changed copies.
/// </summary>
public record PrinterEnvironment(
    string Ip,
    string MacAddress,
    string SerialNumber,
    int[] Ports,
    string HostName,
    string SystemName,
    string[] SnmpProtocols,
    bool IsOffline,
    string[] DetectionOids,
    string[] WakeUpOids,
    string ProductNumber,
    string SpecificModel,
    bool IsHPLFP) : IPrinterEnvironment
{
    public IPrinterEnvironment WithOffLine(bool isOffLine) => this with { IsOffline = isOffLine };
    public IPrinterEnvironment WithPorts(int[] ports) => this with { Ports = ports };
    public IPrinterEnvironment WithSnmpProtocols(string[] snmpProtocols) => this with { SnmpProtocols = snmpProtocols };
    public IPrinterEnvironment WithProductNumber(string productNumber) => this with { ProductNumber = productNumber };
    public IPrinterEnvironment WithIsHPLFP(bool isHPLFP) => this with { IsHPLFP = isHPLFP };

    /// <summary>
    /// The first SNMP protocol the printer answered to.
    /// </summary>
    public string GetVersionName() => SnmpProtocols.FirstOrDefault() ?? string.Empty;
}

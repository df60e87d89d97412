using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.Credentials.Sqlite;
using TalraTra.Client.Utilities;

namespace TalraTra.Client.Modules.Printers.Sqlite;

/// <summary>
/// Row of the Printers table joined with its scan index; credentials are stored encrypted and the
/// list columns as comma-separated text.
/// </summary>
public class PrinterDocument
{
    public string Id { get; set; }
    public int CustomerId { get; set; }
    public int CustomerConfigurationId { get; set; }
    public string Brand { get; set; }
    public string Model { get; set; }
    public string Status { get; set; }
    public string IpAddress { get; set; }
    public string MacAddress { get; set; }
    public string SerialNumber { get; set; }
    public string Ports { get; set; }
    public string HostName { get; set; }
    public string SystemName { get; set; }
    public string SnmpProtocols { get; set; }
    public bool IsOffline { get; set; }
    public string DetectionOids { get; set; }
    public string WakeUpOids { get; set; }
    public string ProductNumber { get; set; }
    public string SpecificModel { get; set; }
    public bool IsHPLFP { get; set; }
    public string? Community { get; set; }
    public string? Username { get; set; }
    public string? ContextName { get; set; }
    public string? AuthenticationProtocol { get; set; }
    public string? AuthenticationPassword { get; set; }
    public string? PrivacyProtocol { get; set; }
    public string? PrivacyPassword { get; set; }
    public int AttributesFull { get; set; }
    public int AttributesNoChange { get; set; }
    public int ErrorsFull { get; set; }
    public int ErrorsNoChange { get; set; }
    public int MetersFull { get; set; }
    public int MetersNoChange { get; set; }
    public int SuppliesFull { get; set; }
    public int SuppliesNoChange { get; set; }
    public int ZebraSettingsFull { get; set; }
    public int ZebraSettingsNoChange { get; set; }

    public static PrinterDocument From(Printer printer, ICipherService cipherService)
    {
        var credential = new Credential(new CredentialId(0), printer.CustomerId, printer.CredentialsV2, printer.CredentialsV3)
            .ToDocument(cipherService);
        var environment = printer.Environment;
        return new PrinterDocument
        {
            Id = printer.Id.Value,
            CustomerId = printer.CustomerId,
            CustomerConfigurationId = printer.CustomerConfigurationId,
            Brand = printer.Brand,
            Model = printer.Model,
            Status = printer.Status.ToString(),
            IpAddress = environment.Ip,
            MacAddress = environment.MacAddress,
            SerialNumber = environment.SerialNumber,
            Ports = string.Join(',', environment.Ports ?? Array.Empty<int>()),
            HostName = environment.HostName,
            SystemName = environment.SystemName,
            SnmpProtocols = string.Join(',', environment.SnmpProtocols ?? Array.Empty<string>()),
            IsOffline = environment.IsOffline,
            DetectionOids = string.Join(',', environment.DetectionOids ?? Array.Empty<string>()),
            WakeUpOids = string.Join(',', environment.WakeUpOids ?? Array.Empty<string>()),
            ProductNumber = environment.ProductNumber,
            SpecificModel = environment.SpecificModel,
            IsHPLFP = environment.IsHPLFP,
            Community = credential.Community,
            Username = credential.Username,
            ContextName = credential.ContextName,
            AuthenticationProtocol = credential.AuthenticationProtocol,
            AuthenticationPassword = credential.AuthenticationPassword,
            PrivacyProtocol = credential.PrivacyProtocol,
            PrivacyPassword = credential.PrivacyPassword
        };
    }

    public Printer ToResource(ICipherService cipherService)
    {
        var credential = new CredentialDocument
        {
            CustomerId = CustomerId,
            Community = Community,
            Username = Username,
            ContextName = ContextName,
            AuthenticationProtocol = AuthenticationProtocol,
            AuthenticationPassword = AuthenticationPassword,
            PrivacyProtocol = PrivacyProtocol,
            PrivacyPassword = PrivacyPassword
        }.ToResource(cipherService);

        static string[] Split(string value) =>
            string.IsNullOrEmpty(value) ? Array.Empty<string>() : value.Split(',');

        return new Printer(
            new PrinterId(Id),
            CustomerId,
            CustomerConfigurationId,
            Brand,
            Model,
            Enum.Parse<PrinterStatus>(Status),
            new PrinterEnvironment(IpAddress, MacAddress, SerialNumber, Split(Ports).Select(int.Parse).ToArray(),
                HostName, SystemName, Split(SnmpProtocols), IsOffline, Split(DetectionOids), Split(WakeUpOids),
                ProductNumber, SpecificModel, IsHPLFP),
            credential.CredentialsV2,
            credential.CredentialsV3,
            new PrinterScanIndex(AttributesFull, AttributesNoChange, ErrorsFull, ErrorsNoChange, MetersFull,
                MetersNoChange, SuppliesFull, SuppliesNoChange, ZebraSettingsFull, ZebraSettingsNoChange));
    }
}

/*
 * Async calls from the client to its backend: registering the customer and environment, pinging
 * and health checks, fetching OID registries, customer configurations, discovery rules, overrides,
 * exclusions and MQTT settings, uploading scan results and files, and reporting the state of
 * remote commands, tunnels, discovery runs and operations. Every member returns a Task and takes a
 * CancellationToken, and most also take the CustomerInfo that the call is made for.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Server.DTO.Protos;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Environment;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.Snmp;
using TalraTra.Client.Modules.Mqtt;
using CustomerConfiguration = TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations.CustomerConfiguration;
using CustomerExclusion = TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules.CustomerExclusion;
using CustomerOverride = TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules.CustomerOverride;

namespace TalraTra.Client.Modules.GrpcClient;

public interface IGrpcProxy
{
    Task<RegistrationResponse> RegisterCustomer(RegistrationInfo info, CancellationToken ct);

    /// <summary>
    /// Takes three status strings and the storedCredentials integers, with no CustomerInfo, and
    /// returns a string array.
    /// </summary>
    Task<string[]> GetPing(
        string jamcStatus,
        string upStatus,
        string mqttStatus,
        int[] storedCredentials,
        CancellationToken ct
    );

    /// <summary>
    /// Takes the same brand, model, oidTableVersion and customer as GetZebraSettings and returns
    /// the same OidRegistry[] type; only the method called differs.
    /// </summary>
    Task<OidRegistry[]> GetRemoteOidRegistry(
        string brand,
        string model,
        string oidTableVersion,
        CustomerInfo customerInfo,
        CancellationToken ct
    );

    Task<OidRegistry[]> GetZebraSettings(
        string brand,
        string model,
        string oidTableVersion,
        CustomerInfo customerInfo,
        CancellationToken ct
    );

    /// <summary>
    /// The envelope's compile-time type picks one of three Upload overloads. Only this one takes
    /// oidTableVersion, and the results differ: bool here and for HPLFPEnvelope, and Printer for
    /// RegisterPrinterInfoEnvelope.
    /// </summary>
    Task<bool> Upload(
        ChangedOidValuesEnvelope envelope,
        CustomerInfo customerInfo,
        string oidTableVersion,
        CancellationToken ct
    );

    Task<Printer> Upload(
        RegisterPrinterInfoEnvelope envelope,
        CustomerInfo customerInfo,
        CancellationToken ct
    );
    Task<bool> Upload(
        HPLFPEnvelope envelope,
        CustomerInfo customerInfo,
        CancellationToken ct
    );

    Task<CustomerConfiguration[]> GetCustomerConfigurations(
        CustomerInfo customerInfo,
        CancellationToken ct
    );

    Task RegisterEnvironmentInfo(
        EnvironmentInfo environmentInfo,
        CustomerInfo customerInfo,
        bool upsertOnlyBinaryVersion,
        CancellationToken ct
    );

    Task PostEndPointsInfo(EndPointsInfo endpointsInfo, CancellationToken ct);

    Task<DiscoveryRulesConfiguration> GetDiscoveryRules(CustomerInfo customerInfo, CancellationToken ct);

    Task<CustomerOverride[]> GetOverrides(CustomerInfo customerInfo, CancellationToken ct);

    Task<CustomerExclusion[]> GetExclusions(CustomerInfo customerInfo, CancellationToken ct);

    Task SendWalk(string deviceId, string zipName, CustomerInfo customer, CancellationToken ct);

    Task SendLogs(string zipName, CustomerInfo customer, bool useStream, CancellationToken ct);

    Task<String> DcaCommand(string commandName, DateTime dateRequest, CustomerInfo customer, CancellationToken ct);

    Task<string> JamcCommand(string commandName, DateTime dateRequest, String sdsStack, CustomerInfo customer, CancellationToken ct);

    Task<String> UpCommand(string commandName, DateTime dateRequest, CustomerInfo customer, CancellationToken ct);

    /// <summary>
    /// Returns an unnamed tuple, so callers read the two strings as Item1 and Item2 or deconstruct
    /// them by position.
    /// </summary>
    Task<(String, String)> UpRegistrationCommand(String commandName, DateTime dateRequest, CustomerInfo customer, CancellationToken ct);

    Task<bool> UpdateJamcRegistration(CustomerInfo customer, int connectorId, string apiKey, string version, CancellationToken ct);

    /// <summary>
    /// alternativeBackendUrl is optional and defaults to null, so it comes after the token, and
    /// callers that omit it pass only ct.
    /// </summary>
    Task<string> Health(CancellationToken ct, string alternativeBackendUrl = null);

    Task<MqttConfiguration> GetRemoteMqttConfiguration(CancellationToken ct);

    Task PostPaperCutData(string filename, CustomerInfo customer, CancellationToken ct);

    /// <summary>
    /// statusDetails and error are optional and come after the token, so a plain status update
    /// needs only commandId, status and ct.
    /// </summary>
    Task UpdateRemoteCommand(string commandId, CommandStatus status, CancellationToken ct, string statusDetails = "", string error = "");

    Task SshTunnelSetInError(string commandId, string sessionId, string error, CancellationToken ct);

    Task SshTunnelSetAsOpen(string commandId, string sessionId, int printerPort, Uri printerRedirectUri, CancellationToken ct);

    Task SendPing(string fileid, string filename, CustomerInfo customer, CancellationToken ct);

    Task NotifyEndOfDiscovery(int customerConfigurationId, CustomerInfo customer, DateTime startAt, DateTime endAt, int numberOfDevices, CancellationToken ct);

    /// <summary>
    /// Identifies the operation by Guid and reports an OperationStatus plus statusCode and
    /// statusDetails as strings.
    /// </summary>
    Task UpdateOperation(
      Guid operationId,
      OperationStatus operationStatus,
      string statusCode,
      string statusDetails,
      CancellationToken ct
    );
}

/*
 * Backend calls that return a response message, each taking gRPC CallOptions. IGrpcClient joins
 * this interface with the command interface and with disposal.
 */
using Grpc.Core;
using TalraTra.Server.DTO.Protos;
using static TalraTra.Server.DTO.Protos.Dca;

namespace TalraTra.Client.Modules.GrpcClient;

public interface IGrpcClientQuery
{
    /// <summary>
    /// The return type is written with its namespace, while every other response type here is named
    /// without one.
    /// </summary>
    Task<Server.DTO.Protos.RegistrationResponse> PostRegistrationAsync(RegistrationRequest request, CallOptions options);
    Task<DiscoveryRulesResponse> GetDiscoveryRulesAsync(DiscoveryRulesRequest request, CallOptions options);
    /// <summary>
    /// The overrides, exclusions and configurations queries send no request message, only call
    /// options.
    /// </summary>
    Task<CustomerOverridesResponse> GetCustomerOverridesAsync(CallOptions options);
    Task<CustomerExclusionsResponse> GetCustomerExclusionsAsync(CallOptions options);
    Task<CustomerConfigurationResponse> GetCustomerConfigurationsAsync(CallOptions options);
    Task<PingResponse> GetPingAsync(PingRequest request, CallOptions options);
    Task<OidTableResponse> GetOidTableAsync(OidTableRequest request, CallOptions options);
    /// <summary>
    /// Uses the same request and response types as GetOidTableAsync.
    /// </summary>
    Task<OidTableResponse> GetZebraSettingsAsync(OidTableRequest request, CallOptions options);
    Task<PrinterResponse> PostDiscoveredPrinterAsync(PostDiscoveredPrinterRequest request, CallOptions options);
    Task<DcaCommandResponse> DcaCommandAsync(DcaCommandRequest request, CallOptions options);
    Task<JamcCommandResponse> JamcCommandAsync(JamcCommandRequest request, CallOptions options);
    Task<UpCommandResponse> UpCommandAsync(UpCommandRequest request, CallOptions options);
    Task<UpRegistrationCommandResponse> UpRegistrationCommandAsync(UpRegistrationCommandRequest request, CallOptions options);
    Task<UpdateJamcRegistrationResponse> UpdateJamcRegistrationAsync(UpdateJamcRegistrationRequest request, CallOptions options);
    /// <summary>
    /// HealthAsync takes a VoidRequest, an explicit request message for a call that passes no data.
    /// </summary>
    Task<HealthResponse> HealthAsync(VoidRequest request, CallOptions options);
    Task<MqttConfigurationResponse> GetRemoteMqttConfigurationAsync(MqttConfigurationRequest request, CallOptions options);
}

/// <summary>
/// Both sides of the backend client, disposed with the channel it holds.
/// </summary>
public interface IGrpcClient : IGrpcClientCommand, IGrpcClientQuery, IDisposable
{
}

/*
 * Fire-and-forget backend calls. Each method takes the request message and gRPC CallOptions.
 */
using Grpc.Core;
using TalraTra.Server.DTO.Protos;
using static TalraTra.Server.DTO.Protos.Dca;

namespace TalraTra.Client.Modules.GrpcClient;

public interface IGrpcClientCommand
{
    /// <summary>
    /// CallOptions carries the per-call headers, deadline and cancellation token.
    /// </summary>
    Task PostEnvironmentDataAsync(PostEnvironmentDataRequest request, CallOptions options);
    Task PostCheckEndpointsAsync(CheckEndpointsRequest request, CallOptions options);
    Task PostPrinterDataAsync(PrinterDataRequest request, CallOptions options);
    Task PostHPLFPDataAsync(HPLFPDataRequest request, CallOptions options);
    Task PostWalkAsync(PostWalkRequest request, CallOptions options);
    Task PostLogsAsync(PostLogsRequest request, CallOptions options);
    Task PostPaperCutDataAsync(PostPaperCutDataRequest request, CallOptions options);
    Task UpdateRemoteCommandAsync(UpdateRemoteCommandRequest request, CallOptions options);
    Task SshTunnelSetInErrorAsync(SshTunnelSetInErrorRequest request, CallOptions options);
    Task SshTunnelSetAsOpenAsync(SshTunnelSetAsOpenRequest request, CallOptions options);
    Task SendPingAsync(SendPingRequest request, CallOptions options);
    Task NotifyEndOfDiscoveryAsync(NotifyEndOfDiscoveryRequest request, CallOptions options);
    Task UpdateOperationAsync(UpdateOperationRequest request, CallOptions options);
    /// <summary>
    /// Unlike the other methods, this one takes a list of chunk requests and has no Async suffix.
    /// </summary>
    Task UploadLogs(IList<UploadLogsRequest> chunks, CallOptions options);
}

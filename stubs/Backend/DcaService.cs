// Stand-in for the backend: the Dca service. Reading RPCs answer from the data files, posting
// RPCs are appended to the post log, GetPing hands out the queued remote commands.
using Google.Protobuf;
using Grpc.Core;
using TalraTra.Server.DTO.Protos;

namespace Backend;

public sealed class DcaService(BackendStore store) : Dca.DcaBase
{
    // The agent names itself in these gRPC metadata headers on every call.
    public const string CustomerCodeHeader = "customercode";
    public const string IdentifierHeader = "identifier";

    public override Task<PingResponse> GetPing(PingRequest request, ServerCallContext context)
    {
        var response = new PingResponse();
        response.Messages.AddRange(store.TakeQueuedCommands());
        return Task.FromResult(response);
    }

    public override Task<RegistrationResponse> PostRegistration(RegistrationRequest request, ServerCallContext context)
    {
        var code = Code(context, request.CustomerCode);
        Post(nameof(PostRegistration), context, request, code);
        // registration.json may set the status (Banned, Staged, NotExists), fixed ids, psk2fa and
        // sshPrivateKey; ids it leaves at 0 are derived from the customer code.
        var response = store.Read<RegistrationResponse>(code, "registration.json");
        if (response.CustomerId == 0)
        {
            response.CustomerId = BackendStore.DerivedId("customer:" + code);
        }
        if (response.ConnectorId == 0)
        {
            response.ConnectorId = BackendStore.DerivedId("connector:" + code);
        }
        return Task.FromResult(response);
    }

    public override Task<CustomerConfigurationResponse> GetCustomerConfigurations(VoidRequest request, ServerCallContext context) =>
        Answer<CustomerConfigurationResponse>(context, "configurations.json");

    public override Task<CustomerExclusionsResponse> GetCustomerExclusions(VoidRequest request, ServerCallContext context) =>
        Answer<CustomerExclusionsResponse>(context, "exclusions.json");

    public override Task<CustomerOverridesResponse> GetCustomerOverrides(VoidRequest request, ServerCallContext context) =>
        Answer<CustomerOverridesResponse>(context, "overrides.json");

    public override Task<DiscoveryRulesResponse> GetDiscoveryRules(DiscoveryRulesRequest request, ServerCallContext context) =>
        Answer<DiscoveryRulesResponse>(context, "rules.json");

    public override Task<OidTableResponse> GetOidTable(OidTableRequest request, ServerCallContext context) =>
        Task.FromResult(OidTables(request, context, "oidtables.json"));

    public override Task<OidTableResponse> GetZebraSettings(OidTableRequest request, ServerCallContext context) =>
        Task.FromResult(OidTables(request, context, "zebrasettings.json"));

    public override Task<MqttConfigurationResponse> GetRemoteMqttConfiguration(MqttConfigurationRequest request, ServerCallContext context) =>
        Task.FromResult(store.Read<MqttConfigurationResponse>(Code(context, request.CustomerCodes), "mqtt.json"));

    public override Task<HealthResponse> Health(VoidRequest request, ServerCallContext context) =>
        Answer<HealthResponse>(context, "health.json");

    public override Task<DcaCommandResponse> DcaCommand(DcaCommandRequest request, ServerCallContext context) =>
        Answer<DcaCommandResponse>(context, "dcacommand.json");

    public override Task<JamcCommandResponse> JamcCommand(JamcCommandRequest request, ServerCallContext context) =>
        Answer<JamcCommandResponse>(context, "jamccommand.json");

    public override Task<UpCommandResponse> UpCommand(UpCommandRequest request, ServerCallContext context) =>
        Answer<UpCommandResponse>(context, "upcommand.json");

    public override Task<UpRegistrationCommandResponse> UpRegistrationCommand(UpRegistrationCommandRequest request, ServerCallContext context)
    {
        Post(nameof(UpRegistrationCommand), context, request);
        return Answer<UpRegistrationCommandResponse>(context, "upregistrationcommand.json");
    }

    public override Task<UpdateJamcRegistrationResponse> UpdateJamcRegistration(UpdateJamcRegistrationRequest request, ServerCallContext context)
    {
        Post(nameof(UpdateJamcRegistration), context, request);
        return Task.FromResult(new UpdateJamcRegistrationResponse { Updated = true });
    }

    public override Task<PrinterResponse> PostDiscoveredPrinter(PostDiscoveredPrinterRequest request, ServerCallContext context)
    {
        var code = Code(context);
        Post(nameof(PostDiscoveredPrinter), context, request, code);
        var key = FirstNonEmpty(request.MacAddress, request.SerialNumber, request.IpAddress);
        var configuration = store.Read<CustomerConfigurationResponse>(code, "configurations.json")
            .CustomerConfigurations.FirstOrDefault(c => c.Id == request.CustomerConfigurationId);
        return Task.FromResult(new PrinterResponse
        {
            DeviceId = (request.DeviceId != 0 ? request.DeviceId : store.PrinterId(code, key)).ToString(),
            Status = PrinterStatus.Managed,
            ContentType = configuration?.ContentType ?? "",
            PrinterType = PrinterTypeOf(code, request.Brand, request.Model)
        });
    }

    public override Task<UploadLogsResponse> UploadLogs(IAsyncStreamReader<UploadLogsRequest> requestStream, ServerCallContext context) =>
        UploadLogsAsync(requestStream, context);

    public override Task<VoidResponse> PostEnvironmentData(PostEnvironmentDataRequest request, ServerCallContext context) => Posted(nameof(PostEnvironmentData), context, request);
    public override Task<VoidResponse> PostPrinterData(PrinterDataRequest request, ServerCallContext context) => Posted(nameof(PostPrinterData), context, request);
    public override Task<VoidResponse> PostHPLFPData(HPLFPDataRequest request, ServerCallContext context) => Posted(nameof(PostHPLFPData), context, request);
    public override Task<VoidResponse> PostWalk(PostWalkRequest request, ServerCallContext context) => Posted(nameof(PostWalk), context, request);
    public override Task<VoidResponse> PostLogs(PostLogsRequest request, ServerCallContext context) => Posted(nameof(PostLogs), context, request);
    public override Task<VoidResponse> SendFile(SendFileRequest request, ServerCallContext context) => Posted(nameof(SendFile), context, request);
    public override Task<VoidResponse> PostPaperCutData(PostPaperCutDataRequest request, ServerCallContext context) => Posted(nameof(PostPaperCutData), context, request);
    public override Task<VoidResponse> UpdateRemoteCommand(UpdateRemoteCommandRequest request, ServerCallContext context) => Posted(nameof(UpdateRemoteCommand), context, request, Code(context, request.CustomerCodes));
    public override Task<VoidResponse> SendPing(SendPingRequest request, ServerCallContext context) => Posted(nameof(SendPing), context, request);
    public override Task<VoidResponse> NotifyEndOfDiscovery(NotifyEndOfDiscoveryRequest request, ServerCallContext context) => Posted(nameof(NotifyEndOfDiscovery), context, request);
    public override Task<VoidResponse> SshTunnelSetAsOpen(SshTunnelSetAsOpenRequest request, ServerCallContext context) => Posted(nameof(SshTunnelSetAsOpen), context, request, Code(context, request.CustomerCodes));
    public override Task<VoidResponse> SshTunnelSetInError(SshTunnelSetInErrorRequest request, ServerCallContext context) => Posted(nameof(SshTunnelSetInError), context, request, Code(context, request.CustomerCodes));
    public override Task<VoidResponse> PostCheckEndpoints(CheckEndpointsRequest request, ServerCallContext context) => Posted(nameof(PostCheckEndpoints), context, request, Code(context, request.CustomerCodes));
    public override Task<VoidResponse> UpdateOperation(UpdateOperationRequest request, ServerCallContext context) => Posted(nameof(UpdateOperation), context, request, Code(context, request.CustomerCodes));

    private async Task<UploadLogsResponse> UploadLogsAsync(IAsyncStreamReader<UploadLogsRequest> requestStream, ServerCallContext context)
    {
        using var content = new MemoryStream();
        await foreach (var chunk in requestStream.ReadAllAsync(context.CancellationToken))
        {
            chunk.ChunkData.WriteTo(content);
        }
        Post(nameof(UploadLogs), context, new UploadLogsRequest { ChunkData = ByteString.CopyFrom(content.ToArray()) });
        return new UploadLogsResponse { Size = (uint)content.Length };
    }

    private OidTableResponse OidTables(OidTableRequest request, ServerCallContext context, string fileName)
    {
        // Each requested brand/model is answered with the file's entry for that brand and model,
        // else for the brand with model "*" (or empty), else the entry with brand "*"; the answer
        // carries the requested brand, model and version.
        var tables = store.Read<OidTableResponse>(Code(context), fileName).OidTables;
        var response = new OidTableResponse();
        foreach (var item in request.Items)
        {
            var match = tables.FirstOrDefault(t => Same(t.Brand, item.Brand) && Same(t.Model, item.Model))
                ?? tables.FirstOrDefault(t => Same(t.Brand, item.Brand) && t.Model is "" or "*")
                ?? tables.FirstOrDefault(t => t.Brand == "*");
            if (match is null)
            {
                continue;
            }
            var answer = new OidTableItem { Brand = item.Brand, Model = item.Model, Version = item.OidTableVersion };
            answer.OidItems.AddRange(match.OidItems);
            response.OidTables.Add(answer);
        }
        return response;
    }

    /// <summary>
    /// printertypes.json: the entry for the brand and model, else for the brand with model "*" (or
    /// empty), else Office.
    /// </summary>
    private PrinterType PrinterTypeOf(string code, string brand, string model)
    {
        var types = store.ReadJson<PrinterTypeEntry[]>(code, "printertypes.json") ?? [];
        var match = types.FirstOrDefault(t => Same(t.Brand, brand) && Same(t.Model, model))
            ?? types.FirstOrDefault(t => Same(t.Brand, brand) && t.Model is "" or "*");
        return match?.PrinterType ?? PrinterType.Office;
    }

    private sealed record PrinterTypeEntry(string Brand, string Model, PrinterType PrinterType);

    private Task<T> Answer<T>(ServerCallContext context, string fileName) where T : IMessage<T>, new() =>
        Task.FromResult(store.Read<T>(Code(context), fileName));

    private Task<VoidResponse> Posted(string rpc, ServerCallContext context, IMessage request, string? code = null)
    {
        Post(rpc, context, request, code);
        return Task.FromResult(new VoidResponse());
    }

    private void Post(string rpc, ServerCallContext context, IMessage request, string? code = null) =>
        store.Append(rpc, code ?? Code(context), context.RequestHeaders.GetValue(IdentifierHeader) ?? "", request);

    /// <summary>
    /// The customer code the request names (the first with its own data folder, else the first),
    /// else the customercode header, else empty (default data).
    /// </summary>
    private string Code(ServerCallContext context, params IEnumerable<string> fromRequest)
    {
        var codes = fromRequest.Where(c => !string.IsNullOrEmpty(c)).ToList();
        return codes.FirstOrDefault(store.HasCustomerFolder)
            ?? codes.FirstOrDefault()
            ?? context.RequestHeaders.GetValue(CustomerCodeHeader)
            ?? "";
    }

    private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    private static string FirstNonEmpty(params string[] values) => values.FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? "";
}

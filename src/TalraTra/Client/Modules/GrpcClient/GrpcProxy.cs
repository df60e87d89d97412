using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.Environment;
using TalraTra.Client.Modules.Mqtt;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Utilities;
using TalraTra.Common.Rules;
using TalraTra.Common.Rules.Definition;
using TalraTra.HPLFP.Definition;
using Proto = TalraTra.Server.DTO.Protos;
using CommandStatus = TalraTra.Server.DTO.Protos.CommandStatus;
using OperationStatus = TalraTra.Server.DTO.Protos.OperationStatus;
using CustomerConfiguration = TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations.CustomerConfiguration;
using CustomerExclusion = TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules.CustomerExclusion;
using CustomerOverride = TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules.CustomerOverride;
using PrinterStatus = TalraTra.Client.Modules.Printers.PrinterStatus;
using RetryStrategy = TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations.RetryStrategy;
using WorkingDay = TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations.WorkingDay;
using WorkingHour = TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations.WorkingHour;
using ZebraSettings = TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations.ZebraSettings;
using Subscription = TalraTra.Client.Modules.Mqtt.Subscription;
using QualityOfService = TalraTra.Client.Modules.Mqtt.QualityOfService;

namespace TalraTra.Client.Modules.GrpcClient;

/// <summary>
/// Maps the agent's calls to the backend's RPCs. Every call carries the agent's identifier and,
/// where a customer is concerned, its code in the metadata headers "identifier" and "customercode".
/// </summary>
public class GrpcProxy : IGrpcProxy
{
    public const string CustomerCodeHeader = "customercode";
    public const string IdentifierHeader = "identifier";
    private const int LogChunkSize = 64 * 1024;

    private readonly IGrpcClientQuery query;
    private readonly IGrpcClientCommand command;
    private readonly ICustomerSettingsProvider settings;
    private readonly ILogger<GrpcProxy> logger;

    public GrpcProxy(IGrpcClientQuery query, IGrpcClientCommand command, ICustomerSettingsProvider settings,
        ILogger<GrpcProxy> logger)
    {
        this.query = query;
        this.command = command;
        this.settings = settings;
        this.logger = logger;
    }

    private CallOptions Options(CancellationToken ct, string? customerCode = null)
    {
        var headers = new Metadata { { IdentifierHeader, settings.Identifier() ?? string.Empty } };
        if (!string.IsNullOrEmpty(customerCode))
        {
            headers.Add(CustomerCodeHeader, customerCode);
        }

        return new CallOptions(headers, cancellationToken: ct);
    }

    private async Task<T> Call<T>(string rpc, Func<Task<T>> call)
    {
        try
        {
            return await call();
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            logger.LogError(e, "Backend call {Rpc} failed", rpc);
            throw;
        }
    }

    private Task Call(string rpc, Func<Task> call) => Call(rpc, async () =>
    {
        await call();
        return true;
    });

    /// <summary>
    /// The uploads report failure as false: the caller keeps its data and sends it again later.
    /// </summary>
    private async Task<bool> TryCall(string rpc, Func<Task> call)
    {
        try
        {
            await call();
            return true;
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            logger.LogError(e, "Backend call {Rpc} failed", rpc);
            return false;
        }
    }

    private static ByteString FileAsBase64(string path, out string base64)
    {
        var bytes = File.ReadAllBytes(path);
        base64 = Convert.ToBase64String(bytes);
        return ByteString.CopyFrom(bytes);
    }

    public async Task<RegistrationResponse> RegisterCustomer(RegistrationInfo info, CancellationToken ct)
    {
        var request = new Proto.RegistrationRequest
        {
            CustomerCode = info.CustomerCode,
            Identifier = info.Identifier ?? string.Empty,
            License = info.License ?? string.Empty,
            SystemName = info.HostName ?? string.Empty,
            BuildNumber = info.AgentVersion ?? string.Empty,
            BuildDate = info.AgentBuildDate.ToTimestamp(),
            OsPlatform = ExtensionsMethod.GetOsPlatform(),
            HasMqtt = settings.IsMqttEnabled(),
            HasRemoteWs = settings.IsRemoteWsEnabled(),
            HasSendConfig = settings.IsEnvironmentInformationEnabled(),
            HasSendNetwork = settings.IsNetworkingInformationEnabled(),
            HasAutoUpdate = settings.IsAutomaticUpdateEnabled()
        };
        var response = await Call(nameof(RegisterCustomer),
            () => query.PostRegistrationAsync(request, Options(ct, info.CustomerCode)));

        return new RegistrationResponse(response.ConnectorId, response.CustomerId, response.Status.ToString(),
            response.IsHpSds, response.IsUniversalPrint, ToDomain(response.PaperCutConfig), response.Psk2Fa,
            response.SshPrivateKey);
    }

    private static PaperCutConfig? ToDomain(Proto.PaperCutConfig? config) =>
        config is null
            ? null
            : new PaperCutConfig(config.IsEnabled, config.FileFolder, config.AllowedExtensions.ToArray(),
                config.MaxDegreeOfParallelism, config.SchedulerIntervalMinutes, config.CsvSeparator,
                config.CsvTextQualifier, config.Charset);

    public async Task<string[]> GetPing(string jamcStatus, string upStatus, string mqttStatus, int[] storedCredentials,
        CancellationToken ct)
    {
        var request = new Proto.PingRequest
        {
            Identifier = settings.Identifier() ?? string.Empty,
            JamcStatus = jamcStatus ?? string.Empty,
            UpStatus = upStatus ?? string.Empty,
            OsPlatform = ExtensionsMethod.GetOsPlatform(),
            MqttIsOnline = string.Equals(mqttStatus, "online", StringComparison.OrdinalIgnoreCase)
        };
        request.CustomerCodes.AddRange(settings.GetCustomerCode());
        request.StoredCredentials.AddRange(storedCredentials);

        var response = await Call(nameof(GetPing), () => query.GetPingAsync(request, Options(ct)));
        return response.Messages.ToArray();
    }

    public Task<OidRegistry[]> GetRemoteOidRegistry(string brand, string model, string oidTableVersion,
        CustomerInfo customerInfo, CancellationToken ct) =>
        GetOidTables(nameof(GetRemoteOidRegistry), brand, model, oidTableVersion, customerInfo, false,
            (request, options) => query.GetOidTableAsync(request, options), ct);

    public Task<OidRegistry[]> GetZebraSettings(string brand, string model, string oidTableVersion,
        CustomerInfo customerInfo, CancellationToken ct) =>
        GetOidTables(nameof(GetZebraSettings), brand, model, oidTableVersion, customerInfo, true,
            (request, options) => query.GetZebraSettingsAsync(request, options), ct);

    /// <summary>
    /// One registry per table and category. Zebra entries keep their command type as "TYPE:name".
    /// </summary>
    private async Task<OidRegistry[]> GetOidTables(string rpc, string brand, string model, string oidTableVersion,
        CustomerInfo customerInfo, bool withCommandType,
        Func<Proto.OidTableRequest, CallOptions, Task<Proto.OidTableResponse>> call, CancellationToken ct)
    {
        var request = new Proto.OidTableRequest();
        request.Items.Add(new Proto.OidTableRequestItem
            { Brand = brand ?? string.Empty, Model = model ?? string.Empty, OidTableVersion = oidTableVersion ?? string.Empty });

        var response = await Call(rpc, () => call(request, Options(ct, customerInfo?.CustomerCode)));

        return response.OidTables
            .SelectMany(table => table.OidItems
                .GroupBy(item => item.Category)
                .Select(group => new OidRegistry(
                    new OidRegistryId(table.Brand, table.Model, (OidRegistryCategories)(int)group.Key, table.Version),
                    group.Select(item => withCommandType && !string.IsNullOrEmpty(item.CommandType)
                        ? $"{item.CommandType}:{item.Oid}"
                        : item.Oid).ToArray())))
            .ToArray();
    }

    public Task<bool> Upload(ChangedOidValuesEnvelope envelope, CustomerInfo customerInfo, string oidTableVersion,
        CancellationToken ct)
    {
        var id = envelope.Id;
        var request = new Proto.PrinterDataRequest
        {
            DeviceId = id.PrinterId ?? string.Empty,
            Date = DateTime.UtcNow.ToTimestamp(),
            Category = (Proto.ScanFunction)(int)id.Category,
            Brand = id.PrinterBrand ?? string.Empty,
            Model = id.PrinterModel ?? string.Empty,
            ContentType = id.PrinterContentType ?? string.Empty,
            OidTableVersion = oidTableVersion ?? string.Empty,
            LocalAgentMode = id.PrinterLocalAgentMode ?? string.Empty,
            IsOffline = id.PrinterIsOffLine,
            SerialNumber = id.PrinterSerialNumber ?? string.Empty,
            IpAddress = id.PrinterIpAddress ?? string.Empty,
            MacAddress = id.PrinterMacAddress ?? string.Empty,
            CustomerConfigurationId = id.CustomerConfigurationId,
            LastFullReadIndex = envelope.FullIndex,
            LastNoChangeReadIndex = envelope.NoChangeIndex
        };
        foreach (var value in envelope.ChangedValues)
        {
            request.Oids[value.Key] = value.Value ?? string.Empty;
        }

        request.Errors.AddRange(envelope.MissingOid);

        return TryCall("PostPrinterData",
            () => command.PostPrinterDataAsync(request, Options(ct, customerInfo?.CustomerCode)));
    }

    public async Task<Printer> Upload(RegisterPrinterInfoEnvelope envelope, CustomerInfo customerInfo, CancellationToken ct)
    {
        var printer = envelope.Value;
        var environment = printer.Environment;
        var request = new Proto.PostDiscoveredPrinterRequest
        {
            DeviceId = int.TryParse(printer.Id?.Value, out var deviceId) ? deviceId : 0,
            SerialNumber = environment.SerialNumber ?? string.Empty,
            Brand = printer.Brand ?? string.Empty,
            Model = printer.Model ?? string.Empty,
            IpAddress = environment.Ip ?? string.Empty,
            MacAddress = environment.MacAddress ?? string.Empty,
            HostName = environment.HostName ?? string.Empty,
            Date = DateTime.UtcNow.ToTimestamp(),
            CustomerConfigurationId = printer.CustomerConfigurationId,
            SystemName = environment.SystemName ?? string.Empty
        };
        request.Ports.AddRange(environment.Ports ?? Array.Empty<int>());
        request.SnmpProtocols.AddRange(environment.SnmpProtocols ?? Array.Empty<string>());
        if (environment.ProductNumber is { } productNumber)
        {
            request.ProductNumber = productNumber;
        }

        if (environment.SpecificModel is { } specificModel)
        {
            request.SpecificModel = specificModel;
        }

        var response = await Call("PostDiscoveredPrinter",
            () => query.PostDiscoveredPrinterAsync(request, Options(ct, customerInfo?.CustomerCode)));

        return printer with
        {
            Id = new PrinterId(response.DeviceId),
            Status = (PrinterStatus)(int)response.Status,
            Environment = environment.WithIsHPLFP(response.PrinterType == Proto.PrinterType.HpLfp)
        };
    }

    public Task<bool> Upload(HPLFPEnvelope envelope, CustomerInfo customerInfo, CancellationToken ct)
    {
        var id = envelope.Printer;
        var data = new Proto.LFPData
        {
            Status = ToXmlData(envelope.LFPData.Status.XmlContent),
            Usage = ToXmlData(envelope.LFPData.Usage.XmlContent)
        };
        data.Accounting.AddRange(envelope.LFPData.Accountings.Select(x => ToXmlData(x.XmlContent)));

        var request = new Proto.HPLFPDataRequest
        {
            DeviceId = id.PrinterId ?? string.Empty,
            Date = DateTime.UtcNow.ToTimestamp(),
            LfpData = data,
            Brand = id.PrinterBrand ?? string.Empty,
            Model = id.PrinterModel ?? string.Empty,
            IsOffline = id.PrinterIsOffLine,
            SerialNumber = id.PrinterSerialNumber ?? string.Empty,
            IpAddress = id.PrinterIpAddress ?? string.Empty,
            MacAddress = id.PrinterMacAddress ?? string.Empty,
            CustomerConfigurationId = id.CustomerConfigurationId,
            NoChange = envelope.NoChange
        };

        return TryCall("PostHPLFPData",
            () => command.PostHPLFPDataAsync(request, Options(ct, customerInfo?.CustomerCode)));
    }

    private static Proto.XmlData ToXmlData(XmlContent content) => new()
    {
        Content = ByteString.CopyFromUtf8(content.Value ?? string.Empty),
        Encoding = (Proto.TransferEncoding)(int)content.Encoding
    };

    public async Task<CustomerConfiguration[]> GetCustomerConfigurations(CustomerInfo customerInfo, CancellationToken ct)
    {
        var response = await Call(nameof(GetCustomerConfigurations),
            () => query.GetCustomerConfigurationsAsync(Options(ct, customerInfo.CustomerCode)));

        return response.CustomerConfigurations.Select(x => ToDomain(x, customerInfo.Id.Value)).ToArray();
    }

    private static CustomerConfiguration ToDomain(Proto.CustomerConfiguration c, int customerId)
    {
        TimeSpan Interval(Proto.ScanFunction function) =>
            TimeSpan.FromMinutes(c.Schedules.Where(x => x.ScanFunction == function).Select(x => x.IntervalMinutes)
                .FirstOrDefault());

        static RetryStrategy Retry(Proto.RetryStrategy? strategy) =>
            strategy is null ? RetryStrategy.EMPTY : new RetryStrategy(strategy.Name, strategy.Parameters.ToArray());

        static int? Positive(int value) => value > 0 ? value : null;

        return new CustomerConfiguration(
            new CustomerConfigurationId(c.Id),
            customerId,
            c.Description,
            c.ContentType,
            c.LocalAgentMode,
            c.MaxParallelOperations,
            c.LastUpdate?.ToDateTime() ?? DateTime.MinValue,
            new TimeoutSettings(Positive(c.DiscoveryTimeout), Positive(c.GetTimeout), Positive(c.WalkTimeout),
                Positive(c.PortScanTimeout), Positive(c.PingTimeout), Retry(c.DiscoveryRetryStrategy),
                Retry(c.GetRetryStrategy), Retry(c.WalkRetryStrategy)),
            new SchedulerSettings(
                Interval(Proto.ScanFunction.All),
                Interval(Proto.ScanFunction.Meters),
                Interval(Proto.ScanFunction.Supplies),
                Interval(Proto.ScanFunction.Errors),
                Interval(Proto.ScanFunction.Attributes),
                Interval(Proto.ScanFunction.Discovery),
                Interval(Proto.ScanFunction.AllNotManaged),
                Interval(Proto.ScanFunction.ZebraSettings),
                Interval(Proto.ScanFunction.HpLfpOpenXml)),
            new DiscoverySettings(c.IpRange.ToArray(), c.Hostnames.ToArray(), c.SnmpAlternativePort,
                c.DiscoveryAllowedPorts.ToArray(), c.DiscoveryAllowedSnmpProtocols.ToArray(), c.OidTableVersion,
                c.UseStandardWalk, c.UseBulkWalkV3, c.BulkBatchSize, c.DisablePing, c.ActivateExclusions,
                c.ActivateOverrides, c.AllowUnicastAndBroadcast),
            c.WorkingDays.Select(d => new WorkingDay(d.DayOfWeek,
                d.WorkingHours.Select(h => new WorkingHour(h.From, h.To)).ToArray())).ToArray(),
            c.WakeUpStrategies.ToArray(),
            c.ZebraConfig is null
                ? ZebraSettings.EMPTY
                : new ZebraSettings(TimeSpan.FromMilliseconds(c.ZebraConfig.Timeout), c.ZebraConfig.Port,
                    c.ZebraConfig.IsSGDEnabled, c.ZebraConfig.IsZPLEnabled));
    }

    public Task RegisterEnvironmentInfo(EnvironmentInfo environmentInfo, CustomerInfo customerInfo,
        bool upsertOnlyBinaryVersion, CancellationToken ct)
    {
        var request = new Proto.PostEnvironmentDataRequest
        {
            ClientBuildNumber = environmentInfo.ClientBuildNumber ?? string.Empty,
            ClientBuildDate = environmentInfo.ClientBuildDate ?? string.Empty,
            ClientMonitorBuildNumber = environmentInfo.ClientMonitorBuildNumber ?? string.Empty,
            ClientMonitorBuildDate = environmentInfo.ClientMonitorBuildDate ?? string.Empty,
            ClientIdentityBuildNumber = environmentInfo.ClientIdentityBuildNumber ?? string.Empty,
            ClientIdentityBuildDate = environmentInfo.ClientIdentityBuildDate ?? string.Empty,
            UpsertOnlyBinaryVersion = upsertOnlyBinaryVersion,
            SshCommandExists = environmentInfo.SshCommandExists
        };
        request.EnvironmentData.Add(environmentInfo.OtherInfo.ToDictionary(x => x.Key, x => x.Value ?? string.Empty));
        request.NetworkData.AddRange(environmentInfo.NetworksInfo.Select(x => new Proto.NetworkDiscovery
        {
            Ip = x.Ip ?? string.Empty,
            Mask = x.Mask ?? string.Empty,
            Name = x.Name ?? string.Empty,
            Net = x.Net ?? string.Empty,
            Eth = x.Eth
        }));

        return Call("PostEnvironmentData",
            () => command.PostEnvironmentDataAsync(request, Options(ct, customerInfo?.CustomerCode)));
    }

    public Task PostEndPointsInfo(EndPointsInfo endpointsInfo, CancellationToken ct)
    {
        var request = new Proto.CheckEndpointsRequest
        {
            Identifier = settings.Identifier() ?? string.Empty,
            Date = DateTime.UtcNow.ToTimestamp()
        };
        request.CustomerCodes.AddRange(settings.GetCustomerCode());
        request.Endpoints.Add(endpointsInfo.EndPoints.ToDictionary(x => x.Key, x => x.Value ?? string.Empty));

        return Call("PostCheckEndpoints", () => command.PostCheckEndpointsAsync(request, Options(ct)));
    }

    public async Task<DiscoveryRulesConfiguration> GetDiscoveryRules(CustomerInfo customerInfo, CancellationToken ct)
    {
        var response = await Call(nameof(GetDiscoveryRules),
            () => query.GetDiscoveryRulesAsync(new Proto.DiscoveryRulesRequest(), Options(ct, customerInfo.CustomerCode)));

        static ExtendedDiscoveryRules Extended(Proto.ExtendedDiscoveryRules? rules) =>
            new(rules?.OidCommand.Select(x => new ExtendedDiscoveryRuleOidCommand(x.Oid, x.CommandType, x.Rule)).ToArray()
                ?? Array.Empty<ExtendedDiscoveryRuleOidCommand>());

        var brandRules = response.DiscoveryBrandRules.Select(x => new BrandDiscoveryRule(
            x.Brand,
            x.MacAddresses.ToArray(),
            x.DiscoveryOids.ToArray(),
            x.ModelOids.ToArray(),
            x.DiscoveryModelRules.Select(m => new ModelDiscoveryRule(m.Id, m.Model, m.SerialNumberOids.ToArray(),
                m.SystemNameOids.ToArray())).ToArray(),
            x.WakeUpOids.ToArray(),
            x.OverridesDiscoveryRules.Select(o => new ModelOverridesDiscoveryRule(o.Brand, o.DiscoveryOids.ToArray())).ToArray(),
            Extended(x.ProductNumberRules),
            Extended(x.SpecificModelRules))).ToArray();
        var macRules = response.DiscoveryMacRules.Select(x =>
            (IMacAddressDiscoveryRule)new MacAddressDiscoveryRule(x.Id, x.OidToSearchPath, x.OidToSearchValues.ToArray(),
                x.OidToDestination));

        return new DiscoveryRulesConfiguration(new DiscoveryRulesConfigurationId(customerInfo.Id.Value),
            customerInfo.Id.Value, brandRules, new MacAddressDiscoveryRules(macRules));
    }

    public async Task<CustomerOverride[]> GetOverrides(CustomerInfo customerInfo, CancellationToken ct)
    {
        var response = await Call(nameof(GetOverrides),
            () => query.GetCustomerOverridesAsync(Options(ct, customerInfo.CustomerCode)));
        return response.Overrides.Select(x => new CustomerOverride(x.MacAddressOrIpAddress, x.Brand, x.Model)).ToArray();
    }

    public async Task<CustomerExclusion[]> GetExclusions(CustomerInfo customerInfo, CancellationToken ct)
    {
        var response = await Call(nameof(GetExclusions),
            () => query.GetCustomerExclusionsAsync(Options(ct, customerInfo.CustomerCode)));
        return response.Exclusions.Select(x => new CustomerExclusion(x.IpAddress, x.SerialNumber, x.MacAddress, x.Hostname))
            .ToArray();
    }

    public Task SendWalk(string deviceId, string zipName, CustomerInfo customer, CancellationToken ct)
    {
        FileAsBase64(zipName, out var base64);
        var request = new Proto.PostWalkRequest
            { DeviceId = deviceId, WalkBase64 = base64, WalkType = Proto.WalkType.RemoteWalkRequest };
        return Call("PostWalk", () => command.PostWalkAsync(request, Options(ct, customer?.CustomerCode)));
    }

    public Task SendLogs(string zipName, CustomerInfo customer, bool useStream, CancellationToken ct)
    {
        var bytes = FileAsBase64(zipName, out var base64);
        if (!useStream)
        {
            return Call("PostLogs", () => command.PostLogsAsync(new Proto.PostLogsRequest { LogsBase64 = base64 },
                Options(ct, customer?.CustomerCode)));
        }

        var chunks = new List<Proto.UploadLogsRequest>();
        for (var offset = 0; offset < bytes.Length; offset += LogChunkSize)
        {
            chunks.Add(new Proto.UploadLogsRequest
            {
                ChunkData = ByteString.CopyFrom(bytes.Span.Slice(offset, Math.Min(LogChunkSize, bytes.Length - offset)))
            });
        }

        return Call("UploadLogs", () => command.UploadLogs(chunks, Options(ct, customer?.CustomerCode)));
    }

    public async Task<string> DcaCommand(string commandName, DateTime dateRequest, CustomerInfo customer, CancellationToken ct)
    {
        var response = await Call(nameof(DcaCommand), () => query.DcaCommandAsync(
            new Proto.DcaCommandRequest { Name = commandName, DateRequest = dateRequest.ToTimestamp() },
            Options(ct, customer?.CustomerCode)));
        return response.Url;
    }

    public async Task<string> JamcCommand(string commandName, DateTime dateRequest, string sdsStack, CustomerInfo customer,
        CancellationToken ct)
    {
        var response = await Call(nameof(JamcCommand), () => query.JamcCommandAsync(
            new Proto.JamcCommandRequest
                { Name = commandName, DateRequest = dateRequest.ToTimestamp(), SdsStack = sdsStack ?? string.Empty },
            Options(ct, customer?.CustomerCode)));
        return response.Url;
    }

    public async Task<string> UpCommand(string commandName, DateTime dateRequest, CustomerInfo customer, CancellationToken ct)
    {
        var response = await Call(nameof(UpCommand), () => query.UpCommandAsync(
            new Proto.UpCommandRequest { Name = commandName, DateRequest = dateRequest.ToTimestamp() },
            Options(ct, customer?.CustomerCode)));
        return response.Url;
    }

    public async Task<(string, string)> UpRegistrationCommand(string commandName, DateTime dateRequest,
        CustomerInfo customer, CancellationToken ct)
    {
        var response = await Call(nameof(UpRegistrationCommand), () => query.UpRegistrationCommandAsync(
            new Proto.UpRegistrationCommandRequest { Name = commandName, DateRequest = dateRequest.ToTimestamp() },
            Options(ct, customer?.CustomerCode)));
        return (response.Result, response.ResultDetails);
    }

    public async Task<bool> UpdateJamcRegistration(CustomerInfo customer, int connectorId, string apiKey, string version,
        CancellationToken ct)
    {
        var response = await Call(nameof(UpdateJamcRegistration), () => query.UpdateJamcRegistrationAsync(
            new Proto.UpdateJamcRegistrationRequest
                { ConnectorId = connectorId, ApiKey = apiKey ?? string.Empty, Version = version ?? string.Empty },
            Options(ct, customer?.CustomerCode)));
        return response.Updated;
    }

    /// <summary>
    /// With an alternative URL the check runs on a channel of its own to that address.
    /// </summary>
    public async Task<string> Health(CancellationToken ct, string alternativeBackendUrl = null)
    {
        if (string.IsNullOrEmpty(alternativeBackendUrl))
        {
            var response = await Call(nameof(Health), () => query.HealthAsync(new Proto.VoidRequest(), Options(ct)));
            return response.Message;
        }

        using var channel = GrpcChannel.ForAddress(alternativeBackendUrl);
        var health = await Call(nameof(Health),
            () => new Proto.Dca.DcaClient(channel).HealthAsync(new Proto.VoidRequest(), Options(ct)).ResponseAsync);
        return health.Message;
    }

    /// <summary>
    /// Null when the backend has no MQTT configuration for this agent.
    /// </summary>
    public async Task<MqttConfiguration> GetRemoteMqttConfiguration(CancellationToken ct)
    {
        var request = new Proto.MqttConfigurationRequest { Identifier = settings.Identifier() ?? string.Empty };
        request.CustomerCodes.AddRange(settings.GetCustomerCode());
        var response = await Call(nameof(GetRemoteMqttConfiguration),
            () => query.GetRemoteMqttConfigurationAsync(request, Options(ct)));
        if (string.IsNullOrEmpty(response.Host))
        {
            return null;
        }

        return new MqttConfiguration(response.ClientId, response.CaRootPemCert, response.ClientPemCert,
            response.ClientKeyPemCert, response.Username, response.Password, response.Host, response.Port,
            response.UseTls, response.UseWss, response.WssUri, response.AutoReconnectDelay, response.KeepAlivePeriod,
            response.SslProtocolVersion,
            response.Subscriptions.Select(x => new Subscription(x.TopicFilter, (QualityOfService)(int)x.Qos)).ToArray());
    }

    public Task PostPaperCutData(string filename, CustomerInfo customer, CancellationToken ct)
    {
        FileAsBase64(filename, out var base64);
        var config = customer?.PaperCutConfig;
        var request = new Proto.PostPaperCutDataRequest
        {
            PostPaperCutDataBase64 = base64,
            Filename = Path.GetFileName(filename),
            CsvSeparator = config?.CsvSeparator ?? string.Empty,
            CsvTextQualifier = config?.CsvTextQualifier ?? string.Empty,
            Charset = config?.Charset ?? string.Empty
        };
        return Call(nameof(PostPaperCutData), () => command.PostPaperCutDataAsync(request, Options(ct, customer?.CustomerCode)));
    }

    public Task UpdateRemoteCommand(string commandId, CommandStatus status, CancellationToken ct, string statusDetails = "",
        string error = "")
    {
        var request = new Proto.UpdateRemoteCommandRequest
        {
            Identifier = settings.Identifier() ?? string.Empty,
            CommandId = commandId ?? string.Empty,
            Status = status,
            Error = error ?? string.Empty,
            StatusDetails = statusDetails ?? string.Empty
        };
        request.CustomerCodes.AddRange(settings.GetCustomerCode());
        return Call(nameof(UpdateRemoteCommand), () => command.UpdateRemoteCommandAsync(request, Options(ct)));
    }

    public Task SshTunnelSetInError(string commandId, string sessionId, string error, CancellationToken ct)
    {
        var request = new Proto.SshTunnelSetInErrorRequest
        {
            Identifier = settings.Identifier() ?? string.Empty,
            CommandId = commandId ?? string.Empty,
            SessionId = sessionId ?? string.Empty,
            Error = error ?? string.Empty
        };
        request.CustomerCodes.AddRange(settings.GetCustomerCode());
        return Call(nameof(SshTunnelSetInError), () => command.SshTunnelSetInErrorAsync(request, Options(ct)));
    }

    public Task SshTunnelSetAsOpen(string commandId, string sessionId, int printerPort, Uri printerRedirectUri,
        CancellationToken ct)
    {
        var request = new Proto.SshTunnelSetAsOpenRequest
        {
            Identifier = settings.Identifier() ?? string.Empty,
            CommandId = commandId ?? string.Empty,
            SessionId = sessionId ?? string.Empty,
            PrinterPort = printerPort,
            PrinterWebAccessUri = printerRedirectUri?.ToString() ?? string.Empty
        };
        request.CustomerCodes.AddRange(settings.GetCustomerCode());
        return Call(nameof(SshTunnelSetAsOpen), () => command.SshTunnelSetAsOpenAsync(request, Options(ct)));
    }

    public Task SendPing(string fileid, string filename, CustomerInfo customer, CancellationToken ct)
    {
        FileAsBase64(filename, out var base64);
        var request = new Proto.SendPingRequest { Filename = Path.GetFileName(filename), ContentBase64 = base64 };
        return Call(nameof(SendPing), () => command.SendPingAsync(request, Options(ct, customer?.CustomerCode)));
    }

    public Task NotifyEndOfDiscovery(int customerConfigurationId, CustomerInfo customer, DateTime startAt, DateTime endAt,
        int numberOfDevices, CancellationToken ct)
    {
        var request = new Proto.NotifyEndOfDiscoveryRequest
        {
            StartAt = startAt.ToTimestamp(),
            EndAt = endAt.ToTimestamp(),
            NumberOfDevices = numberOfDevices,
            IsHpSds = customer?.IsHpSds ?? false
        };
        return Call(nameof(NotifyEndOfDiscovery),
            () => command.NotifyEndOfDiscoveryAsync(request, Options(ct, customer?.CustomerCode)));
    }

    public Task UpdateOperation(Guid operationId, OperationStatus operationStatus, string statusCode, string statusDetails,
        CancellationToken ct)
    {
        var request = new Proto.UpdateOperationRequest
        {
            Identifier = settings.Identifier() ?? string.Empty,
            OperationId = operationId.ToString(),
            Status = operationStatus,
            StatusCode = statusCode ?? string.Empty,
            StatusDetails = statusDetails ?? string.Empty
        };
        request.CustomerCodes.AddRange(settings.GetCustomerCode());
        return Call(nameof(UpdateOperation), () => command.UpdateOperationAsync(request, Options(ct)));
    }
}

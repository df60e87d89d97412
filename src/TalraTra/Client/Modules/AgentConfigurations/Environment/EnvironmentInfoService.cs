using System.Reflection;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.HttpProxyClient;

namespace TalraTra.Client.Modules.AgentConfigurations.Environment;

/// <summary>
/// Detects this machine's environment, networks and binaries, as far as the feature settings allow.
/// </summary>
public class EnvironmentInfoProvider : IEnvironmentInfoProvider
{
    private readonly ICustomerSettingsProvider settings;
    private readonly IHttpProxy httpProxy;

    public EnvironmentInfoProvider(ICustomerSettingsProvider settings, IHttpProxy httpProxy)
    {
        this.settings = settings;
        this.httpProxy = httpProxy;
    }

    public Task<EnvironmentInfo> Get(bool isEnvironmentInformationEnabled, bool isNetworkingInformationEnabled)
    {
        var hasProxy = !string.IsNullOrEmpty(settings.ProxyServer());
        var hasAuthProxy = hasProxy && !string.IsNullOrEmpty(settings.ProxyUsername());
        var otherInfo = !isEnvironmentInformationEnabled
            ? new Dictionary<string, string>()
            : OperatingSystem.IsWindows()
                ? EnvironmentDetector.GetWindowsEnvironment(hasProxy, hasAuthProxy)
                : EnvironmentDetector.GetNonWindowsEnvironment(hasProxy, hasAuthProxy);
        var networks = isNetworkingInformationEnabled ? DiscoverySubnets.GetNetworkInfo().ToArray() : Array.Empty<NetworkInfo>();

        var assembly = Assembly.GetExecutingAssembly();
        return Task.FromResult(new EnvironmentInfo(networks, otherInfo,
            assembly.GetName().Version?.ToString() ?? string.Empty,
            File.GetLastWriteTimeUtc(assembly.Location).ToString("s"),
            string.Empty, string.Empty, string.Empty, string.Empty,
            File.Exists(AppDirectory.SshCommandPath)));
    }

    public async Task<EndPointsInfo> GetEndPointsInfo(bool withHpSDS) => new(await httpProxy.TestEndPoints(withHpSDS));
}

public class EnvironmentInfoService : IEnvironmentInfoService
{
    private readonly IEnvironmentInfoProvider provider;
    private readonly ICustomerSettingsProvider settings;
    private readonly IGrpcProxy proxy;
    private readonly ILogger<EnvironmentInfoService> logger;

    public EnvironmentInfoService(IEnvironmentInfoProvider provider, ICustomerSettingsProvider settings, IGrpcProxy proxy,
        ILogger<EnvironmentInfoService> logger)
    {
        this.provider = provider;
        this.settings = settings;
        this.proxy = proxy;
        this.logger = logger;
    }

    /// <summary>
    /// A failed upload is logged; it is sent again at the next activation.
    /// </summary>
    public async Task Execute(RetrieveAndUploadEnvironmentInfoCommand command, CancellationToken ct)
    {
        try
        {
            var info = await provider.Get(settings.IsEnvironmentInformationEnabled(), settings.IsNetworkingInformationEnabled());
            await proxy.RegisterEnvironmentInfo(info, command.Customer, false, ct);
            logger.LogInformation("Environment information sent for customer {CustomerId}", command.Customer.Id.Value);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            logger.LogError(e, "Environment information of customer {CustomerId} not sent", command.Customer.Id.Value);
        }
    }

    public async Task Execute(UpsertBinaryVersionInfoCommand command, CancellationToken ct)
    {
        var info = await provider.Get(false, false);
        await proxy.RegisterEnvironmentInfo(info, command.Customer, true, ct);
    }

    public async Task Execute(CheckEndPointsCommand command, CancellationToken ct)
    {
        await proxy.PostEndPointsInfo(await provider.GetEndPointsInfo(command.WithHpSds), ct);
    }
}

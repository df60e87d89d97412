using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Utilities;

namespace TalraTra.Client.Modules.Connectors;

/// <summary>
/// Writes the connector's settings back to the settings files; the reload applies them at once,
/// the log level included.
/// </summary>
public class ConnectorsService : IConnectorsService
{
    private readonly IWritableOptions<WebProxySettings> proxyOptions;
    private readonly IWritableOptions<CustomerCodeProviderSettings> customerCodeOptions;
    private readonly IWritableOptions<EnabledFeaturesSettings> featuresOptions;
    private readonly IWritableOptions<SnmpAgentSettings> snmpAgentOptions;
    private readonly IWritableOptions<LogLevelSetting> logLevelOptions;
    private readonly ICryptService cryptService;
    private readonly ILogger<ConnectorsService> logger;

    public ConnectorsService(
        IWritableOptions<WebProxySettings> proxyOptions,
        IWritableOptions<CustomerCodeProviderSettings> customerCodeOptions,
        IWritableOptions<EnabledFeaturesSettings> featuresOptions,
        IWritableOptions<SnmpAgentSettings> snmpAgentOptions,
        IWritableOptions<LogLevelSetting> logLevelOptions,
        ICryptService cryptService,
        ILogger<ConnectorsService> logger)
    {
        this.proxyOptions = proxyOptions;
        this.customerCodeOptions = customerCodeOptions;
        this.featuresOptions = featuresOptions;
        this.snmpAgentOptions = snmpAgentOptions;
        this.logLevelOptions = logLevelOptions;
        this.cryptService = cryptService;
        this.logger = logger;
    }

    /// <summary>
    /// The proxy credentials are stored encrypted, as the backend client reads them.
    /// </summary>
    public Task Execute(SetProxyCommand setProxyCommand)
    {
        var model = setProxyCommand.ProxyModel;
        proxyOptions.Update(x =>
        {
            x.Host = model.Host;
            x.Port = model.Port;
            x.UserName = string.IsNullOrEmpty(model.UserName) ? model.UserName : cryptService.Encrypt(model.UserName);
            x.Password = string.IsNullOrEmpty(model.Password) ? model.Password : cryptService.Encrypt(model.Password);
        });
        return Task.CompletedTask;
    }

    public Task Execute(SetConnectorConfigCommand model)
    {
        customerCodeOptions.Update(x =>
        {
            x.BackendUrl = model.RemoteUrl;
            x.PollingInterval = model.PingInterval;
        });
        featuresOptions.Update(x => x.DisableMqtt = !model.UseMqtt);
        snmpAgentOptions.Update(x => x.UseBlocking = model.SnmpAgentUseBlocking);
        return Task.CompletedTask;
    }

    public Task Execute(SetServicesConfigurationCommand model)
    {
        featuresOptions.Update(x =>
        {
            x.DisableEnvironmentInformation = model.DisableEnvironmentInformation;
            x.DisableNetworkingInformation = model.DisableNetworkingInformation;
            x.DisableRemoteWs = model.DisableRemoteWs;
            x.DisableMqtt = model.DisableMqtt;
            x.DisableAutomaticUpdate = model.DisableAutomaticUpdate;
            x.DisableZebraUpdate = model.DisableZebraUpdate;
        });
        return Task.CompletedTask;
    }

    public Task Execute(string LogLevel)
    {
        if (!Enum.TryParse<Serilog.Events.LogEventLevel>(LogLevel, true, out var level))
        {
            throw new ArgumentException($"Unknown log level {LogLevel}", nameof(LogLevel));
        }

        logLevelOptions.Update(x => x.Default = level.ToString());
        logger.LogInformation("Log level set to {Level}", level);
        return Task.CompletedTask;
    }
}

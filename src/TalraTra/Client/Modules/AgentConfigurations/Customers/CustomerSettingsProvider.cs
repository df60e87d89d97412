/*
 * Exposes the client's configuration as one interface of getter methods, reading customer, proxy,
 * security and feature options through IOptionsMonitor. Each call reads CurrentValue, so changes
 * to the bound configuration show up on the next call; IdentifierGuid is the exception and keeps
 * its first result. Feature flags are stored as Disable switches and returned inverted, so an
 * absent setting means the feature is on. Some getters normalise their value: customer codes lose
 * duplicates and become an empty array when unset, and the system check interval falls back to a
 * default.
 */
using Microsoft.Extensions.Options;

namespace TalraTra.Client.Modules.AgentConfigurations.Customers;

public interface ICustomerSettingsProvider
{
    string[] GetCustomerCode();
    string BackendUrl();
    Guid IdentifierGuid();
    string Identifier();
    int PollingInterval();
    int CheckSystemIntervalHours();
    string ProxyServer();
    int ProxyPort();
    string ProxyPassword();
    string ProxyUsername();
    string Psk2fa();
    string CryptKey();
    string CryptIv();
    bool IsMqttEnabled();
    bool IsEnvironmentInformationEnabled();
    bool IsNetworkingInformationEnabled();
    bool IsRemoteWsEnabled();
    bool IsAutomaticUpdateEnabled();
    bool IsZebraUpdateEnabled();
}

public class CustomerSettingsProvider : ICustomerSettingsProvider
{
    private readonly IOptionsMonitor<CustomerCodeProviderSettings> options;
    private readonly IOptionsMonitor<WebProxySettings> proxyOptions;
    private readonly IOptionsMonitor<SecuritySettings> securityOptions;
    private readonly IOptionsMonitor<EnabledFeaturesSettings> featuresOptions;

    private Guid? _identifierGuid;

    public CustomerSettingsProvider(IOptionsMonitor<CustomerCodeProviderSettings> options,
        IOptionsMonitor<WebProxySettings> proxyOptions, IOptionsMonitor<SecuritySettings> securityOptions, 
        IOptionsMonitor<EnabledFeaturesSettings> featuresOptions)
    {
        this.options = options;
        this.proxyOptions = proxyOptions;
        this.securityOptions = securityOptions;
        this.featuresOptions = featuresOptions;
    }

    public string[] GetCustomerCode()
    {
        // A missing CustomerCodes entry binds as null; callers get an empty array instead.
        if (options.CurrentValue.CustomerCodes == null)
        {
            return Array.Empty<string>();
        }

        // Duplicates are removed and first-seen order is kept, e.g. ["A", "B", "A"] becomes ["A",
        // "B"].
        return options.CurrentValue.CustomerCodes.Distinct().ToArray();
    }

    public string BackendUrl()
    {
        return options.CurrentValue.BackendUrl;
    }

    public Guid IdentifierGuid()
    {
        // Parsed on the first call and cached; an unparsable or missing Identifier yields
        // Guid.Empty, which is cached as well.
        _identifierGuid ??= Guid.TryParse(Identifier(), out Guid guid) ? guid : Guid.Empty;

        return _identifierGuid.GetValueOrDefault();
    }

    public string Identifier()
    {
        return options.CurrentValue.Identifier;
    }

    public int PollingInterval()
    {
        return options.CurrentValue.PollingInterval;
    }

    public int CheckSystemIntervalHours()
    {
        int value = options.CurrentValue.CheckSystemIntervalHours;
        // Zero or negative hours fall back to 24, e.g. an unset value (0) gives 24 while 6 stays
        // 6.
        return value <= 0 ? 24 : value;
    }

    public string ProxyServer()
    {
        return proxyOptions.CurrentValue.Host;
    }

    public int ProxyPort()
    {
        return proxyOptions.CurrentValue.Port;
    }

    public string ProxyPassword()
    {
        return proxyOptions.CurrentValue.Password;
    }

    public string ProxyUsername()
    {
        return proxyOptions.CurrentValue.UserName;
    }

    public string Psk2fa()
    {
        return securityOptions.CurrentValue.Psk2fa;
    }

    public string CryptKey()
    {
        return securityOptions.CurrentValue.CryptKey;
    }

    public string CryptIv()
    {
        return securityOptions.CurrentValue.CryptIv;
    }

    public bool IsMqttEnabled()
    {
        // The Disable flag defaults to false, so MQTT counts as enabled unless configuration
        // disables it; the other Is...Enabled methods follow the same rule.
        return !featuresOptions.CurrentValue.DisableMqtt;
    }

    public bool IsEnvironmentInformationEnabled()
    {
        return !featuresOptions.CurrentValue.DisableEnvironmentInformation;
    }

    public bool IsNetworkingInformationEnabled()
    {
        return !featuresOptions.CurrentValue.DisableNetworkingInformation;
    }

    public bool IsRemoteWsEnabled()
    {
        return !featuresOptions.CurrentValue.DisableRemoteWs;
    }

    public bool IsAutomaticUpdateEnabled()
    {
        return !featuresOptions.CurrentValue.DisableAutomaticUpdate;
    }

    public bool IsZebraUpdateEnabled()
    {
        return !featuresOptions.CurrentValue.DisableZebraUpdate;
    }
}

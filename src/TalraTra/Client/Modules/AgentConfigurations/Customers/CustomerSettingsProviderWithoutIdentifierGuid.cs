/*
 * Answers ICustomerSettingsProvider by reading CurrentValue from four options monitors on every
 * call, so each getter reflects the configuration at call time rather than at construction.
 * Customer codes are deduplicated, the system-check interval gets a fallback, and the Disable
 * feature flags are inverted into enabled answers; the other getters pass values through
 * unchanged.
 */
using Microsoft.Extensions.Options;

using System.Linq;

namespace TalraTra.Client.Modules.AgentConfigurations.Customers;

public class CustomerSettingsProvider : ICustomerSettingsProvider
{
    private const int DEFAULT_CHECK_SYSTEM_INTERVAL_HOURS = 24;
    private readonly IOptionsMonitor<CustomerCodeProviderSettings> options;
    private readonly IOptionsMonitor<WebProxySettings> proxyOptions;
    private readonly IOptionsMonitor<SecuritySettings> securityOptions;
    private readonly IOptionsMonitor<EnabledFeaturesSettings> featuresOptions;

    public CustomerSettingsProvider(IOptionsMonitor<CustomerCodeProviderSettings> options, IOptionsMonitor<WebProxySettings> proxyOptions, IOptionsMonitor<SecuritySettings> securityOptions, IOptionsMonitor<EnabledFeaturesSettings> featuresOptions)
    {
        this.options = options;
        this.proxyOptions = proxyOptions;
        this.securityOptions = securityOptions;
        this.featuresOptions = featuresOptions;
    }

    /// <summary>
    /// A missing list gives an empty array instead of null; otherwise Distinct removes duplicates
    /// with the default case-sensitive string comparison, so codes A, B, A yield two entries while
    /// a and A stay separate.
    /// </summary>
    public string[] GetCustomerCode()
    {
        if (options.CurrentValue.CustomerCodes is null)
        {
            return new string[0];
        }
        return options.CurrentValue.CustomerCodes.Distinct().ToArray();
    }

    public string BackendUrl() => options.CurrentValue.BackendUrl;

    public string Identifier() => options.CurrentValue.Identifier;
    public int PollingInterval() => options.CurrentValue.PollingInterval;
    /// <summary>
    /// Zero or negative configured values, including an int left at its default, fall back to 24
    /// hours; for example 0 returns 24 and 6 returns 6.
    /// </summary>
    public int CheckSystemIntervalHours()
    {
        int currentValue = options.CurrentValue.CheckSystemIntervalHours;
        if (currentValue <= 0)
            return CustomerSettingsProvider.DEFAULT_CHECK_SYSTEM_INTERVAL_HOURS;

        return currentValue;
    }

    public string ProxyServer() => proxyOptions.CurrentValue.Host;

    public int ProxyPort() => proxyOptions.CurrentValue.Port;

    public string ProxyPassword() => proxyOptions.CurrentValue.Password;

    public string ProxyUsername() => proxyOptions.CurrentValue.UserName;

    public string Psk2fa() => securityOptions.CurrentValue.Psk2fa;

    public string CryptKey() => securityOptions.CurrentValue.CryptKey;

    public string CryptIv() => securityOptions.CurrentValue.CryptIv;

    /// <summary>
    /// Each feature check negates its Disable flag, so a flag left false reports the feature
    /// enabled and only a true value turns it off.
    /// </summary>
    public bool IsMqttEnabled() => !featuresOptions.CurrentValue.DisableMqtt;

    public bool IsEnvironmentInformationEnabled() => !featuresOptions.CurrentValue.DisableEnvironmentInformation;

    public bool IsNetworkingInformationEnabled() => !featuresOptions.CurrentValue.DisableNetworkingInformation;

    public bool IsRemoteWsEnabled() => !featuresOptions.CurrentValue.DisableRemoteWs;

    public bool IsAutomaticUpdateEnabled() => !featuresOptions.CurrentValue.DisableAutomaticUpdate;

    public bool IsZebraUpdateEnabled() => !featuresOptions.CurrentValue.DisableZebraUpdate;
}

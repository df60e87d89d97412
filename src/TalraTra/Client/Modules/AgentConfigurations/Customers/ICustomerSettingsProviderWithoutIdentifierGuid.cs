/*
 * Read-only getters for customer, backend, polling, proxy, security and feature-flag settings.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Customers;

public interface ICustomerSettingsProvider
{
    /// <summary>
    /// Returns an array, so more than one customer code can be configured.
    /// </summary>
    string[] GetCustomerCode();
    string BackendUrl();
    string Identifier();
    int PollingInterval();
    int CheckSystemIntervalHours();
    string ProxyServer();
    int ProxyPort();
    string ProxyPassword();
    string ProxyUsername();

    /// <summary>
    /// Pre Shared Key - 2Factor Authentication
    /// </summary>
    string Psk2fa();

    /// <summary>
    /// CryptKey, CryptIv and Psk2fa share names with the DCASecurity section that
    /// AppDirectory.CreateSecuritySettingsFile writes.
    /// </summary>
    string CryptKey();
    string CryptIv();
    bool IsMqttEnabled();
    bool IsEnvironmentInformationEnabled();
    bool IsNetworkingInformationEnabled();
    bool IsRemoteWsEnabled();
    bool IsAutomaticUpdateEnabled();
    bool IsZebraUpdateEnabled();
}

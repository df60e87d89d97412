/*
 * Declares read-only accessors for agent settings: backend address, identifiers, polling
 * intervals, proxy credentials, two-factor and encryption values, and feature switches.
 * Implementations decide where the values come from.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Customers
{
    public interface ICustomerSettingsProvider
    {
        /// <summary>
        /// Returns an array, so more than one code can be exposed at once.
        /// </summary>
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
}

namespace TalraTra.ConfigurationUtility.Modules.WritableConfiguration
{
    /// <summary>
    /// Defines methods for managing web proxy configurations in the TalraTra Client.
    /// </summary>
    public interface IWebProxyService
    {
        /// <summary>
        /// Configures the web proxy settings and updates the configuration files accordingly.
        /// This method reads existing proxy settings, allows updating them through user input,
        /// encrypts the proxy password, and saves the updated settings to the configuration files.
        /// </summary>
        Task RunProxyConfiguration();

        /// <summary>
        /// Deletes the proxy configurations.
        /// </summary>
        Task RunDeleteProxyConfiguration();
    }
}

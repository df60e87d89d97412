namespace TalraTra.ConfigurationUtility.Modules.WritableConfiguration
{
    /// <summary>
    /// Defines methods for updating and managing feature configurations in the TalraTra Client.
    /// </summary>
    public interface IFeatureService
    {
        /// <summary>
        /// Updates the feature configuration in the appsettings.json file.
        /// This method allows enabling or disabling features dynamically based on the provided configuration.
        /// It updates the necessary configuration files, restarts the DCA client service if needed, and
        /// optionally installs required dependencies based on the updated configuration.
        /// </summary>
        /// <returns>A task that represents the asynchronous update operation.</returns>
        Task RunFeatureConfiguration();
    }
}

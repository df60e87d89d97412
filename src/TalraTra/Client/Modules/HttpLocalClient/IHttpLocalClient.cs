namespace TalraTra.Client.Modules.HttpLocalClient
{
    /// <summary>
    /// Represents an interface for sending HTTP requests to a local agent.
    /// </summary>
    public interface IHttpLocalClient
    {
        /// <summary>
        /// Asynchronously sends a HTTP request to restart DCA client to a specified port and path.
        /// </summary>
        /// <param name="otpCode">The OTP code for the request.</param>
        public Task DcaClientRestart(string otpCode);

        /// <summary>
        /// Asynchronously sends a HTTP request to update the DCA Client to a specified port and path.
        /// </summary>
        /// <param name="module">The module to be updated.</param>
        /// <param name="otpCode">The OTP code for the request.</param>
        public Task DcaUpdate(string module, string otpCode);

        /// <param name="action">The Jamc update action. (Available options: check, update, status)</param>
        /// <param name="registrationKey">The registration key.</param>
        /// <param name="sdsStack">The Server address.</param>
        /// <param name="otpCode">The OTP code for the request.</param>
        public Task JamcUpdate(string action, string registrationKey, string sdsStack, string otpCode);


        /// <summary>
        /// Gets the Monitor and Build version
        /// </summary>
        public Task<(string Monitor, string Build)> GetMonitorBuildVersion();
    }
}

using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace TalraTra.Client.Modules.HttpLocalClient
{
    /// <summary>
    /// Calls the local monitor program. The HttpClient's base address is the setting
    /// Monitor:BaseUrl. A refused request (for example an invalid OTP code, answered 400) throws
    /// HttpRequestException.
    /// </summary>
    public class HttpLocalClient : IHttpLocalClient
    {
        private readonly HttpClient client;
        private readonly ILogger<HttpLocalClient> logger;

        public HttpLocalClient(HttpClient client, ILogger<HttpLocalClient> logger = null)
        {
            this.client = client;
            this.logger = logger ?? new NullLogger<HttpLocalClient>();
        }

        public async Task DcaClientRestart(string otpCode)
        {
            logger.LogInformation("Asking the monitor to restart the client");
            using var response = await client.PostAsJsonAsync("Dca/ClientRestart", new { OtpCode = otpCode });
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The monitor answers false when the module's identity check fails; that refusal throws
        /// InvalidOperationException.
        /// </summary>
        public async Task DcaUpdate(string module, string otpCode)
        {
            logger.LogInformation("Asking the monitor to update module {Module}", module);
            using var response = await client.PostAsJsonAsync("Dca/Update", new { Module = module, OtpCode = otpCode });
            response.EnsureSuccessStatusCode();
            if (!await response.Content.ReadFromJsonAsync<bool>())
            {
                throw new InvalidOperationException($"The monitor refused the update of module {module}");
            }
        }

        /// <summary>
        /// The monitor answers false when the action's script fails (or, for update, the identity
        /// check); that refusal throws InvalidOperationException.
        /// </summary>
        public async Task JamcUpdate(string action, string registrationKey, string sdsStack, string otpCode)
        {
            logger.LogInformation("Asking the monitor for Jamc action {Action}", action);
            using var response = await client.PostAsJsonAsync("Jamc/Update",
                new { Action = action, RegistrationKey = registrationKey, SdsStack = sdsStack, OtpCode = otpCode });
            response.EnsureSuccessStatusCode();
            if (!await response.Content.ReadFromJsonAsync<bool>())
            {
                throw new InvalidOperationException($"The monitor refused the Jamc action {action}");
            }
        }

        public async Task<(string Monitor, string Build)> GetMonitorBuildVersion()
        {
            var version = await client.GetFromJsonAsync<MonitorBuildVersion>("Monitor/BuildVersion");
            return (version?.Monitor, version?.Build);
        }

        private sealed record MonitorBuildVersion(string Monitor, string Build);
    }
}

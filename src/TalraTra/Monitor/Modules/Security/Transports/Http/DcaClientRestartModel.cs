using TalraTra.Validators;

namespace TalraTra.Monitor.Modules.Security.Transports.Http
{
    /// <summary>
    /// Request body for Dca/ClientRestart.
    /// </summary>
    public class DcaClientRestartModel
    {
        [OtpValidation]
        public string OtpCode { get; set; }
    }
}

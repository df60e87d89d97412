using TalraTra.Validators;

namespace TalraTra.Monitor.Modules.Security.Transports.Http
{
    /// <summary>
    /// Request body for Jamc/Update.
    /// </summary>
    public class JamcUpdateModel
    {
        /// <summary>
        /// check, update or status.
        /// </summary>
        public string Action { get; set; }

        public string? RegistrationKey { get; set; }

        /// <summary>
        /// The server address.
        /// </summary>
        public string? SdsStack { get; set; }

        [OtpValidation]
        public string OtpCode { get; set; }
    }
}

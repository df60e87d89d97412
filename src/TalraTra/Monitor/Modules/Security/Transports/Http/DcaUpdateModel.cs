/*
 * Binds the Update request body: Module must be present and non-empty, and OtpCode is checked by
 * OtpValidation.
 */
using System.ComponentModel.DataAnnotations;

using TalraTra.Validators;

namespace TalraTra.Monitor.Modules.Security.Transports.Http
{
    public class DcaUpdateModel
    {
        [Required]
        public string Module { get; set; }

        [OtpValidation]
        public string OtpCode { get; set; }
    }
}

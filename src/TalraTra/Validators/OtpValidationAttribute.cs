using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;
using OtpNet;
using TalraTra.Client.Modules.AgentConfigurations;

namespace TalraTra.Validators;

/// <summary>
/// Accepts only a time-based one-time password (RFC 6238: HMAC-SHA1, 30-second steps, 6 digits,
/// one step of clock drift either way) made from the pre-shared key Security:Psk2fa, which is
/// base32-encoded. A missing code or a missing key is invalid.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
public class OtpValidationAttribute : ValidationAttribute
{
    public OtpValidationAttribute() : base("Invalid OTP code")
    {
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        var options = validationContext.GetService(typeof(IOptionsMonitor<SecuritySettings>)) as IOptionsMonitor<SecuritySettings>;
        var psk2fa = options?.CurrentValue.Psk2fa;
        if (value is not string code || string.IsNullOrWhiteSpace(code) || string.IsNullOrWhiteSpace(psk2fa))
        {
            return new ValidationResult(ErrorMessageString);
        }

        byte[] key;
        try
        {
            key = Base32Encoding.ToBytes(psk2fa);
        }
        catch (ArgumentException)
        {
            return new ValidationResult(ErrorMessageString);
        }

        return new Totp(key).VerifyTotp(code, out _, VerificationWindow.RfcSpecifiedNetworkDelay)
            ? ValidationResult.Success
            : new ValidationResult(ErrorMessageString);
    }
}

/*
 * Options from the Security section: the Psk2fa value plus the CryptKey and CryptIv strings.
 */
namespace TalraTra.Client.Modules.AgentConfigurations;

public class SecuritySettings
{
    public static readonly string SectionName = "Security";

    public string Psk2fa { get; set; } = default!;

    public string CryptKey { get; set; } = default!;

    public string CryptIv { get; set; } = default!;
}

/*
 * Values bound from the "Security" section, saved to the separate security settings file rather
 * than the common one.
 */
namespace TalraTra.Client.Modules.AgentConfigurations
{
    public class SecuritySettings
    {
        public static readonly string SectionName = "Security";
        public string Psk2fa { get; set; }
        public string CryptKey { get; set; }
        public string CryptIv { get; set; }
    }
}

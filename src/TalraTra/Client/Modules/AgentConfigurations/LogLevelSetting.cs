/*
 * Binds the Default key under the nested "Serilog:MinimumLevel" section.
 */
namespace TalraTra.Client.Modules.AgentConfigurations
{
    public class LogLevelSetting
    {
        public static readonly string SectionName = "Serilog:MinimumLevel";

        public string Default { get; set; }
    }
}

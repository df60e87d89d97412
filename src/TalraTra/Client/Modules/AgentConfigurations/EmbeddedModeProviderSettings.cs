/*
 * Holds the embedded-mode options bound from the "EmbeddedModeProvider" section; any key missing
 * there keeps its default of false, null or zero.
 */
namespace TalraTra.Client.Modules.AgentConfigurations
{
    public class EmbeddedModeProviderSettings
    {
        public bool IsEnabled { get; set; }

        public string FileFolder { get; set; }
        
        public int MaxDegreesOfParallelism { get; set; }

        public int NrOfFilesToWork { get; set; }

        public string TableVersion { get; set; }

        public static readonly string SectionName = "EmbeddedModeProvider";
    }
} 

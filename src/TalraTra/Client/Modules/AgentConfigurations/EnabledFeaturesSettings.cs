/*
 * Feature switches from the "Features" section. Every flag defaults to false, so a feature stays
 * on unless its Disable flag is set to true.
 */
namespace TalraTra.Client.Modules.AgentConfigurations
{
    public class EnabledFeaturesSettings
    {
        public static readonly string SectionName = "Features";

        public bool DisableEnvironmentInformation { get; set; }
        public bool DisableNetworkingInformation { get; set; }
        public bool DisableRemoteWs { get; set; }
        public bool DisableMqtt { get; set; }
        public bool DisableAutomaticUpdate { get; set; }
        public bool DisableZebraUpdate { get; set; }
    }
}

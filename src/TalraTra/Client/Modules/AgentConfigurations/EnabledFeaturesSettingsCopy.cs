/*
 * Feature switches bound from the Features section; each one defaults to false, so every feature
 * stays on unless its Disable flag is set.
 */
namespace TalraTra.Client.Modules.AgentConfigurations;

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

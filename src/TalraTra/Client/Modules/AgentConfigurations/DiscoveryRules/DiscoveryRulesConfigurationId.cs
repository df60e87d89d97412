/*
 * Gives an integer identifier its own distinct record type.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;

/// <summary>
/// Records compare by Value, so equal integers give equal identifiers.
/// </summary>
public record DiscoveryRulesConfigurationId(int Value);

/*
 * Discovery rule access for callers, with retrieve-and-upsert commands for rules, overrides and
 * exclusions.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;

public interface IDiscoveryRulesService
{
    /// <summary>
    /// Unlike the other module services, no method here takes a cancellation token.
    /// </summary>
    Task<DiscoveryRulesConfiguration[]> GetAll();
    Task<CustomerExclusion[]> GetExclusions(int customerId);
    Task<CustomerOverride[]> GetOverrides(int customerId);
    Task DeleteAllByCustomerId(int customerId);
    Task DeleteAllExclusionsByCustomerId(int customerId);
    Task DeleteAllOverridesByCustomerId(int customerId);
    Task<DiscoveryRulesConfiguration> Get(DiscoveryRulesConfigurationId id);

    Task Execute(RetrieveAndUpsertDiscoveryRulesCommand command);
    Task Execute(RetrieveAndUpsertOverridesCommand command);
    Task Execute(RetrieveAndUpsertExclusionsCommand command);
}

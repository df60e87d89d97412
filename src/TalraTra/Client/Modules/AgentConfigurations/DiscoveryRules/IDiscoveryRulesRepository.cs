/*
 * Storage for discovery rule configurations and for each customer's exclusions and overrides, with
 * delete-all methods per customer.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;

public interface IDiscoveryRulesRepository
{
    Task<DiscoveryRulesConfiguration> Get(DiscoveryRulesConfigurationId id);
    Task<DiscoveryRulesConfiguration[]> GetAll();
    Task Insert(DiscoveryRulesConfiguration configuration);
    Task DeleteAll(int customerId);

    /// <summary>
    /// Exclusions and overrides are written as whole arrays, with the owning customer id passed
    /// separately from the items.
    /// </summary>
    Task InsertExclusions(CustomerExclusion[] exclusions, int customerId);
    Task<CustomerExclusion[]> GetExclusions(int customerId);
    Task DeleteAllExclusions(int customerId);

    Task InsertOverrides(CustomerOverride[] overrides, int customerId);
    Task<CustomerOverride[]> GetOverrides(int customerId);
    Task DeleteAllOverrides(int customerId);
}

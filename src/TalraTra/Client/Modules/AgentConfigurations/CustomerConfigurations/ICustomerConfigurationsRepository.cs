/*
 * Storage for customer configurations, keyed by CustomerConfigurationId, with bulk deletion by
 * customer.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

public interface ICustomerConfigurationsRepository
{
    Task<CustomerConfiguration> Get(CustomerConfigurationId id);
    Task<CustomerConfiguration[]> GetAll();
    Task Insert(CustomerConfiguration configuration);
    Task DeleteAll(int customerId);
}

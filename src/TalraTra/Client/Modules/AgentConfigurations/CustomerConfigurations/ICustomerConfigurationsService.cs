/*
 * Customer configuration access for callers. Each method takes a cancellation token, and there is
 * a command that retrieves and upserts configurations.
 */
using TalraTra.Client.Modules.AgentConfigurations.Customers;

namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

public interface ICustomerConfigurationsService
{
    Task<CustomerConfiguration> Get(CustomerConfigurationId id, CancellationToken ct);
    Task<CustomerConfiguration[]> GetAll(CancellationToken ct);
    Task Execute(RetrieveAndUpsertCustomerConfigurationsCommand command, CancellationToken ct);
    Task DeleteAllByCustomerId(int customerId, CancellationToken ct);
    Task Insert(CustomerConfiguration customerConfiguration, CancellationToken ct);
    /// <summary>
    /// Takes a whole CustomerInfo rather than an id, and returns an array of the configurations it
    /// selects.
    /// </summary>
    Task<CustomerConfiguration[]> GetChangedConfigurations(CustomerInfo customerInfo, CancellationToken ct);
}

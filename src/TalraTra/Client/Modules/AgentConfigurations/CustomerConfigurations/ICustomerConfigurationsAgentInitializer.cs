/*
 * Contract for running per-customer configuration setup before the agent uses that customer.
 */
using TalraTra.Client.Modules.AgentConfigurations.Customers;

namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

public interface ICustomerConfigurationsAgentInitializer
{
    Task Initialize(CustomerInfo customer, CancellationToken ct);
}

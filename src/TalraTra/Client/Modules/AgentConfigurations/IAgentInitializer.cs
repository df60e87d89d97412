/*
 * Contract for per-customer agent setup, given the full CustomerInfo.
 */
using TalraTra.Client.Modules.AgentConfigurations.Customers;

namespace TalraTra.Client.Modules.AgentConfigurations;

public interface IAgentInitializer
{
    Task Initialize(CustomerInfo customer, CancellationToken ct);
}

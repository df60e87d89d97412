using TalraTra.Client.Modules.AgentConfigurations.Customers;

namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

/// <summary>
/// Replaces the customer's stored configurations with the backend's.
/// </summary>
public record RetrieveAndUpsertCustomerConfigurationsCommand(CustomerInfo Customer);

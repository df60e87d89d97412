using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;

namespace TalraTra.Client.Modules.AgentConfigurations.Tenants;

public record TenantId(Guid Value)
{
    public static TenantId From(string value) => new(Guid.Parse(value));

    public override string ToString() => Value.ToString();
}

/// <summary>
/// One customer configuration of a customer, with the discovery rules it uses.
/// </summary>
public record Tenant(
    TenantId Id,
    int CustomerId,
    CustomerConfigurationId CustomerConfigurationId,
    DiscoveryRulesConfigurationId DiscoveryRulesId);

/// <summary>
/// Rebuilds the tenants from the stored customers and their configurations.
/// </summary>
public record ActivateTenantsCommand;

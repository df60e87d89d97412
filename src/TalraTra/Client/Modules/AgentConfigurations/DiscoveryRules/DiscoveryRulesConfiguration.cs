using TalraTra.Common.Rules;
using TalraTra.Common.Rules.Definition;

namespace TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;

/// <summary>
/// The discovery rules of one customer: brand rules and the MIB rules that find a MAC address.
/// </summary>
public record DiscoveryRulesConfiguration(
    DiscoveryRulesConfigurationId Id,
    int CustomerId,
    IEnumerable<BrandDiscoveryRule> BrandDiscoveryRules,
    IMacAddressDiscoveryRules MacAddressDiscoveryRules);

/// <summary>
/// A device the customer asked to leave out of discovery; any non-empty field that matches excludes it.
/// </summary>
public record CustomerExclusion(string IpAddress, string SerialNumber, string MacAddress, string Hostname);

/// <summary>
/// Brand and model to use for the device with this MAC or IP address.
/// </summary>
public record CustomerOverride(string MacAddressOrIpAddress, string Brand, string Model);

public record RetrieveAndUpsertDiscoveryRulesCommand(Customers.CustomerInfo Customer);
public record RetrieveAndUpsertExclusionsCommand(Customers.CustomerInfo Customer);
public record RetrieveAndUpsertOverridesCommand(Customers.CustomerInfo Customer);

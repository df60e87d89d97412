
/*
 * Bundles the MAC address and brand discovery rule sets into one immutable record.
 */
namespace TalraTra.Common.Rules.Definition;

public record DiscoveryRules(IMacAddressDiscoveryRules MacAddressDiscoveryRules,
                             IBrandDiscoveryRules      BrandDiscoveryRules) : IDiscoveryRules;

/*
 * A positional record that groups one brand's discovery data: MAC address strings, OID lists, and
 * nested model, override and extended rule sets.
 */
using TalraTra.Common.Rules.Definition;

namespace TalraTra.Common.Rules;

public record BrandDiscoveryRule(
    string Brand,
    string[] MacAddresses,
    string[] DiscoveryOids,
    string[] ModelOids,
    ModelDiscoveryRule[] ModelDiscoveryRules,
    string[] WakeUpOids,
    ModelOverridesDiscoveryRule[] OverridesDiscoveryRules,
    ExtendedDiscoveryRules ProductNumberDiscoveryRules,
    ExtendedDiscoveryRules SpecificModelDiscoveryRules
) : IBrandDiscoveryRule;

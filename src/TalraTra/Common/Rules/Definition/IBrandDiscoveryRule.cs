/*
 * Declares a per-brand discovery rule: the brand's MAC prefixes, its OID lists, and the nested
 * model, override and extended rule sets that go with it.
 */
using SyriVik.Snmp.Command;

namespace TalraTra.Common.Rules.Definition;

public interface IBrandDiscoveryRule
{
    string Brand { get; }
    string[] MacAddresses { get; }
    string[] DiscoveryOids { get; }
    string[] ModelOids { get; }
    ModelDiscoveryRule[]  ModelDiscoveryRules { get;}
    string[] WakeUpOids { get; }
    ModelOverridesDiscoveryRule[] OverridesDiscoveryRules { get; }
    ExtendedDiscoveryRules ProductNumberDiscoveryRules { get; }
    ExtendedDiscoveryRules SpecificModelDiscoveryRules { get; }
}

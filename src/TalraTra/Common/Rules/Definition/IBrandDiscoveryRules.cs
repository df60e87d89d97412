/*
 * Declares the brand rule collection: MAC-based lookups, the rule named COMMON, full enumeration,
 * and Exclude/Include, which return collections filtered by brand.
 */
using SyriVik.ServerAgent.Basic;
using SyriVik.Snmp;
using System.Collections.Generic;

namespace TalraTra.Common.Rules.Definition
{
    public interface IBrandDiscoveryRules
    {
        bool AnyBrandUseThisMac(MacAddress deviceMac);
        IBrandDiscoveryRule FindRuleForMac(MacAddress macAddress);
        IBrandDiscoveryRule FindCommon();
        IEnumerable<IBrandDiscoveryRule> All();
        IBrandDiscoveryRules Exclude(IEnumerable<Brand> brands);
        IBrandDiscoveryRules Include(IEnumerable<Brand> brands);
    }
}

/*
 * Keeps list copies of the MAC address and brand rules. Brand lookups match a device MAC against
 * each brand's prefixes or pick the rule named COMMON. Exclude and Include build new filtered
 * collections and leave this one unchanged.
 */
using SyriVik.ServerAgent.Basic;
using SyriVik.Snmp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalraTra.Common.Rules.Definition;

public class MacAddressDiscoveryRules : IMacAddressDiscoveryRules
{
    private readonly IList<IMacAddressDiscoveryRule> macAddressDiscoveryRules;

    public MacAddressDiscoveryRules(IEnumerable<IMacAddressDiscoveryRule> macAddressDiscoveryRules)
    {
        this.macAddressDiscoveryRules = macAddressDiscoveryRules.ToList();
    }

    public IEnumerable<IMacAddressDiscoveryRule> All()
    {
        return this.macAddressDiscoveryRules;
    }

    public IEnumerable<IMacAddressDiscoveryRule> OrderById()
    {
        // Sorting is lazy and repeats on each enumeration; OrderBy is stable, so rules with the
        // same Id keep their list order.
        return macAddressDiscoveryRules.OrderBy(x => x.Id);
    }
}

public class BrandDiscoveryRules : IBrandDiscoveryRules
{
    private readonly IList<IBrandDiscoveryRule> brandDiscoveryRules;

    public BrandDiscoveryRules(IEnumerable<IBrandDiscoveryRule> brandDiscoveryRules)
    {
        this.brandDiscoveryRules = brandDiscoveryRules.ToList();
    }

    public IEnumerable<IBrandDiscoveryRule> All()
    {
        return this.brandDiscoveryRules;
    }

    private IBrandDiscoveryRule FindRuleForMacStart(string macStart)
    {
        // Prefixes must match exactly and case-sensitively; the first rule in list order wins, and
        // null is returned if none matches.
        return this.brandDiscoveryRules.FirstOrDefault(m => m.MacAddresses.Contains(macStart));
    }

    public IBrandDiscoveryRule FindCommon()
    {
        // The brand name is upper-cased before comparing, so "Common" also matches; returns null
        // when no such rule exists.
        return this.brandDiscoveryRules.FirstOrDefault(m => m.Brand.ToUpper() == "COMMON");
    }

    public bool AnyBrandUseThisMac(MacAddress deviceMac)
    {
        // Any matching rule counts, also when several brands list the prefix. The address itself
        // is compared as given, only the prefix is upper-cased.
        var brandDiscoveryRule = brandDiscoveryRules.Where(p => p.MacAddresses.Any(y => deviceMac.Value.StartsWith(y.ToUpper()))).FirstOrDefault();

        if (brandDiscoveryRule == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Value needs at least 8 characters, or Substring throws. Unlike AnyBrandUseThisMac, this
    /// compares the exact 8-character start, so a prefix of another length or case can pass one
    /// check and fail the other.
    /// </summary>
    public IBrandDiscoveryRule FindRuleForMac(MacAddress macAddress)
    {
        // First 8 digit of Universal Address (OUI Prefix).
        var macStart = macAddress.Value.Substring(0, 8);

        return FindRuleForMacStart(macStart);
    }

    public IBrandDiscoveryRules Exclude(IEnumerable<Brand> brands)
    {
        var brandNames = brands.Select(p => p.Name);
        // Brand names compare case-sensitively; with no brands given, Exclude keeps every rule and
        // Include keeps none.
        return new BrandDiscoveryRules(brandDiscoveryRules.Where(p => !brandNames.Contains(p.Brand)).ToList());
    }

    public IBrandDiscoveryRules Include(IEnumerable<Brand> brands)
    {
        var brandNames = brands.Select(p => p.Name);
        return new BrandDiscoveryRules(brandDiscoveryRules.Where(p => brandNames.Contains(p.Brand)).ToList());
    }
}

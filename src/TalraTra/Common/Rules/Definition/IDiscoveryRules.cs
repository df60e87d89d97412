/*
 * Groups the MAC address rules and the brand rules into one discovery rule set.
 */
using SyriVik.Snmp;
using SyriVik.Snmp.Command;

namespace TalraTra.Common.Rules.Definition;

public interface IDiscoveryRules
{
    IMacAddressDiscoveryRules MacAddressDiscoveryRules { get; }
    IBrandDiscoveryRules BrandDiscoveryRules { get; }
}

/*
 * Lets callers obtain a FindPrinterByRuleService as its interface, passing the brand discovery
 * rules, a function that takes a MAC address from SNMP results, and those results.
 */
using TalraTra.Common.Rules.Definition;
using TalraTra.Common.Services.Definition;

using SyriVik.Snmp;
using SyriVik.Snmp.Command;

namespace TalraTra.Common.Services
{
    /// <summary>
    /// Gives access to the internal service type from outside the assembly.
    /// </summary>
    public class FindPrinterByRuleServiceFactory
    {
        public static IFindPrinterByRuleService Create(
            IBrandDiscoveryRules brandDiscoveryRules,
            Func<ISnmpCommandPerformer.ISnmpCommandsResult, MacAddress> findMac,
            ISnmpCommandPerformer.ISnmpCommandsResult snmpCommandsResult
            )
        {
            // Each call builds a new service, so no instance is cached or shared between callers.
            return new FindPrinterByRuleService(brandDiscoveryRules, findMac, snmpCommandsResult);
        }
    }
}

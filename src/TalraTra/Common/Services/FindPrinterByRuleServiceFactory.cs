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
        public static IFindPrinterByRuleService2 Create(
            IBrandDiscoveryRules brandDiscoveryRules,
            Func<ISnmpCommandPerformer.ISnmpCommandsResult, MacAddress> FindMac,
            ISnmpCommandPerformer.ISnmpCommandsResult snmpCommandsResult
            )
        {
            return new FindPrinterByRuleService2(brandDiscoveryRules, FindMac, snmpCommandsResult);
        }
    }
}

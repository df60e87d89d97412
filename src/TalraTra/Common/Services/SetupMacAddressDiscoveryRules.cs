using TalraTra.Common.Rules.Definition;
using TalraTra.Common.Services.Definition;
using SyriVik.Snmp.Definition.Mib;

using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using static SyriVik.Snmp.Definition.Mib.OidRef;

namespace TalraTra.Common.Services;

public static class SetupMacAddressDiscoveryRules
{
    //Data I have encountered that leaading some value and then hexa( Example PH-B871x) at the end not using this opportunity ( not a valid MAC)
    //(OID: .1.3.6.1.2.1.2.2.1.6)(prefix between 6-62 and -- Other weird list: 7,62,71,1)
    internal static IMacAddressDiscoveryRule SetupRulesStandard(int ruleId)
    {
        // Only ifTable rows whose ifType is one of these values are read for ifPhysAddress; other
        // interface types are skipped.
        var oidToSearchValues = new[] { 6, 7, 62, 71, 1 };

        return new MacAddressDiscoveryRule
            (ruleId, ifTable.ifType, oidToSearchValues, ifTable.ifPhysAddress);
    }

    //Work for Zebra
    //Example of 10955 Use it
    //(OID: .1.3.6.1.4.1.10642.20.10.20.5.2.1.2)[Zebra] (Stable)
    private static readonly string ZebraOidToWalk = "1.3.6.1.4.1.10642.20.10.20.5.2.1.2";
    /// <summary>
    /// Walks and reads the same column, with no filter values, so every row returned is a
    /// candidate.
    /// </summary>
    private static IMacAddressDiscoveryRule SetupRulesZebra(int ruleId)
    => new MacAddressDiscoveryRule
            (ruleId, ZebraOidToWalk, [], ZebraOidToWalk);

    private static readonly string Ipv6OidToWalk = "1.3.6.1.2.1.55.1.5.1.8";
    /// <summary>
    /// Same shape as the Zebra rule: one column walked and read, with no filter.
    /// </summary>
    private static IMacAddressDiscoveryRule SetupRulesIPv6(int ruleId)
    => new MacAddressDiscoveryRule
            (ruleId, Ipv6OidToWalk, [], Ipv6OidToWalk);

    public static IEnumerable<IMacAddressDiscoveryRule>
        GetRules()
    {
        // Ids follow yield order, so Zebra gets 0, Standard 1 and IPv6 2; callers sort by Id,
        // which keeps this order. The counter lives per enumeration, so each walk of GetRules
        // starts again at 0.
        var ruleId = 0;
        int nextId() => ruleId++;

        yield return SetupRulesZebra(nextId());
        yield return SetupRulesStandard(nextId());
        yield return SetupRulesIPv6(nextId());
    }

    public static List<IMacAddressDiscoveryRule>
        SetupRules() => GetRules().ToList();

    private record MacAddressDiscoveryRule(int Id, string OidToSearchPath,
         int[] OidToSearchValues,
        string OidToDestination): IMacAddressDiscoveryRule;
}

/*
 * Finds a device's MAC address over SNMP by building walk commands from discovery rules, running
 * them through the given performer, and then reading candidate MACs back one rule at a time in Id
 * order. The caller's predicate picks the first MAC that any brand uses. Otherwise the first
 * candidate found is returned, or null if no rule yields any. Overloads without rules fall back to
 * the default set from SetupMacAddressDiscoveryRules, and each async overload builds its commands
 * and reads its results from that same set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using SyriVik.Snmp;
using SyriVik.Snmp.Command;

using TalraTra.Common.Rules.Definition;
using TalraTra.Common.Services.Definition;

namespace TalraTra.Common.Services;

//Implementation
internal class TryGetMacFromMibService(IMacAddressDiscoveryService macAddressDiscoveryService) :
    ITryGetMacFromMibService
{
    public IEnumerable<ISnmpCommandPerformer.ISnmpCommand> GetWalkOidsForMacDiscovery(IMacAddressDiscoveryRules? macAddressDiscoveryRules = null)
    {
        // A null argument means the defaults: a fresh enumeration of GetRules, so the Ids start
        // again at 0.
        macAddressDiscoveryRules ??= new MacAddressDiscoveryRules(SetupMacAddressDiscoveryRules.GetRules());//Use default;

        return macAddressDiscoveryService.GetSnmpCommands(macAddressDiscoveryRules.OrderById());
    }

    public async Task<MacAddress?> TryGetMacFromMibAsync(IMacAddressDiscoveryRules macAddressDiscoveryRules, Func<MacAddress, bool> anyBrandUseThisMac, ISnmpCommandPerformer snmpCommandPerformer, CancellationToken ct)
    {
        var walkCommands = GetWalkOidsForMacDiscovery(macAddressDiscoveryRules);

        var commandResult = await snmpCommandPerformer.PerformSnmpJob(walkCommands, ct).ConfigureAwait(false);
        return TryGetMacFromMib(macAddressDiscoveryRules, anyBrandUseThisMac, commandResult);
    }

    public MacAddress? TryGetMacFromMib(IMacAddressDiscoveryRules macAddressDiscoveryRules, Func<MacAddress, bool> anyBrandUseThisMac, ISnmpCommandPerformer.ISnmpCommandsResult snmpCommandsResult)
    {
        MacAddress? firstMac = null;
        bool Use(MacAddress mac) => anyBrandUseThisMac(mac);
        // Rules are tried in Id order, so a usable MAC from an earlier rule beats one from any
        // later rule.
        foreach (var rule in macAddressDiscoveryRules.OrderById())
        {
            var resultFromOneRule = macAddressDiscoveryService.GetMacAddressesForRule(rule, snmpCommandsResult);
            foreach (var mac in resultFromOneRule)
            {
                // Keeps the very first candidate as the fallback. For example, if rule 0 yields m1
                // and m2, rule 1 yields m3, and only m3 passes, then m3 is returned; if none pass,
                // m1 is returned.
                firstMac ??= mac;
                if (Use(mac))
                    return mac;
            }
        }

        // This is null only when no rule produced any MAC.
        return firstMac;
    }

    public MacAddress? TryGetMacFromMib(Func<MacAddress, bool> anyBrandUseThisMac, ISnmpCommandPerformer.ISnmpCommandsResult snmpCommandsResult)
    {
        return TryGetMacFromMib(new MacAddressDiscoveryRules(SetupMacAddressDiscoveryRules.GetRules()), anyBrandUseThisMac, snmpCommandsResult);
    }

    public async Task<MacAddress?> TryGetMacFromMibAsync(Func<MacAddress, bool> anyBrandUseThisMac, ISnmpCommandPerformer snmpCommandPerformer, CancellationToken ct)
    {
        var walkCommands = GetWalkOidsForMacDiscovery();

        var commandResult = await snmpCommandPerformer.PerformSnmpJob(walkCommands, ct).ConfigureAwait(false);
        return TryGetMacFromMib(anyBrandUseThisMac, commandResult);
    }
}

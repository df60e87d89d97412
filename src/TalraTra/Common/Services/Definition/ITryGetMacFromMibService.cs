using SyriVik.Snmp;
using SyriVik.Snmp.Command;
using TalraTra.Common.Rules.Definition;

namespace TalraTra.Common.Services.Definition;

/// <summary>
/// Finds a printer's MAC address in its MIB by the MAC discovery rules.
/// </summary>
public interface ITryGetMacFromMibService
{
    IEnumerable<ISnmpCommandPerformer.ISnmpCommand> GetWalkOidsForMacDiscovery(IMacAddressDiscoveryRules? macAddressDiscoveryRules = null);

    Task<MacAddress?> TryGetMacFromMibAsync(IMacAddressDiscoveryRules macAddressDiscoveryRules, Func<MacAddress, bool> anyBrandUseThisMac, ISnmpCommandPerformer snmpCommandPerformer, CancellationToken ct);

    MacAddress? TryGetMacFromMib(IMacAddressDiscoveryRules macAddressDiscoveryRules, Func<MacAddress, bool> anyBrandUseThisMac, ISnmpCommandPerformer.ISnmpCommandsResult snmpCommandsResult);

    MacAddress? TryGetMacFromMib(Func<MacAddress, bool> anyBrandUseThisMac, ISnmpCommandPerformer.ISnmpCommandsResult snmpCommandsResult);

    Task<MacAddress?> TryGetMacFromMibAsync(Func<MacAddress, bool> anyBrandUseThisMac, ISnmpCommandPerformer snmpCommandPerformer, CancellationToken ct);
}

/// <summary>
/// The SNMP reads one MAC discovery rule needs, and the MAC addresses its results hold.
/// </summary>
public interface IMacAddressDiscoveryService
{
    IEnumerable<ISnmpCommandPerformer.ISnmpCommand> GetSnmpCommands(IMacAddressDiscoveryRule macRule);

    IEnumerable<ISnmpCommandPerformer.ISnmpCommand> GetSnmpCommands(IEnumerable<IMacAddressDiscoveryRule> macAddressDiscoveryRules);

    IEnumerable<MacAddress> GetMacAddressesForRule(IMacAddressDiscoveryRule macRule, ISnmpCommandPerformer.ISnmpCommandsResult snmpCommandsResult);
}

/*
 * Bundles everything one discovery run needs: target address, basis, credentials, rules, customer
 * exclusions and overrides, plus a cancellation token.
 */
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.Snmp.PridaNor;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;

namespace TalraTra.Client.Modules.CommandHandlers;

/// <summary>
/// Record equality compares the list and arrays by reference, so commands built from separate but
/// identical collections are unequal.
/// </summary>
public record ExecuteDiscoveryCommand(
    SnmpAddress address,
    DiscoveryBasis discoveryBasis,
    List<Credential> genericCredentials,
    DiscoveryRulesConfiguration discoveryRules,
    CustomerExclusion[] excluded,
    CustomerOverride[] overrides,
    CancellationToken ct);

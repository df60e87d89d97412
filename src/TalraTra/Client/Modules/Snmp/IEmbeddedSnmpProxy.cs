/*
 * Printer discovery and OID scanning for the proxy that IEmbeddedSnmpProxyFactory creates:
 * discovery takes a customer configuration, discovery rules, exclusions, overrides and an IP
 * address, and Scan returns OidValue[].
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using TalraTra.Snmp.Definition;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;

namespace TalraTra.Client.Modules.Snmp;

public interface IEmbeddedSnmpProxy
{
    /// <summary>
    /// Returns IAsyncEnumerable, so printers are yielded as the caller iterates and ct can end the
    /// sequence early.
    /// </summary>
    IAsyncEnumerable<Printer> DiscoverPrinters
    (
        CustomerConfiguration customerConfiguration,
        DiscoveryRulesConfiguration discoveryRules,
        CustomerExclusion[] excluded,
        CustomerOverride[] overrides,
        string ipAddress,
        CancellationToken ct
    );

    Task<OidValue[]> Scan(IEnumerable<SnmpOid> oids, CustomerConfiguration customerConfiguration, CancellationToken ct);
}

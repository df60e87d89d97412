/*
 * SNMP side of discovery and scanning: a discovery run for a customer, discovery of one address,
 * an online check, a category scan of a printer's OIDs, and probes for a MAC address and for brand
 * and model. DiscoverPrinter takes an SnmpAddress and puts ct last, so a lambda over the other
 * arguments fits the delegate IDiscoverPrinterBatchService expects, and TryGetBrandAndModel takes
 * the IpTesterResult that IIpTesterAsync returns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.Snmp.PridaNor;

namespace TalraTra.Client.Modules.Snmp;

public interface ISnmpProxy
{
    /// <summary>
    /// ipAddress is optional and follows the token, so callers may pass only the first four
    /// arguments.
    /// </summary>
    Task<DiscoverPrintersResult> DiscoverPrintersAsync
    (
        CustomerConfiguration customerConfiguration,
        Tenant tenant,
        CustomerInfo customerInfo,
        CancellationToken ct,
        string ipAddress = ""
    );

    Task<DiscoveryPrinter> DiscoverPrinter
    (
        SnmpAddress address,
        DiscoveryBasis discoveryBasis,
        List<Credential> genericCredentials,
        DiscoveryRulesConfiguration discoveryRules,
        CustomerExclusion[] excluded,
        CustomerOverride[] overrides,
        CancellationToken ct
    );

    Task<bool> IsPrinterOnlineAsync(ICommonParm common, IEnumerable<SnmpOid> oids, CancellationToken ct);

    /// <summary>
    /// Takes the OidRegistryCategories value alongside the printer and OIDs, unlike
    /// IEmbeddedSnmpProxy.Scan, which takes only OIDs and configuration.
    /// </summary>
    Task<OidValue[]> Scan
    (
        OidRegistryCategories category,
        Printer printer,
        IEnumerable<SnmpOid> oids,
        CustomerConfiguration customerConfiguration,
        CancellationToken ct
    );

    Task<SyriVik.Snmp.MacAddress> TryGetMacFromMib(
        Printer printer,
        CustomerConfiguration customerConfiguration,
        DiscoveryRulesConfiguration discoveryRules,
        CancellationToken ct
    );

    Task<BrandAndModel> TryGetBrandAndModel(
        IpTesterResult device,
        DiscoveryRulesConfiguration discoveryRules,
        CustomerConfiguration customerConfiguration,
        CustomerOverride[] overrides,
        CancellationToken ct
    );
}

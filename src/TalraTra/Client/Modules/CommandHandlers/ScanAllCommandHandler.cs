/*
 * Binds the shared scan handling in ScanCommandHandler to ScanAllCommand. The constructor passes
 * each of its seven services and the logger to the base unchanged. The class itself adds only the
 * OID registry category.
 */
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.Snmp;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;

namespace TalraTra.Client.Modules.CommandHandlers
{
    public class ScanAllCommandHandler : ScanCommandHandler<ScanAllCommand>
    {
        /// <summary>
        /// The logger is typed on the generic base, ScanCommandHandler&lt;ScanAllCommand&gt;,
        /// rather than on this class.
        /// </summary>
        public ScanAllCommandHandler(
                    IPrintersService printersService,
                    IOidRegistriesService registriesService,
                    ISnmpProxy snmpProxy,
                    IPrinterOidsService printerOidsService,
                    ITenantsService tenantsService,
                    ICustomerConfigurationsService customerConfigurationService,
                    IDiscoveryRulesService discoveryRulesService,
                    ILogger<ScanCommandHandler<ScanAllCommand>> logger) : base(
                        printersService,
                        registriesService,
                        snmpProxy,
                        printerOidsService,
                        tenantsService,
                        customerConfigurationService,
                        discoveryRulesService,
                        logger)
        {
        }

        /// <summary>
        /// Overrides the base's Category with All, the registry category this handler supplies.
        /// </summary>
        protected override OidRegistryCategories Category => OidRegistryCategories.All;
    }
}

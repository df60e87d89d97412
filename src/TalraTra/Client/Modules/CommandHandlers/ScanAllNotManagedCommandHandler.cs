/*
 * Binds the shared scan handling in ScanCommandHandler to ScanAllNotManagedCommand and forwards
 * each constructor dependency to the base unchanged. It returns the same Category, All, as
 * ScanAllCommandHandler. In the code shown, the two handlers therefore differ only by the command
 * type they accept.
 */
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.Snmp;

namespace TalraTra.Client.Modules.CommandHandlers
{
    public class ScanAllNotManagedCommandHandler : ScanCommandHandler<ScanAllNotManagedCommand>
    {
        /// <summary>
        /// As in ScanAllCommandHandler, the logger is typed on the closed generic base,
        /// ScanCommandHandler&lt;ScanAllNotManagedCommand&gt;, rather than on this class.
        /// </summary>
        public ScanAllNotManagedCommandHandler(
                    IPrintersService printersService,
                    IOidRegistriesService registriesService,
                    ISnmpProxy snmpProxy,
                    IPrinterOidsService printerOidsService,
                    ITenantsService tenantsService,
                    ICustomerConfigurationsService customerConfigurationService,
                    IDiscoveryRulesService discoveryRulesService,
                    ILogger<ScanCommandHandler<ScanAllNotManagedCommand>> logger) : base(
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

        protected override OidRegistryCategories Category => OidRegistryCategories.All;
    }
}

/*
 * Ties ScanAttributesCommand to the generic ScanCommandHandler base class. The constructor adds
 * nothing of its own and only hands its services to the base. The one value this class sets itself
 * is the Category override, so changing what this command scans starts there.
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
    /// <summary>
    /// Runs the shared scan logic from ScanCommandHandler for ScanAttributesCommand, restricted to
    /// the attribute OIDs.
    /// </summary>
    public class ScanAttributesCommandHandler : ScanCommandHandler<ScanAttributesCommand>
    {
        /// <summary>
        /// Every service is passed to the base unchanged and in the same order. The logger's type
        /// argument is the generic base class closed over ScanAttributesCommand, not this class, so
        /// the logger has to be supplied as that type. Unlike LoadPaperCutCommandHandler, it has no
        /// null default.
        /// </summary>
        public ScanAttributesCommandHandler(
                    IPrintersService printersService,
                    IOidRegistriesService registriesService,
                    ISnmpProxy snmpProxy,
                    IPrinterOidsService printerOidsService,
                    ITenantsService tenantsService,
                    ICustomerConfigurationsService customerConfigurationService,
                    IDiscoveryRulesService discoveryRulesService,
                    ILogger<ScanCommandHandler<ScanAttributesCommand>> logger) : base(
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
        /// Limits the base scan to the Attributes category of the OID registry instead of All.
        /// </summary>
        protected override OidRegistryCategories Category => OidRegistryCategories.Attributes;
    }
}

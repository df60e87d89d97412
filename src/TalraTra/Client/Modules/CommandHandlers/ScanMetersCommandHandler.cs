/*
 * Scans printer meter values through the generic scan handler. Every dependency is passed to the
 * base class unchanged, and the only behaviour added here is the registry category the base works
 * with.
 */
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.Snmp;
using Microsoft.Extensions.Logging;


namespace TalraTra.Client.Modules.CommandHandlers;

public class ScanMetersCommandHandler : ScanCommandHandler<ScanMetersCommand>
{


    public ScanMetersCommandHandler(IPrintersService printersService,
        IOidRegistriesService registriesService,
        ISnmpProxy snmpProxy,
        IPrinterOidsService printerOidsService,
        ITenantsService tenantsService,
        ICustomerConfigurationsService customerConfigurationService,
        IDiscoveryRulesService discoveryRulesService,
        ILogger<ScanCommandHandler<ScanMetersCommand>> logger) :
        base(printersService, registriesService, snmpProxy, printerOidsService, tenantsService, customerConfigurationService, discoveryRulesService, logger)
    {
    }


    /// <summary>
    /// Meters is the OID registry category this handler scans. The supplies handler differs only in
    /// this value.
    /// </summary>
    protected override OidRegistryCategories Category => OidRegistryCategories.Meters;


}

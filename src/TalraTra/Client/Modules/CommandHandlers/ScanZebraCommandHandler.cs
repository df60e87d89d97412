/*
 * Provides the shared checks for Zebra command handlers. GetConfig looks up the tenant, its
 * customer configuration and the stored printer, then uses SNMP to confirm the printer is online
 * and still has the recorded MAC address. Each failed check is logged and produces a null result,
 * which the settings handler treats as a reason to stop, so it calls GetConfig before doing any
 * other work. Two checks also change stored data: an online printer that stops answering is marked
 * offline, and a printer whose MAC has changed is deleted locally.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.Snmp;
using TalraTra.Snmp.Definition;
using TalraTra.Zebra.Definition;
using Microsoft.Extensions.Logging.Abstractions;

namespace TalraTra.Client.Modules.CommandHandlers;

public abstract class ScanZebraCommandHandler<TCommand> : CommandHandler<TCommand>
    where TCommand : ZebraCommand

{
    protected readonly IPrintersService printersService;
    protected readonly ITenantsService tenantsService;
    protected readonly ICustomerConfigurationsService customerConfigurationService;
    private readonly IDiscoveryRulesService discoveryRulesService;
    private readonly ISnmpProxy snmpProxy;
    protected readonly ILogger<ScanZebraCommandHandler<TCommand>> logger;

    /// <summary>
    /// Defaults to ZebraSettings, and subclasses may override it to use another registry category.
    /// </summary>
    protected virtual OidRegistryCategories Category => OidRegistryCategories.ZebraSettings;

    protected ScanZebraCommandHandler(IPrintersService printersService,
        ITenantsService tenantsService,
        ICustomerConfigurationsService customerConfigurationService, 
        IDiscoveryRulesService discoveryRulesService,
        ISnmpProxy snmpProxy,
        ILogger<ScanZebraCommandHandler<TCommand>> logger = null)
    {

        this.printersService = printersService;
        this.tenantsService = tenantsService;
        this.customerConfigurationService = customerConfigurationService;
        this.discoveryRulesService = discoveryRulesService;
        this.snmpProxy = snmpProxy;
        // A missing logger is replaced by a no-op logger, so later logging calls need no null
        // check.
        this.logger = logger ?? new NullLogger<ScanZebraCommandHandler<TCommand>>();
    }

    protected virtual async Task<(CustomerConfiguration, Printer)?> GetConfig(TCommand command, CancellationToken ct)
    {
        var tenant = await tenantsService.Get(command.TenantId, ct);
        if (tenant == null)
        {
            logger.LogWarning($"ZebraCommandHandler.Handle -> Tenant id not found in repository - tenantid: {command.TenantId}");
            return null;
        }

        var customerConfiguration = await customerConfigurationService.Get(tenant.CustomerConfigurationId, ct);
        if (customerConfiguration == null)
        {
            logger.LogWarning($"ZebraCommandHandler.Handle -> customer configuration not found - customerconfigurationid: {tenant.CustomerConfigurationId}");
            return null;
        }

        // Zebra settings must be present because the settings handler reads the port, timeout and
        // SGD flag from them without a null check.
        if (customerConfiguration.ZebraSettings == null)
        {
            logger.LogWarning($"ZebraCommandHandler.Handle -> zebra settings not found - customerconfigurationid: {tenant.CustomerConfigurationId}");
            return null;
        }

        var printerId = new PrinterId(command.PrinterId);
        var printer = await printersService.Get(printerId, tenant.CustomerConfigurationId, ct);

        if (printer == null)
        {
            logger.LogWarning($"ScanCommandHandler.Handle -> Printer removed from local database - printerId: {command.PrinterId}, tenantid: {tenant.Id?.Value}");
            return null;
        }

        // SNMP parameters combine the customer configuration with the printer's IP address and
        // protocol. Here they are used only for the online check.
        var parm = CustomerConfigurationHelper.GetCommonParm(customerConfiguration, printer.Environment.Ip, printer.Protocol());

        if (!await snmpProxy.IsPrinterOnlineAsync(parm, SnmpOid.Factory.CreateList(printer.Environment.DetectionOids), ct))
        {
            logger.LogWarning($"ScanCommandHandler.Handle -> Printer offline - printerId: {printer.Id?.Value}, tenantid: {tenant.Id?.Value}");

            // The offline flag is written only when it changes, so repeated scans of an offline
            // printer do not rewrite the record.
            if (!printer.Environment.IsOffline)
            {
                // The with expression makes a copy of the printer with only its environment
                // replaced.
                var offLinePrinter = printer with { Environment = printer.Environment.WithOffLine(true) };
                await printersService.Upsert(offLinePrinter, ct);
            }
            return null;
        }

        var discoveryRules = await discoveryRulesService.Get(tenant.DiscoveryRulesId);
        var macFromSnmp = await snmpProxy.TryGetMacFromMib(printer, customerConfiguration, discoveryRules, ct);

        // A null MAC means none could be read, and the checks continue. A different MAC means the
        // device at this address no longer matches the stored printer.
        if (macFromSnmp != null && macFromSnmp.Value != printer.Environment.MacAddress)
        {
            if (printer.Id != null && printer.Id.Value != null)
            {
                logger.LogWarning($"ScanCommandHandler.Handle -> Different MacAddress detected, local printer data deleted - printerId: {printer.Id.Value}, tenantid: {tenant.Id?.Value}, local-macaddress: {printer.Environment.MacAddress}, detectedmacaddress: {macFromSnmp}");
                await printersService.Delete(Convert.ToInt32(printer.Id.Value), customerConfiguration.CustomerId, ct);
            }
            
            
            // The scan stops after a MAC mismatch whether or not the local record could be
            // deleted.
            return null;
        }

        return (customerConfiguration, printer);
    }

}

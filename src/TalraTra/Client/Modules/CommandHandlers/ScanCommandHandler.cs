using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.Snmp;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.CommandHandlers;

/// <summary>
/// One SNMP scan of one printer for the handler's registry category: the printer's registry OIDs
/// are read, the values that changed since the stored ones are uploaded and stored, and the
/// category's scan index moves. A printer that does not answer is marked offline and reported as such.
/// </summary>
public abstract class ScanCommandHandler<TCommand> : CommandHandler<TCommand>
    where TCommand : ScanCommand
{
    /// <summary>
    /// The categories a scan of All reads, each from its own registry.
    /// </summary>
    private static readonly OidRegistryCategories[] AllCategories =
        { OidRegistryCategories.Meters, OidRegistryCategories.Supplies, OidRegistryCategories.Errors, OidRegistryCategories.Attributes };

    protected readonly IPrintersService printersService;
    protected readonly IOidRegistriesService registriesService;
    protected readonly ISnmpProxy snmpProxy;
    protected readonly IPrinterOidsService printerOidsService;
    protected readonly ITenantsService tenantsService;
    protected readonly ICustomerConfigurationsService customerConfigurationService;
    protected readonly IDiscoveryRulesService discoveryRulesService;
    protected readonly ILogger<ScanCommandHandler<TCommand>> logger;

    protected virtual OidRegistryCategories Category => OidRegistryCategories.Unknown;

    protected ScanCommandHandler(IPrintersService printersService,
        IOidRegistriesService registriesService,
        ISnmpProxy snmpProxy,
        IPrinterOidsService printerOidsService,
        ITenantsService tenantsService,
        ICustomerConfigurationsService customerConfigurationService,
        IDiscoveryRulesService discoveryRulesService,
        ILogger<ScanCommandHandler<TCommand>> logger = null)
    {
        this.printersService = printersService;
        this.registriesService = registriesService;
        this.snmpProxy = snmpProxy;
        this.printerOidsService = printerOidsService;
        this.tenantsService = tenantsService;
        this.customerConfigurationService = customerConfigurationService;
        this.discoveryRulesService = discoveryRulesService;
        this.logger = logger ?? new NullLogger<ScanCommandHandler<TCommand>>();
    }

    public override async Task Handle(TCommand command, CancellationToken ct)
    {
        var tenant = await tenantsService.Get(command.TenantId, ct);
        if (tenant == null)
        {
            logger.LogWarning($"ScanCommandHandler.Handle -> Tenant id not found in repository - tenantid: {command.TenantId}");
            return;
        }

        var customerConfiguration = await customerConfigurationService.Get(tenant.CustomerConfigurationId, ct);
        if (customerConfiguration == null)
        {
            logger.LogWarning($"ScanCommandHandler.Handle -> customer configuration not found - customerconfigurationid: {tenant.CustomerConfigurationId}");
            return;
        }

        var printer = await printersService.Get(new PrinterId(command.PrinterId), tenant.CustomerConfigurationId, ct);
        if (printer == null)
        {
            logger.LogWarning($"ScanCommandHandler.Handle -> Printer removed from local database - printerId: {command.PrinterId}, tenantid: {tenant.Id?.Value}");
            return;
        }

        var oidTableVersion = customerConfiguration.DiscoverySettings.OidTableVersion;
        var parm = customerConfiguration.GetCommonParm(printer.Environment.Ip, printer.Protocol());
        if (!await snmpProxy.IsPrinterOnlineAsync(parm, SnmpOid.Factory.CreateList(printer.Environment.DetectionOids), ct))
        {
            logger.LogWarning($"ScanCommandHandler.Handle -> Printer offline - printerId: {printer.Id?.Value}, tenantid: {tenant.Id?.Value}");
            var offLinePrinter = printer with { Environment = printer.Environment.WithOffLine(true) };
            if (!printer.Environment.IsOffline)
            {
                await printersService.Upsert(offLinePrinter, ct);
            }

            await printerOidsService.NotifyPrinterIsOffline(new PrinterOid(GetPrinterOidId(offLinePrinter, customerConfiguration), Array.Empty<OidValue>()), oidTableVersion, ct);
            return;
        }

        if (printer.Environment.IsOffline)
        {
            printer = printer with { Environment = printer.Environment.WithOffLine(false) };
            await printersService.Upsert(printer, ct);
        }

        var discoveryRules = await discoveryRulesService.Get(tenant.DiscoveryRulesId);
        var macFromSnmp = await snmpProxy.TryGetMacFromMib(printer, customerConfiguration, discoveryRules, ct);
        if (macFromSnmp != null && macFromSnmp.Value != printer.Environment.MacAddress)
        {
            logger.LogWarning($"ScanCommandHandler.Handle -> Different MacAddress detected, local printer data deleted - printerId: {printer.Id.Value}, tenantid: {tenant.Id?.Value}, local-macaddress: {printer.Environment.MacAddress}, detectedmacaddress: {macFromSnmp}");
            await printersService.Delete(Convert.ToInt32(printer.Id.Value), customerConfiguration.CustomerId, ct);
            return;
        }

        try
        {
            await printerOidsService.PrinterOidsCycleReset(printer, customerConfiguration, Category, ct);
        }
        catch (DivideByZeroException)
        {
            // The category is not scheduled (interval under a minute): its stored values are never reset.
        }

        var oids = new List<SnmpOid>();
        foreach (var category in Category == OidRegistryCategories.All ? AllCategories : new[] { Category })
        {
            var registry = await registriesService.Get(new OidRegistryId(printer.Brand, printer.Model, category, oidTableVersion), printer.CustomerId, ct);
            oids.AddRange(SnmpOid.Factory.CreateList(registry?.Values));
        }

        if (oids.Count == 0)
        {
            logger.LogWarning($"ScanCommandHandler.Handle -> No oids in registry - printerId: {printer.Id.Value}, brand: {printer.Brand}, model: {printer.Model}, category: {Category}");
            return;
        }

        var values = await snmpProxy.Scan(Category, printer, oids, customerConfiguration, ct);
        var printerOids = new PrinterOid(GetPrinterOidId(printer, customerConfiguration), values);
        var (changedValues, missing) = await printerOidsService.CalculateChangedOids(printerOids, Category, ct);
        var (index, full, noChange) = printerOidsService.CalculatePrinterScanIndex(printer, changedValues, Category, ct);

        if (!await printerOidsService.Upsert(printerOids, oidTableVersion, changedValues, missing, full, noChange, ct))
        {
            logger.LogWarning($"ScanCommandHandler.Handle -> Upload refused, values kept for the next scan - printerId: {printer.Id.Value}, category: {Category}");
            return;
        }

        await UpsertScanIndex(printer.Id, index, ct);
    }

    private PrinterOidId GetPrinterOidId(Printer printer, CustomerConfiguration customerConfiguration) =>
        new(printer.Id.Value, printer.CustomerId, printer.CustomerConfigurationId, Category, printer.Brand, printer.Model,
            customerConfiguration.ContentType, customerConfiguration.LocalAgentMode, printer.Environment.IsOffline,
            printer.Environment.MacAddress, printer.Environment.Ip, printer.Environment.SerialNumber);

    private Task UpsertScanIndex(PrinterId id, PrinterScanIndex index, CancellationToken ct) => Category switch
    {
        OidRegistryCategories.Meters => printersService.UpsertPrinterScanMetersIndex(id, index, ct),
        OidRegistryCategories.Supplies => printersService.UpsertPrinterScanSuppliesIndex(id, index, ct),
        OidRegistryCategories.Errors => printersService.UpsertPrinterScanErrorsIndex(id, index, ct),
        OidRegistryCategories.Attributes => printersService.UpsertPrinterScanAttributesIndex(id, index, ct),
        _ => printersService.UpsertPrinterScanAllIndex(id, index, ct)
    };
}

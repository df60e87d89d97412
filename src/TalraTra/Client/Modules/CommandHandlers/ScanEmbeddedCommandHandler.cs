using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.Snmp;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.CommandHandlers;

/// <summary>
/// One stored walk (PrinterId is the walk file's path in "Working"): the printer is discovered from
/// it with the tenant's discovery rules, posted and stored as discovery does, and the OIDs of its
/// registries are read from the walk and uploaded as a scan of All does; then the file is deleted.
/// A walk that cannot be read, holds no printer or fails to upload is logged and moved to "Error".
/// </summary>
public class ScanEmbeddedCommandHandler : CommandHandler<ScanEmbeddedCommand>
{
    private static readonly OidRegistryCategories[] Categories =
        { OidRegistryCategories.Meters, OidRegistryCategories.Supplies, OidRegistryCategories.Errors, OidRegistryCategories.Attributes };

    private static readonly Regex WalkLine = new(@"^\.(\d+(?:\.\d+)+) = (.*)$");

    private readonly IEmbeddedSnmpProxyFactory proxyFactory;
    private readonly IEmbeddedModeProvider embeddedModeProvider;
    private readonly ITenantsService tenantsService;
    private readonly ICustomersService customersService;
    private readonly ICustomerConfigurationsService customerConfigurationService;
    private readonly IDiscoveryRulesService discoveryRulesService;
    private readonly IPrintersService printersService;
    private readonly IOidRegistriesService registriesService;
    private readonly IPrinterOidsService printerOidsService;
    private readonly IGrpcProxy grpcProxy;
    private readonly ILogger<ScanEmbeddedCommandHandler> logger;
    private readonly ILogger<EmbeddedSnmpProxy> proxyLogger;

    public ScanEmbeddedCommandHandler(IEmbeddedSnmpProxyFactory proxyFactory, IEmbeddedModeProvider embeddedModeProvider,
        ITenantsService tenantsService, ICustomersService customersService, ICustomerConfigurationsService customerConfigurationService,
        IDiscoveryRulesService discoveryRulesService, IPrintersService printersService, IOidRegistriesService registriesService,
        IPrinterOidsService printerOidsService, IGrpcProxy grpcProxy,
        ILogger<ScanEmbeddedCommandHandler> logger = null, ILogger<EmbeddedSnmpProxy> proxyLogger = null)
    {
        this.proxyFactory = proxyFactory;
        this.embeddedModeProvider = embeddedModeProvider;
        this.tenantsService = tenantsService;
        this.customersService = customersService;
        this.customerConfigurationService = customerConfigurationService;
        this.discoveryRulesService = discoveryRulesService;
        this.printersService = printersService;
        this.registriesService = registriesService;
        this.printerOidsService = printerOidsService;
        this.grpcProxy = grpcProxy;
        this.logger = logger ?? new NullLogger<ScanEmbeddedCommandHandler>();
        this.proxyLogger = proxyLogger;
    }

    public override async Task Handle(ScanEmbeddedCommand command, CancellationToken ct)
    {
        var tenant = await tenantsService.Get(command.TenantId, ct);
        if (tenant == null)
        {
            logger.LogWarning($"ScanEmbeddedCommandHandler.Handle -> Tenant id not found in repository - tenantid: {command.TenantId}");
            return;
        }

        var customerConfiguration = await customerConfigurationService.Get(tenant.CustomerConfigurationId, ct);
        var customer = await customersService.GetById(tenant.CustomerId, ct);
        if (customerConfiguration == null || customer == null)
        {
            logger.LogWarning($"ScanEmbeddedCommandHandler.Handle -> customer or configuration not found - customerid: {tenant.CustomerId}, customerconfigurationid: {tenant.CustomerConfigurationId}");
            return;
        }

        try
        {
            var ipAddress = GetIpAddress(command.PrinterId);
            var proxy = proxyFactory.Create(ReadWalk(command.PrinterId), printersService, proxyLogger);
            var discoveryRules = await discoveryRulesService.Get(tenant.DiscoveryRulesId);
            var exclusions = customerConfiguration.DiscoverySettings.ActivateExclusions
                ? await discoveryRulesService.GetExclusions(tenant.CustomerId)
                : Array.Empty<CustomerExclusion>();
            var overrides = await discoveryRulesService.GetOverrides(tenant.CustomerId);
            var found = 0;
            await foreach (var printer in proxy.DiscoverPrinters(customerConfiguration, discoveryRules, exclusions, overrides, ipAddress, ct))
            {
                var posted = await grpcProxy.Upload(new RegisterPrinterInfoEnvelope(printer), customer, ct);
                await printersService.Upsert(posted, ct);
                logger.LogInformation("Printer posted - ipaddress: {ip}, id: {id}, brand: {brand}, model: {model}", ipAddress, posted.Id?.Value, posted.Brand, posted.Model);
                await Scan(proxy, posted, customerConfiguration, ct);
                found++;
            }

            if (found == 0)
            {
                throw new InvalidDataException($"No printer found in the walk {command.PrinterId}");
            }

            File.Delete(command.PrinterId);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "ScanEmbeddedCommandHandler.Handle -> walk file moved to Error - file: {file}", command.PrinterId);
            if (File.Exists(command.PrinterId))
            {
                var errorFolder = Directory.CreateDirectory(Path.Combine(embeddedModeProvider.FileFolder(), "Error")).FullName;
                File.Move(command.PrinterId, Path.Combine(errorFolder, Path.GetFileName(command.PrinterId)), true);
            }
        }
    }

    /// <summary>
    /// The OIDs of the printer's four registries (of the embedded TableVersion, else the
    /// configuration's), read from the walk and uploaded as category All.
    /// </summary>
    private async Task Scan(IEmbeddedSnmpProxy proxy, Printer printer, CustomerConfiguration customerConfiguration, CancellationToken ct)
    {
        var oidTableVersion = string.IsNullOrEmpty(embeddedModeProvider.TableVersion())
            ? customerConfiguration.DiscoverySettings.OidTableVersion
            : embeddedModeProvider.TableVersion();
        var oids = new List<SnmpOid>();
        foreach (var category in Categories)
        {
            var registry = await registriesService.Get(new OidRegistryId(printer.Brand, printer.Model, category, oidTableVersion), printer.CustomerId, ct);
            oids.AddRange(SnmpOid.Factory.CreateList(registry?.Values));
        }

        if (oids.Count == 0)
        {
            logger.LogWarning($"ScanEmbeddedCommandHandler.Scan -> No oids in registry - printerId: {printer.Id.Value}, brand: {printer.Brand}, model: {printer.Model}");
            return;
        }

        var values = await proxy.Scan(oids, customerConfiguration, ct);
        var printerOids = new PrinterOid(new PrinterOidId(printer.Id.Value, printer.CustomerId, printer.CustomerConfigurationId, OidRegistryCategories.All,
            printer.Brand, printer.Model, customerConfiguration.ContentType, customerConfiguration.LocalAgentMode, printer.Environment.IsOffline,
            printer.Environment.MacAddress, printer.Environment.Ip, printer.Environment.SerialNumber), values);
        var (changedValues, missing) = await printerOidsService.CalculateChangedOids(printerOids, OidRegistryCategories.All, ct);
        var (index, full, noChange) = printerOidsService.CalculatePrinterScanIndex(printer, changedValues, OidRegistryCategories.All, ct);
        if (!await printerOidsService.Upsert(printerOids, oidTableVersion, changedValues, missing, full, noChange, ct))
        {
            throw new InvalidOperationException($"Upload refused - printerId: {printer.Id.Value}");
        }

        await printersService.UpsertPrinterScanAllIndex(printer.Id, index, ct);
    }

    /// <summary>
    /// The address in the file name <c>&lt;customer id&gt;_&lt;ip&gt;_…</c>.
    /// </summary>
    private static string GetIpAddress(string path)
    {
        var parts = Path.GetFileNameWithoutExtension(path).Split('_');
        return parts.Length > 1 && IPAddress.TryParse(parts[1], out var ip)
            ? ip.ToString()
            : throw new InvalidDataException($"No IP address in the walk file name {Path.GetFileName(path)}");
    }

    /// <summary>
    /// The walk as SendGetOrWalkRemoteCommandHandler writes it, one <c>.&lt;oid&gt; = &lt;value&gt;</c>
    /// line per value; a line that is none continues the value before it (values may hold line breaks).
    /// </summary>
    private static Dictionary<string, string> ReadWalk(string path)
    {
        var walk = new Dictionary<string, string>();
        string last = null;
        var number = 0;
        foreach (var line in File.ReadLines(path))
        {
            number++;
            if (WalkLine.Match(line) is { Success: true } match && SnmpOid.Factory.TryCreate(match.Groups[1].Value) != null)
            {
                last = match.Groups[1].Value;
                walk[last] = match.Groups[2].Value;
            }
            else if (last != null)
            {
                walk[last] += "\n" + line;
            }
            else
            {
                throw new FormatException($"Line {number} of {Path.GetFileName(path)} is no '.<oid> = <value>' line");
            }
        }

        return walk.Count > 0 ? walk : throw new FormatException($"{Path.GetFileName(path)} holds no '.<oid> = <value>' line");
    }
}

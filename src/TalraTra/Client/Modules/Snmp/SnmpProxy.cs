using System.Collections.Concurrent;
using System.Net;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NetTools;
using SyriVik.Snmp;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.Environment;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.Snmp.PridaNor;
using TalraTra.Client.Modules.Snmp.PridaNor.Abstraction;
using TalraTra.Common.Services.Definition;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Client.Modules.Snmp;

/// <summary>
/// The agent's SNMP proxy: discovery of the configuration's addresses and scans of known printers,
/// on top of the online check, MAC and brand/model logic of SnmpProxyBase.
/// </summary>
public class SnmpProxy : SnmpProxyBase, ISnmpProxy
{
    private readonly IPrintersService printersService;
    private readonly ICredentialsService credentialsService;
    private readonly IDiscoveryRulesService discoveryRulesService;
    private readonly IGrpcProxy grpcProxy;
    private readonly IIpTesterAsync ipTester;
    private readonly IDnsLookupBatch dnsLookupBatch;
    private readonly IDiscoverPrinterBatchService batchService;
    private readonly ILogger<SnmpProxy> logger;

    public SnmpProxy(ISnmpLibService snmpLibService, IPrintersService printersService, ITryGetMacFromMibService tryGetMacFromMibService,
        ICredentialsService credentialsService, IDiscoveryRulesService discoveryRulesService, IGrpcProxy grpcProxy,
        IIpTesterAsync ipTester, IDnsLookupBatch dnsLookupBatch, IDiscoverPrinterBatchService batchService,
        ILogger<SnmpProxyBase> baseLogger = null, ILogger<SnmpProxy> logger = null)
        : base(snmpLibService, printersService, tryGetMacFromMibService, baseLogger)
    {
        this.printersService = printersService;
        this.credentialsService = credentialsService;
        this.discoveryRulesService = discoveryRulesService;
        this.grpcProxy = grpcProxy;
        this.ipTester = ipTester;
        this.dnsLookupBatch = dnsLookupBatch;
        this.batchService = batchService;
        this.logger = logger ?? new NullLogger<SnmpProxy>();
    }

    public async Task<DiscoverPrintersResult> DiscoverPrintersAsync(CustomerConfiguration customerConfiguration, Tenant tenant,
        CustomerInfo customerInfo, CancellationToken ct, string ipAddress = "")
    {
        var startAt = DateTime.UtcNow;
        var basis = new DiscoveryBasis(customerConfiguration, tenant, customerInfo);
        var customerId = customerConfiguration.CustomerId;
        var genericCredentials = new List<Credential>();
        await foreach (var credential in credentialsService.GetByCustomerId(customerId))
        {
            genericCredentials.Add(credential);
        }

        var discoveryRules = await discoveryRulesService.Get(tenant.DiscoveryRulesId);
        var exclusions = customerConfiguration.DiscoverySettings.ActivateExclusions
            ? await discoveryRulesService.GetExclusions(customerId)
            : Array.Empty<CustomerExclusion>();
        var overrides = await discoveryRulesService.GetOverrides(customerId);
        var addresses = string.IsNullOrEmpty(ipAddress)
            ? await GetAddresses(basis, ct)
            : new[] { SnmpAddress.Create(IPAddress.Parse(ipAddress)) };

        logger.LogInformation("Discovery started - customerid: {customerId}, configurationid: {configurationId}, addresses: {count}, credentials: {credentials}",
            customerId, customerConfiguration.Id.Value, addresses.Count(), genericCredentials.Count);
        var found = new ConcurrentBag<Printer>();
        await batchService.DiscoverPrinters(basis, addresses, async (address, token) =>
        {
            var discovered = await DiscoverPrinter(address, basis, genericCredentials, discoveryRules, exclusions, overrides, token);
            if (discovered.Printer != null)
            {
                found.Add(discovered.Printer);
            }

            return discovered;
        }, ct);

        var result = new DiscoverPrintersResult(startAt, DateTime.UtcNow, found.ToArray());
        await grpcProxy.NotifyEndOfDiscovery(customerConfiguration.Id.Value, customerInfo, result.StartAt, result.EndAt, result.NumberOfDevices, ct);
        logger.LogInformation("Discovery ended - customerid: {customerId}, configurationid: {configurationId}, devices: {count}",
            customerId, customerConfiguration.Id.Value, result.NumberOfDevices);
        return result;
    }

    /// <summary>
    /// The configuration's IP ranges and host names; the adapters' subnets when it names neither.
    /// </summary>
    private async Task<IEnumerable<SnmpAddress>> GetAddresses(DiscoveryBasis basis, CancellationToken ct)
    {
        var settings = basis.Settings;
        var ranges = (settings.IpRanges ?? Array.Empty<string>()).Where(r => !string.IsNullOrWhiteSpace(r)).ToArray();
        var hostnames = (settings.Hostnames ?? Array.Empty<string>()).Where(h => !string.IsNullOrWhiteSpace(h)).ToArray();
        if (ranges.Length == 0 && hostnames.Length == 0)
        {
            ranges = DiscoverySubnets.GetNetworkInfo().Select(n => $"{n.Ip}/{n.Mask}").ToArray();
        }

        var addresses = ranges.SelectMany(r => IPAddressRange.Parse(r.Trim())).Select(SnmpAddress.Create).ToList();
        if (hostnames.Length > 0)
        {
            addresses.AddRange(await dnsLookupBatch.Lookup(hostnames, basis, ct));
        }

        return addresses.Distinct().ToArray();
    }

    public async Task<DiscoveryPrinter> DiscoverPrinter(SnmpAddress address, DiscoveryBasis discoveryBasis, List<Credential> genericCredentials,
        DiscoveryRulesConfiguration discoveryRules, CustomerExclusion[] excluded, CustomerOverride[] overrides, CancellationToken ct)
    {
        var configuration = discoveryBasis.CustomerConfiguration;
        var ip = address.ToStringValue();
        if (IsExcluded(excluded, ip, null, null))
        {
            logger.LogInformation("Device excluded - ipaddress: {ip}", ip);
            return new DiscoveryPrinter(address, null);
        }

        var device = await ipTester.RunAllTests(address, discoveryBasis, genericCredentials, ct);
        if (!device.AnswersSnmp)
        {
            logger.LogDebug("No SNMP answer - ipaddress: {ip}", ip);
            return new DiscoveryPrinter(address, null);
        }

        var brandAndModel = await TryGetBrandAndModel(device, discoveryRules, configuration, overrides, ct);
        if (string.IsNullOrEmpty(brandAndModel.Brand))
        {
            return new DiscoveryPrinter(address, null);
        }

        if (IsExcluded(excluded, ip, device.MacAddress, brandAndModel.SerialNumber))
        {
            logger.LogInformation("Device excluded - ipaddress: {ip}, macaddress: {mac}, serialnumber: {serial}", ip, device.MacAddress, brandAndModel.SerialNumber);
            return new DiscoveryPrinter(address, null);
        }

        var printer = NewPrinter(configuration, ip, device, brandAndModel);
        var posted = await grpcProxy.Upload(new RegisterPrinterInfoEnvelope(printer), discoveryBasis.Customer, ct);
        await printersService.Upsert(posted, ct);
        logger.LogInformation("Printer posted - ipaddress: {ip}, id: {id}, brand: {brand}, model: {model}", ip, posted.Id?.Value, posted.Brand, posted.Model);
        return new DiscoveryPrinter(address, posted);
    }

    /// <summary>
    /// The printer the rules found at the address; id, status, host name, HP LFP mark and scan
    /// index of the stored printer with its MAC, when there is one.
    /// </summary>
    internal static Printer NewPrinter(CustomerConfiguration configuration, string ip, IpTesterResult device, BrandAndModel brandAndModel)
    {
        var local = brandAndModel.LocalPrinter;
        var credential = brandAndModel.Credential ?? device.Credential;
        return new Printer(
            local?.Id ?? PrinterId.EMPTY,
            configuration.CustomerId,
            configuration.Id.Value,
            brandAndModel.Brand,
            brandAndModel.Model,
            local?.Status ?? PrinterStatus.Managed,
            new PrinterEnvironment(ip, device.MacAddress, brandAndModel.SerialNumber, device.Ports, local?.Environment.HostName ?? string.Empty,
                brandAndModel.SystemName, new[] { device.ProtocolSettings.VersionName.ToUpperInvariant() }, false, brandAndModel.DetectionOids,
                brandAndModel.WakeUpOids ?? Array.Empty<string>(), brandAndModel.ProductNumber, brandAndModel.SpecificModel, local?.Environment.IsHPLFP ?? false),
            credential?.CredentialsV2,
            credential?.CredentialsV3,
            local?.PrinterScanIndex ?? PrinterScanIndex.EMPTY);
    }

    /// <summary>
    /// Any non-empty field of an exclusion that equals the device's excludes it.
    /// </summary>
    internal static bool IsExcluded(CustomerExclusion[] excluded, string ip, string? mac, string? serialNumber)
    {
        static bool Same(string? rule, string? value) =>
            !string.IsNullOrEmpty(rule) && !string.IsNullOrEmpty(value) && string.Equals(rule.Trim(), value.Trim(), StringComparison.OrdinalIgnoreCase);

        return (excluded ?? Array.Empty<CustomerExclusion>()).Any(e =>
            Same(e.IpAddress, ip) || Same(e.MacAddress, mac) || Same(e.SerialNumber, serialNumber));
    }

    public async Task<OidValue[]> Scan(OidRegistryCategories category, Printer printer, IEnumerable<SnmpOid> oids,
        CustomerConfiguration customerConfiguration, CancellationToken ct)
    {
        var common = customerConfiguration.GetCommonParm(printer.Environment.Ip, printer.Protocol());
        var variables = new List<ISnmpVariable>();
        await foreach (var variable in GetOrWalk(common, customerConfiguration.GetWalkOptions(), oids, ct))
        {
            variables.Add(variable);
        }

        logger.LogDebug("Scan {category} - printerId: {printerId}, ipaddress: {ip}, values: {count}", category, printer.Id?.Value, printer.Environment.Ip, variables.Count);
        return SnmpHelpers.FormatVariables(variables).ToArray();
    }
}

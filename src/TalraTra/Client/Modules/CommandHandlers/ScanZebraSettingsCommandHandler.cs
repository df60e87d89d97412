/*
 * Reads Zebra printer settings through the Zebra client and stores them as OID values for the
 * printer. Handle first runs the shared GetConfig checks. It then requires a supported Zebra brand
 * and model, SGD commands enabled and a non-zero port. The settings to read come from the command,
 * or from the OID registry when the command names none, and are narrowed to the read commands the
 * model supports. The printer OIDs service resets the cycle, computes changed and missing values
 * and a scan index, then upserts; the printer's scan index is updated only if that upsert is
 * accepted.
 */
using System;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Client.Modules.Printers;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.Snmp;
using TalraTra.Snmp.Definition;
using TalraTra.Zebra.Definition;

namespace TalraTra.Client.Modules.CommandHandlers;

public class ScanZebraSettingsCommandHandler : ScanZebraCommandHandler<ScanZebraSettingsCommand>
{
    private readonly IPrinterOidsService printerOidsService;
    private readonly IZbrClient zebraClient;
    private readonly IZbrSupported zebraSupported;
    private readonly IOidRegistriesService registriesService;

    public ScanZebraSettingsCommandHandler(
        IPrinterOidsService printerOidsService,
        IPrintersService printersService,
        ITenantsService tenantsService, 
        ICustomerConfigurationsService customerConfigurationService, 
        IZbrClient zebraClient,
        IZbrSupported zebraSupported, 
        IDiscoveryRulesService discoveryRulesService, 
        ISnmpProxy snmpProxy,
        IOidRegistriesService registriesService,
        ILogger<ScanZebraCommandHandler<ScanZebraSettingsCommand>> logger) : base(printersService, tenantsService, customerConfigurationService, discoveryRulesService, snmpProxy, logger)
    {
        this.printerOidsService = printerOidsService;
        this.zebraClient = zebraClient;
        this.zebraSupported = zebraSupported;
        this.registriesService = registriesService;
    }

    public override async Task Handle(ScanZebraSettingsCommand command, CancellationToken ct)
    {

        var config = await GetConfig(command, ct);

        if (config == null)
        {
            return;
        }

        var (customerConfiguration, printer) = config.Value;

        // Both the brand-and-model check and the brand-only check must pass, and failing either
        // ends the scan.
        if (!zebraSupported.IsSupported(printer.Brand, printer.Model) || !zebraSupported.IsSupportedBrand(printer.Brand))
        {
            logger.LogWarning($"ScanZebraSettingsCommandHandler.Handle -> Not a Zebra brand/model printer - printerId: {command.PrinterId} - brand={printer.Brand} - model={printer.Model}");
            return;
        }

        if (!customerConfiguration.ZebraSettings.IsSGDEnabled)
        {
            logger.LogWarning($"ScanZebraSettingsCommandHandler.Handle -> SGD commands are disabled in the CustomerConfiguration.ZebraSettings");
            return;
        }

        // The registry id is built even when the command supplies the settings, because its OID
        // table version is passed to the final upsert.
        var registryId = new OidRegistryId(printer.Brand, printer.Model, Category, customerConfiguration.DiscoverySettings.OidTableVersion);

        List<(string, ZbrCommandType)> list;

        // A non-null list from the command replaces the registry values, even when that list is
        // empty.
        if (command.SettingsToCollect!=null)
        {
            list = command.SettingsToCollect
                .Select(x => ZebraSetting.FromStorage(x)).ToList();
        }
        else
        {
            var registry = await registriesService.Get(registryId, printer.CustomerId, ct);
            list = registry.Values
                .Select(x => ZebraSetting.FromStorage(x)).ToList();
        }
        
        // Unsupported entries are removed here, so an empty result means nothing requested can be
        // read on this model.
        var settingsToCollect = zebraSupported.GetSupportedReadCommands(printer.Brand, printer.Model, list);

        if (!settingsToCollect.Any())
        {
            logger.LogWarning($"ScanZebraSettingsCommandHandler -> No supported settings to read");
            return;
        }


        // A port of 0 turns off Zebra settings reads for this customer configuration.
        if (customerConfiguration.ZebraSettings.Port == 0)
        {
            logger.LogWarning($"ScanZebraSettingsCommandHandler.Handle -> Disabled - tenantid: {command.TenantId} - printerid: {command.PrinterId} - Port 0");
            return;
        }

        // The HashSet keeps only one of any settings that compare equal, so a repeated entry is
        // not requested twice.
        ZbrGetSettingsResult result = await zebraClient.GetSettings(
            printer.GetEndPoint(customerConfiguration.ZebraSettings.Port).EndPoint,
            new HashSet<ZbrSettingBase>(settingsToCollect),
            customerConfiguration.ZebraSettings.Timeout,
            ct);

        // A failed read stores nothing and leaves the scan index unchanged.
        if (!result.Result)
        {
            logger.LogWarning($"ScanZebraSettingsCommandHandler.Handle -> Failed - tenantid: {command.TenantId} - printerid: {command.PrinterId} - {result.Message}");
            return;
        }

        logger.LogDebug($"ScanZebraSettingsCommandHandler.Handle -> Success - tenantid: {command.TenantId} - printerid: {command.PrinterId} - read {result.Settings.Count()} settings");

        //--  saving Settings

        var printerOidId = new PrinterOidId(printer.Id.Value,
            printer.CustomerId, printer.CustomerConfigurationId,
            OidRegistryCategories.ZebraSettings, printer.Brand, printer.Model,
            customerConfiguration.ContentType,
            customerConfiguration.LocalAgentMode,
            false,
            printer.Environment.MacAddress, printer.Environment.Ip, printer.Environment.SerialNumber);


        // A setting the printer did not report is stored with the text Unsupported instead of
        // being left out, so it still appears among the values.
        var printerOid = new PrinterOid(printerOidId, result.Settings.Select(x => new OidValue(x.CommandText, x.Found ? x.Value : "Unsupported")).ToArray());

        try
        {
            // A failed cycle reset is logged and ignored, so the change calculation and upsert
            // still run.
            await printerOidsService.PrinterOidsCycleReset(printer, customerConfiguration, Category, ct);
        }
        catch (Exception e)
        {
            logger.LogError(e, $"ScanCommandHandler.Handle -> Error on PrinterOidsCycleReset");
        }


        // Changed and missing values are computed against the stored ZebraSettings data, and the
        // scan index is derived from the changed values.
        var (values, missing) = await printerOidsService.CalculateChangedOids(printerOid, OidRegistryCategories.ZebraSettings, ct);
        var (scanIndex, full, noChange) = printerOidsService.CalculatePrinterScanIndex(printer, values, Category, ct);

        var accepted = await printerOidsService.Upsert(printerOid, registryId.OidTableVersion, values, missing, full, noChange, ct);

        // The printer's scan index is updated only when the OID upsert was accepted.
        if (accepted)
        {
            await printersService.UpsertPrinterScanZebraSettingsIndex(printer.Id, scanIndex, ct);
        }

    }
}

/*
 * Handles a remote request to rescan one printer and queue the scan work for it. It first resolves
 * the printer, then the tenant that matches the printer's customer configuration and the command's
 * customer, and then that configuration. It clears the printer's stored OIDs for the requested
 * category and schedules matching scan commands into the commands buffer. A named category queues
 * one scan and returns at once. Any other value clears every category and queues either four
 * per-category scans or one ScanAll, depending on the configuration. Only that catch-all path goes
 * on to queue Zebra settings and HP LFP scans.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Server.DTO.Protos;
using System.Linq;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.RemoteCommands.Commands;
using Microsoft.Extensions.Logging;
using CustomerConfiguration = TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations.CustomerConfiguration;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    public class DoPrinterScanRemoteCommandHandler : RemoteCommandHandler<DoPrinterScanRemoteCommand>
    {
        private readonly ILogger<DoPrinterScanRemoteCommandHandler> logger;
        private readonly ITenantsService tenantService;
        private readonly ICommandsBufferService bufferService;
        private readonly IPrintersService printerService;
        private readonly IPrinterOidsService printerOidsService;
        private readonly ICustomerConfigurationsService customerConfigurationsService;
        /// <summary>
        /// The logger is optional; a missing one is replaced by a NullLogger, so later logging
        /// calls need no null check.
        /// </summary>
        public DoPrinterScanRemoteCommandHandler(ITenantsService tenantService, ICommandsBufferService bufferService, IPrintersService printerService, IPrinterOidsService printerOidsService, ICustomerConfigurationsService customerConfigurationsService, ILogger<DoPrinterScanRemoteCommandHandler> logger = null)
        {
            this.tenantService = tenantService;
            this.bufferService = bufferService;
            this.printerService = printerService;
            this.printerOidsService = printerOidsService;
            this.customerConfigurationsService = customerConfigurationsService;
            this.logger = logger ?? new NullLogger<DoPrinterScanRemoteCommandHandler>();
        }

        public override async Task Handle(DoPrinterScanRemoteCommand command, CancellationToken ct)
        {
            logger.LogInformation("Handle Do PrinterScan RemoteCommand - deviceId: {deviceId} - configurationid : {cc}", command.DeviceId, command.CustomerConfigurationId);

            Printer printer = null;
            // A positive configuration id picks the printer under that exact configuration; zero
            // or a negative id takes the first printer registered under the device id, whatever
            // its configuration.
            if (command.CustomerConfigurationId > 0)
            {
                printer = await this.printerService.Get(new PrinterId(command.DeviceId.ToString()), new CustomerConfigurationId(command.CustomerConfigurationId), ct);
            }
            else
            {
                printer = await this.printerService.GetFirst(new PrinterId(command.DeviceId.ToString()), ct);
            }

            if (printer == null)
            {
                throw new Exception("No Printer found.");
            }
            
            var tenants = await tenantService.GetAll(ct);
            // The match uses the printer's configuration id, not the command's, so with a command
            // id of 0 the tenant follows whichever configuration the first printer belongs to.
            var tenant = tenants.FirstOrDefault(t => t.CustomerConfigurationId == new CustomerConfigurationId(printer.CustomerConfigurationId) && t.CustomerId == command.CustomerId);

            // Mode de conf
            var configuration = await customerConfigurationsService.Get(new CustomerConfigurationId(printer.CustomerConfigurationId), ct);
            // The configuration is loaded before the tenant check, but a missing tenant still
            // throws before any OIDs are deleted or any command is scheduled.
            if (tenant == null)
            {
                throw new Exception("Tenant not found.");
            }

            // The id value is used both to delete OIDs and, through the command's DeviceId, to
            // address the scans, so a null id is rejected here before anything is changed.
            if (printer.Id.Value == null)
            {
                throw new Exception("Printer Id is null.");
            }

            // ScanFunction is compared with the enum names ignoring case, so "meters" selects
            // Meters; a null string fails every typed case and falls into default along with
            // unknown text.
            switch (command.ScanFunction)
            {
                case string s when s.Equals(ScanFunction.Attributes.ToString(), StringComparison.CurrentCultureIgnoreCase):
                    // Stored OIDs of only this category are removed before the fresh scan is
                    // queued; the others are kept. Each command gets a new CommandId.
                    await printerOidsService.DeleteAllByPrinterId(printer.Id.Value, ct, OidRegistryCategories.Attributes);
                    await bufferService.Schedule(new ScanAttributesCommand(CommandId.New(), tenant.Id, command.DeviceId.ToString(), 1));
                    // Returning here means the Zebra and HP LFP scans below are never queued for a
                    // single-category request.
                    return;
                case string s when s.Equals(ScanFunction.Errors.ToString(), StringComparison.CurrentCultureIgnoreCase):
                    await printerOidsService.DeleteAllByPrinterId(printer.Id.Value, ct, OidRegistryCategories.Errors);
                    await bufferService.Schedule(new ScanErrorsCommand(CommandId.New(), tenant.Id, command.DeviceId.ToString(), 1));
                    return;
                case string s when s.Equals(ScanFunction.Meters.ToString(), StringComparison.CurrentCultureIgnoreCase):
                    await printerOidsService.DeleteAllByPrinterId(printer.Id.Value, ct, OidRegistryCategories.Meters);
                    await bufferService.Schedule(new ScanMetersCommand(CommandId.New(), tenant.Id, command.DeviceId.ToString(), 1));
                    return;
                case string s when s.Equals(ScanFunction.Supplies.ToString(), StringComparison.CurrentCultureIgnoreCase):
                    await printerOidsService.DeleteAllByPrinterId(printer.Id.Value, ct, OidRegistryCategories.Supplies);
                    await bufferService.Schedule(new ScanSuppliesCommand(CommandId.New(), tenant.Id, command.DeviceId.ToString(), 1));
                    return;
                default:
                    // Unlike the named cases, the catch-all clears every OID category, so all four
                    // are rescanned.
                    await printerOidsService.DeleteAllByPrinterId(printer.Id.Value, ct, OidRegistryCategories.All);
                    // When the configuration's scheduler value for All is zero, four separate
                    // category commands are queued; otherwise a single ScanAll command covers
                    // them.
                    if (ConfigurationIsInMessageMode(configuration))
                    {
                        await bufferService.Schedule(new ScanAttributesCommand(CommandId.New(), tenant.Id, command.DeviceId.ToString(), 1));
                        await bufferService.Schedule(new ScanErrorsCommand(CommandId.New(), tenant.Id, command.DeviceId.ToString(), 1));
                        await bufferService.Schedule(new ScanMetersCommand(CommandId.New(), tenant.Id, command.DeviceId.ToString(), 1));
                        await bufferService.Schedule(new ScanSuppliesCommand(CommandId.New(), tenant.Id, command.DeviceId.ToString(), 1));
                    }
                    else
                    {
                        await bufferService.Schedule(new ScanAllCommand(CommandId.New(), tenant.Id, command.DeviceId.ToString(), 1));
                    }

                    // Breaking instead of returning lets control reach the brand and environment
                    // checks below.
                    break;
            }

            // The brand comparison is exact and case-sensitive, so only the literal "ZEBRA" queues
            // the settings scan.
            if (printer.Brand == "ZEBRA")
            {
                await bufferService.Schedule(new ScanZebraSettingsCommand(CommandId.New(), tenant.Id, command.DeviceId.ToString(), null, 1));
            }

            if (printer.Environment.IsHPLFP)
            {
                await bufferService.Schedule(new ScanHpLfpCommand(CommandId.New(), tenant.Id, command.DeviceId.ToString(), 1));
            }
        }

        /// <summary>
        /// Returns true only when SchedulerSettings.All equals TimeSpan.Zero; for example, a zero
        /// value makes the catch-all branch queue four commands instead of one.
        /// </summary>
        private bool ConfigurationIsInMessageMode(CustomerConfiguration configuration)
        {
            return configuration.SchedulerSettings.All == TimeSpan.Zero;
        }
    }
}

/*
 * Handles a remote request to rescan every printer under one customer configuration. It looks up
 * the tenant matching the command's configuration id and customer id, and does nothing when none
 * is found. For each printer streamed from the printer service it deletes all stored OIDs, then
 * queues the four category scans, a Zebra settings scan, an HP LFP scan when the environment flags
 * one, and finally a ScanAll command.
 */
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

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    public class DoScanRemoteCommandHandler : RemoteCommandHandler<DoScanRemoteCommand>
    {
        private readonly ILogger<DoScanRemoteCommandHandler> logger;
        private readonly ITenantsService tenantService;
        private readonly ICommandsBufferService bufferService;
        private readonly IPrintersService printerService;
        private readonly IPrinterOidsService printerOidsService;
        public DoScanRemoteCommandHandler(ITenantsService tenantService, ICommandsBufferService bufferService, IPrintersService printerService, IPrinterOidsService printerOidsService, ILogger<DoScanRemoteCommandHandler> logger = null)
        {
            this.tenantService = tenantService;
            this.bufferService = bufferService;
            this.printerService = printerService;
            this.printerOidsService = printerOidsService;
            this.logger = logger ?? new NullLogger<DoScanRemoteCommandHandler>();
        }

        public override async Task Handle(DoScanRemoteCommand command, CancellationToken ct)
        {
            logger.LogInformation("Handle Do Scan RemoteCommand - customerconfigurationid : {cc}", command.CustomerConfigurationId);
            var tenants = await tenantService.GetAll(ct);
            var tenant = tenants.FirstOrDefault(t => t.CustomerConfigurationId == new CustomerConfigurationId(command.CustomerConfigurationId) && t.CustomerId == command.CustomerId);
            // A missing tenant ends the handler silently, without the exception the single-printer
            // handler throws.
            if (tenant != null)
            {
                // The enumeration is given default as its token, so ct reaches only the OID
                // deletions; printers are processed one at a time, each fully queued before the
                // next is read.
                await foreach (var printer in printerService.GetAllByCustomerConfigurationId(tenant.CustomerId, tenant.CustomerConfigurationId.Value, null, false, default))
                {
                    // All categories are cleared before any scan is queued for this printer, so
                    // old values cannot sit beside new ones.
                    await printerOidsService.DeleteAllByPrinterId(printer.Id.Value, ct, OidRegistryCategories.All);

                    await bufferService.Schedule(new ScanAttributesCommand(CommandId.New(), tenant.Id, printer.Id.Value.ToString(), 1));
                    await bufferService.Schedule(new ScanErrorsCommand(CommandId.New(), tenant.Id, printer.Id.Value.ToString(), 1));
                    await bufferService.Schedule(new ScanMetersCommand(CommandId.New(), tenant.Id, printer.Id.Value.ToString(), 1));
                    await bufferService.Schedule(new ScanSuppliesCommand(CommandId.New(), tenant.Id, printer.Id.Value.ToString(), 1));

                    // There is no brand check here, so a Zebra settings scan is queued for every
                    // printer.
                    await bufferService.Schedule(new ScanZebraSettingsCommand(CommandId.New(), tenant.Id, printer.Id.Value.ToString(), null, 1));

                    if (printer.Environment.IsHPLFP)
                    {
                        await bufferService.Schedule(new ScanHpLfpCommand(CommandId.New(), tenant.Id, printer.Id.Value.ToString(), 1));
                    }
                    // A ScanAll command is queued after the four category scans for each printer.
                    await bufferService.Schedule(new ScanAllCommand(CommandId.New(), tenant.Id, printer.Id.Value.ToString(), 1));
                }
            }
        }
    }
}

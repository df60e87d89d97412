using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Queues a Zebra settings scan of the printer at priority 1, limited to the settings named
    /// (all of them when none is named).
    /// </summary>
    public class DoZebraSettingsCollectRemoteCommandHandler : RemoteCommandHandler<DoZebraSettingsCollectRemoteCommand>
    {
        private readonly ITenantsService tenantService;
        private readonly ICommandsBufferService bufferService;
        private readonly IPrintersService printerService;
        private readonly ILogger<DoZebraSettingsCollectRemoteCommandHandler> logger;

        public DoZebraSettingsCollectRemoteCommandHandler(ITenantsService tenantService, ICommandsBufferService bufferService, IPrintersService printerService, ILogger<DoZebraSettingsCollectRemoteCommandHandler> logger = null)
        {
            this.tenantService = tenantService;
            this.bufferService = bufferService;
            this.printerService = printerService;
            this.logger = logger ?? new NullLogger<DoZebraSettingsCollectRemoteCommandHandler>();
        }

        public override async Task Handle(DoZebraSettingsCollectRemoteCommand command, CancellationToken ct)
        {
            logger.LogInformation("Handle DoZebraSettingsCollect RemoteCommand - deviceId: {deviceId} - configurationid : {cc}", command.DeviceId, command.CustomerConfigurationId);
            // As for DoPrinterScan, a positive configuration id selects the printer within it.
            var printer = command.CustomerConfigurationId > 0
                ? await printerService.Get(new PrinterId(command.DeviceId.ToString()), new CustomerConfigurationId(command.CustomerConfigurationId), ct)
                : await printerService.GetFirst(new PrinterId(command.DeviceId.ToString()), ct);
            if (printer == null)
            {
                throw new InvalidOperationException($"Printer {command.DeviceId} not found");
            }

            var tenants = await tenantService.GetAll(ct);
            var tenant = tenants.FirstOrDefault(t => t.CustomerConfigurationId == new CustomerConfigurationId(printer.CustomerConfigurationId) && t.CustomerId == command.CustomerId)
                ?? throw new InvalidOperationException("Tenant not found.");

            var settings = command.SettingsToCollect?.Any() == true ? new ScanZebraSettingsCommandParameters(command.SettingsToCollect.ToList()) : null;
            await bufferService.Schedule(new ScanZebraSettingsCommand(CommandId.New(), tenant.Id, printer.Id.Value, settings, 1));
        }
    }
}

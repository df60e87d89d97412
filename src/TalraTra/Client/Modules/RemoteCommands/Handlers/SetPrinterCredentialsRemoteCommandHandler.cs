/*
 * Updates the stored SNMP credentials of one printer from a remote command. The printer is looked
 * up by device id, either within a given customer configuration or as the first match, then a copy
 * with the new customer id and both credential sets is upserted. A missing id or a printer that is
 * not found ends the command without error.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    public class SetPrinterCredentialsRemoteCommandHandler : RemoteCommandHandler<SetPrinterCredentialsRemoteCommand>
    {
        private IPrintersService printersService;
        private ILogger<SetPrinterCredentialsRemoteCommandHandler> logger;
        public SetPrinterCredentialsRemoteCommandHandler(IPrintersService printersService, ILogger<SetPrinterCredentialsRemoteCommandHandler> logger = null)
        {
            this.printersService = printersService;
            this.logger = logger ?? new NullLogger<SetPrinterCredentialsRemoteCommandHandler>();
        }
        public override async Task Handle(SetPrinterCredentialsRemoteCommand command, CancellationToken ct)
        {
            this.logger.LogInformation("Handle Do SetPrinterCredentialsRemoteCommand RemoteCommand - deviceId: {deviceId} - configurationid : {cc}", command.Id, command.CustomerConfigurationId);

            // A command without a device id is dropped silently.
            if (command.Id.Value == null)
            {
                return;
            }

            Printer printerOld;

            // A positive configuration id narrows the lookup to that configuration; zero or less
            // falls back to the first printer with the id.
            if (command.CustomerConfigurationId > 0)
            {
                printerOld = await printersService.Get(new PrinterId(command.Id.Value.ToString()), new CustomerConfigurationId(command.CustomerConfigurationId), ct);
            }
            else
            {
                printerOld = await printersService.GetFirst(new PrinterId(command.Id.Value.ToString()), ct);
            }

            // An unknown printer is ignored rather than created.
            if (printerOld == null)
            {
                return;
            }

            // All three values are taken from the command as they are, so a null credential set in
            // the command also replaces the stored one.
            Printer printer = printerOld with
            {
                CustomerId = command.CustomerId,
                CredentialsV2 = command.CredentialsV2,
                CredentialsV3 = command.CredentialsV3
            };

            await printersService.Upsert(printer, ct);
        }
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Deletes a printer of the customer; a printer the customer does not have is an error.
    /// </summary>
    public class DeletePrinterRemoteCommandHandler : RemoteCommandHandler<DeletePrinterRemoteCommand>
    {
        private readonly IPrintersService printersService;
        private readonly ILogger<DeletePrinterRemoteCommandHandler> logger;

        public DeletePrinterRemoteCommandHandler(IPrintersService printersService, ILogger<DeletePrinterRemoteCommandHandler> logger = null)
        {
            this.printersService = printersService;
            this.logger = logger ?? new NullLogger<DeletePrinterRemoteCommandHandler>();
        }

        public override async Task Handle(DeletePrinterRemoteCommand command, CancellationToken ct)
        {
            logger.LogInformation("Handle DeletePrinter RemoteCommand - customerid: {customerid}, printerid: {printerid}", command.CustomerId, command.PrinterId);
            if (await printersService.Delete(command.PrinterId, command.CustomerId, ct) == 0)
            {
                throw new InvalidOperationException($"Printer {command.PrinterId} of customer {command.CustomerId} not found");
            }
        }
    }
}

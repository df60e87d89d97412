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
using TalraTra.Client.Modules.OperationWorkflow;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Queues the Zebra commands of an operation for the printer, at priority 1, and reports the
    /// operation as received; a printer the customer does not have fails the operation.
    /// </summary>
    public class DoZebraRemoteCommandsHandler : RemoteCommandHandler<DoZebraRemoteCommands>
    {
        private readonly ITenantsService tenantService;
        private readonly ICommandsBufferService bufferService;
        private readonly IPrintersService printerService;
        private readonly IOperationWorkflow operationWorkflow;
        private readonly ILogger<DoZebraRemoteCommandsHandler> logger;

        public DoZebraRemoteCommandsHandler(ITenantsService tenantService, ICommandsBufferService bufferService, IPrintersService printerService, IOperationWorkflow operationWorkflow, ILogger<DoZebraRemoteCommandsHandler> logger = null)
        {
            this.tenantService = tenantService;
            this.bufferService = bufferService;
            this.printerService = printerService;
            this.operationWorkflow = operationWorkflow;
            this.logger = logger ?? new NullLogger<DoZebraRemoteCommandsHandler>();
        }

        public override async Task Handle(DoZebraRemoteCommands command, CancellationToken ct)
        {
            logger.LogInformation("Handle DoZebraRemoteCommands RemoteCommand - {command}", command);
            var operation = await operationWorkflow.Get(command.OperationId, ct);

            var printer = await printerService.GetFirst(new PrinterId(command.PrinterId.ToString()), ct);
            var tenants = await tenantService.GetAll(ct);
            var tenant = printer == null || printer.CustomerId != command.CustomerId
                ? null
                : tenants.FirstOrDefault(t => t.CustomerConfigurationId == new CustomerConfigurationId(printer.CustomerConfigurationId) && t.CustomerId == command.CustomerId);
            if (tenant == null)
            {
                var message = $"Printer {command.PrinterId} of customer {command.CustomerId} not found";
                await operationWorkflow.Complete(operation, OperationCompleteStatus_Values.Failure, OperationStatusCode_Values.PrinterNotFound, message, ct);
                throw new InvalidOperationException(message);
            }

            // The command carries the operation: its id is the operation id.
            await bufferService.Schedule(new DoZebraCommandsCommand(new CommandId(operation.Id), tenant.Id, printer.Id.Value, command.JsonCommands, 1));
            await operationWorkflow.Update(operation, OperationStatusCode_Values.OperationReceived, "Commands queued for the printer", ct);
        }
    }
}

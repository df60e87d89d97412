using System;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Environment;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Detects this machine's environment and uploads it for the customer.
    /// </summary>
    public class SendEnviromentRemoteCommandHandler : RemoteCommandHandler<SendEnviromentRemoteCommand>
    {
        private readonly IEnvironmentInfoService service;
        private readonly ICustomersService customersService;

        public SendEnviromentRemoteCommandHandler(IEnvironmentInfoService service, ICustomersService customersService)
        {
            this.service = service;
            this.customersService = customersService;
        }

        public override async Task Handle(SendEnviromentRemoteCommand command, CancellationToken ct)
        {
            var customer = await customersService.GetById(command.CustomerId, ct)
                ?? throw new InvalidOperationException($"Customer {command.CustomerId} not found");
            await service.Execute(new RetrieveAndUploadEnvironmentInfoCommand(customer), ct);
        }
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Registers a served customer's code with the backend again.
    /// </summary>
    public class RegisterConnectorRemoteCommandHandler : RemoteCommandHandler<RegisterConnectorRemoteCommand>
    {
        private readonly ICustomersService customersService;

        public RegisterConnectorRemoteCommandHandler(ICustomersService customersService)
        {
            this.customersService = customersService;
        }

        public override async Task Handle(RegisterConnectorRemoteCommand command, CancellationToken ct)
        {
            var customer = await customersService.GetById(command.CustomerId, ct)
                ?? throw new InvalidOperationException($"Customer {command.CustomerId} not found");
            await customersService.Execute(new RegisterCustomerCommand(customer.CustomerCode), ct);
        }
    }
}

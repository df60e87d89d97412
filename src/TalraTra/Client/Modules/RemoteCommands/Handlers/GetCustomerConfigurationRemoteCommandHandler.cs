using System;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Replaces the customer's stored configurations with the backend's.
    /// </summary>
    public class GetCustomerConfigurationRemoteCommandHandler : RemoteCommandHandler<GetCustomerConfigurationRemoteCommand>
    {
        private readonly ICustomerConfigurationsService service;
        private readonly ICustomersService customersService;

        public GetCustomerConfigurationRemoteCommandHandler(ICustomerConfigurationsService service, ICustomersService customersService)
        {
            this.service = service;
            this.customersService = customersService;
        }

        public override async Task Handle(GetCustomerConfigurationRemoteCommand command, CancellationToken ct)
        {
            var customer = await customersService.GetById(command.CustomerId, ct)
                ?? throw new InvalidOperationException($"Customer {command.CustomerId} not found");
            await service.Execute(new RetrieveAndUpsertCustomerConfigurationsCommand(customer), ct);
        }
    }
}

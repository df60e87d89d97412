using System;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Replaces the customer's stored discovery exclusions with the backend's.
    /// </summary>
    public class ReloadExclusionsRemoteCommandHandler : RemoteCommandHandler<ReloadExclusionsRemoteCommand>
    {
        private readonly IDiscoveryRulesService service;
        private readonly ICustomersService customersService;

        public ReloadExclusionsRemoteCommandHandler(IDiscoveryRulesService service, ICustomersService customersService)
        {
            this.service = service;
            this.customersService = customersService;
        }

        public override async Task Handle(ReloadExclusionsRemoteCommand command, CancellationToken ct)
        {
            var customer = await customersService.GetById(command.CustomerId, ct)
                ?? throw new InvalidOperationException($"Customer {command.CustomerId} not found");
            await service.Execute(new RetrieveAndUpsertExclusionsCommand(customer));
        }
    }
}

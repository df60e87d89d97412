/*
 * Replaces the PaperCut configuration of one stored customer with the one carried by the remote
 * command. The customer is loaded by id, a copy is made with only that setting changed, and the
 * copy is written back through the same customer service.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.RemoteCommands.Commands;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    public class SetPaperCutConfigRemoteCommandHandler : RemoteCommandHandler<SetPaperCutConfigsRemoteCommand>
    {
        private readonly ILogger<SetPaperCutConfigRemoteCommandHandler> logger;
        private ICustomersService customerService;

        public SetPaperCutConfigRemoteCommandHandler(ICustomersService customerService, ILogger<SetPaperCutConfigRemoteCommandHandler> logger = null)
        {
            this.customerService = customerService;
            this.logger = logger ?? new NullLogger<SetPaperCutConfigRemoteCommandHandler>();
        }
        public override async Task Handle(SetPaperCutConfigsRemoteCommand command, CancellationToken ct)
        {
            this.logger.LogInformation("Handle SetPaperCutConfigs RemoteCommand - customerid :{customerid}", command.CustomerId);

            CustomerInfo customer = await customerService.GetById(command.CustomerId, ct);

            // The with expression copies every other field from the loaded customer, so the upsert
            // keeps them and changes only PaperCutConfig.
            var currentCustomer = customer with
            {
                PaperCutConfig = command.PapercutConfig
            };

            await customerService.Upsert(currentCustomer, ct);


        }
    }
}

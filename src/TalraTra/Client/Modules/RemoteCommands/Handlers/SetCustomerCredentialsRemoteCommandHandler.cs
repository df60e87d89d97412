using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Stores (inserts or replaces) one SNMP credential of a served customer.
    /// </summary>
    public class SetCustomerCredentialsRemoteCommandHandler : RemoteCommandHandler<SetCustomerCredentialsRemoteCommand>
    {
        private readonly ICredentialsService credentialsService;
        private readonly ICustomersService customersService;
        private readonly ILogger<SetCustomerCredentialsRemoteCommandHandler> logger;

        public SetCustomerCredentialsRemoteCommandHandler(ICredentialsService credentialsService, ICustomersService customersService, ILogger<SetCustomerCredentialsRemoteCommandHandler> logger = null)
        {
            this.credentialsService = credentialsService;
            this.customersService = customersService;
            this.logger = logger ?? new NullLogger<SetCustomerCredentialsRemoteCommandHandler>();
        }

        public override async Task Handle(SetCustomerCredentialsRemoteCommand command, CancellationToken ct)
        {
            logger.LogInformation("Handle SetCustomerCredentials RemoteCommand - customerid: {customerid}, id: {id}", command.CustomerId, command.Id?.Value);
            _ = await customersService.GetById(command.CustomerId, ct)
                ?? throw new InvalidOperationException($"Customer {command.CustomerId} not found");

            await credentialsService.Upsert(new Credential(command.Id, command.CustomerId, command.CredentialsV2, command.CredentialsV3));
        }
    }
}

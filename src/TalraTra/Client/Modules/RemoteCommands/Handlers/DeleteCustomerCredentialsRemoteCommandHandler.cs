using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Deletes one stored credential of the customer; a credential the customer does not have is
    /// an error.
    /// </summary>
    public class DeleteCustomerCredentialsRemoteCommandHandler : RemoteCommandHandler<DeleteCustomerCredentialsRemoteCommand>
    {
        private readonly ICredentialsService credentialsService;
        private readonly ILogger<DeleteCustomerCredentialsRemoteCommandHandler> logger;

        public DeleteCustomerCredentialsRemoteCommandHandler(ICredentialsService credentialsService, ILogger<DeleteCustomerCredentialsRemoteCommandHandler> logger = null)
        {
            this.credentialsService = credentialsService;
            this.logger = logger ?? new NullLogger<DeleteCustomerCredentialsRemoteCommandHandler>();
        }

        public override async Task Handle(DeleteCustomerCredentialsRemoteCommand command, CancellationToken ct)
        {
            logger.LogInformation("Handle DeleteCustomerCredentials RemoteCommand - customerid: {customerid}, id: {id}", command.CustomerId, command.Id?.Value);
            var credential = await credentialsService.Get(command.Id);
            if (credential == null || credential.CustomerId != command.CustomerId)
            {
                throw new InvalidOperationException($"Credential {command.Id?.Value} of customer {command.CustomerId} not found");
            }

            await credentialsService.DeleteById(command.Id);
        }
    }
}

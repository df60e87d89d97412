using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers;

/// <summary>
/// Queues a discovery of the named customer configuration in the tenant's command buffer, ahead
/// of the scheduled commands.
/// </summary>
public class DoDiscoveryRemoteCommandHandler : RemoteCommandHandler<DoDiscoveryRemoteCommand>
{
    private readonly ITenantsService tenantService;
    private readonly ICommandsBufferService bufferService;
    private readonly ILogger<DoDiscoveryRemoteCommandHandler> logger;

    public DoDiscoveryRemoteCommandHandler(ITenantsService tenantService, ICommandsBufferService bufferService, ILogger<DoDiscoveryRemoteCommandHandler> logger = null)
    {
        this.tenantService = tenantService;
        this.bufferService = bufferService;
        this.logger = logger ?? new NullLogger<DoDiscoveryRemoteCommandHandler>();
    }

    public override async Task Handle(DoDiscoveryRemoteCommand command, CancellationToken ct)
    {
        logger.LogInformation("Handle Do Discovery RemoteCommand - customerconfigurationid : {cc}", command.CustomerConfigurationId);
        var tenants = await tenantService.GetAll(ct);
        var tenant = tenants.FirstOrDefault(t => t.CustomerConfigurationId == new CustomerConfigurationId(command.CustomerConfigurationId) && t.CustomerId == command.CustomerId)
            ?? throw new Exception("Tenant not found.");

        await bufferService.Schedule(new DiscoverPrintersCommand(CommandId.New(), tenant.Id, 1));
    }
}

/*
 * Schedules, completes and lists ready commands per tenant, and can clear the buffer.
 */
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;

namespace TalraTra.Client.Modules.CommandsBuffer;

public interface ICommandsBufferService
{
    Task Schedule(Command command);
    Task Complete(CommandId commandId);
    Task<Command[]> GetReadyCommands(TenantId tenantId, int limit);
    Task Clear();
}

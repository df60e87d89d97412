/*
 * Storage for buffered command envelopes, queried by filter or by tenant.
 */
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;

namespace TalraTra.Client.Modules.CommandsBuffer;

public interface ICommandsBufferRepository
{
    Task<CommandEnvelope> GetActive(CommandFilter filter);
    /// <summary>
    /// The limit caps how many envelopes are returned for the tenant.
    /// </summary>
    Task<CommandEnvelope[]> GetNext(TenantId tenantId, int limit);
    Task Upsert(CommandEnvelope envelope);
    Task Delete(CommandId id);
    Task DeleteAll();
}

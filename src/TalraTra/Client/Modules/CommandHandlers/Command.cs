/*
 * Base record for every command: an id, the tenant it belongs to, and a priority that defaults to
 * 0.
 */
using TalraTra.Client.Modules.AgentConfigurations.Tenants;

namespace TalraTra.Client.Modules.CommandHandlers;

public abstract record Command(CommandId Id, TenantId TenantId, int Priority = 0);

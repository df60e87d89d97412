/*
 * Abstract base for commands that target a single printer: it adds a printer id to the
 * tenant-scoped Command.
 */
using TalraTra.Client.Modules.AgentConfigurations.Tenants;

namespace TalraTra.Client.Modules.CommandHandlers;

public abstract record ScanCommand(CommandId Id, TenantId TenantId, string PrinterId, int Priority = 0)
    : Command(Id, TenantId, Priority);

/*
 * A command that discovers printers for one tenant. Name is the record's own type name, taken with
 * nameof at compile time.
 */
using TalraTra.Client.Modules.AgentConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;

namespace TalraTra.Client.Modules.CommandHandlers;

public record DiscoverPrintersCommand(CommandId Id, TenantId TenantId, int Priority = 0): Command(Id, TenantId, Priority)
{
    public const string Name = nameof(DiscoverPrintersCommand);
}

/*
 * Scan command record that passes its id, tenant, printer id and priority unchanged to
 * ScanCommand.
 */
using TalraTra.Client.Modules.AgentConfigurations.Tenants;

namespace TalraTra.Client.Modules.CommandHandlers;

public record ScanHpLfpCommand(CommandId Id, TenantId TenantId, string PrinterId, int Priority = 0) : ScanCommand(Id, TenantId, PrinterId, Priority)
{
    public const string Name = nameof(ScanHpLfpCommand);

    /// <summary>
    /// Each access builds a new instance with Guid.Empty ids, an empty printer id and priority 0.
    /// </summary>
    public static ScanHpLfpCommand EMPTY => new(new CommandId(Guid.Empty), new TenantId(Guid.Empty), string.Empty);
}

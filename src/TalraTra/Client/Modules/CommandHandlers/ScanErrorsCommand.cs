/*
 * Immutable scan request for one printer, forwarding id, tenant and priority to ScanCommand.
 */
using TalraTra.Client.Modules.AgentConfigurations.Tenants;


namespace TalraTra.Client.Modules.CommandHandlers;

public record ScanErrorsCommand(CommandId Id, TenantId TenantId, string PrinterId, int Priority = 0)
    : ScanCommand(Id, TenantId, PrinterId, Priority)
{
    /// <summary>
    /// nameof ties this value to the type name.
    /// </summary>
    public const string Name = nameof(ScanErrorsCommand);
}

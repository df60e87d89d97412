/*
 * A scan command aimed at one printer. Name holds the record's type name, taken with nameof.
 */
namespace TalraTra.Client.Modules.CommandHandlers;

public record ScanEmbeddedCommand(CommandId Id, AgentConfigurations.Tenants.TenantId TenantId, string PrinterId, int Priority = 0)
    : ScanCommand(Id, TenantId, PrinterId, Priority)
{
    public const string Name = nameof(ScanEmbeddedCommand);
}

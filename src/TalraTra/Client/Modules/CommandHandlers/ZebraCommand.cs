/*
 * Positional record that passes every field to ScanCommand unchanged, with Priority defaulting to
 * zero.
 */
using TalraTra.Client.Modules.AgentConfigurations.Tenants;


namespace TalraTra.Client.Modules.CommandHandlers
{
    public record ZebraCommand
        (CommandId Id, TenantId TenantId, string PrinterId, int Priority = 0)
        : ScanCommand(Id, TenantId, PrinterId, Priority);
}

/*
 * Describes the key that commands are deduplicated by: type, tenant, printer id and priority.
 */
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;

namespace TalraTra.Client.Modules.CommandsBuffer;

public record CommandFilter(
    Type CommandType,
    TenantId TenantId,
    string PrinterId,
    int Priority = 0)
{
    /// <summary>
    /// Commands not tied to a printer all use the fixed printer id NO_PRINTER, so every part of the
    /// key is still filled.
    /// </summary>
    public static CommandFilter NoPrinter<TCommand>(TenantId tenantId, int priority = 0) where TCommand : Command =>
        new(typeof(TCommand), tenantId, "NO_PRINTER", priority);

    public static CommandFilter WithPrinter<TCommand>(TenantId tenantId, string printerId, int priority = 0) where TCommand : ScanCommand =>
        new(typeof(TCommand), tenantId, printerId, priority);
}

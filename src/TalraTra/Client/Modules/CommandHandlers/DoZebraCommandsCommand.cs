/*
 * Immutable record that pairs a JSON command string with one printer's Zebra command fields.
 */
using TalraTra.Client.Modules.AgentConfigurations.Tenants;


namespace TalraTra.Client.Modules.CommandHandlers;

public record DoZebraCommandsCommand
    (CommandId Id, TenantId TenantId, string PrinterId, string JsonCommands, int Priority = 0)
    : ZebraCommand(Id, TenantId, PrinterId, Priority)
{
    /// <summary>
    /// nameof keeps this string identical to the record's type name.
    /// </summary>
    public const string Name = nameof(DoZebraCommandsCommand);
};

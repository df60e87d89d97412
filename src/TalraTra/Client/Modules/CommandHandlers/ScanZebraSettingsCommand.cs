/*
 * Immutable Zebra command whose extra parameter object lists the settings to collect from one
 * printer.
 */
using TalraTra.Client.Modules.AgentConfigurations.Tenants;


namespace TalraTra.Client.Modules.CommandHandlers;

public record ScanZebraSettingsCommand
    (CommandId Id, TenantId TenantId, string PrinterId, ScanZebraSettingsCommandParameters SettingsToCollect, int Priority = 0)
    : ZebraCommand(Id, TenantId, PrinterId, Priority)
{
    /// <summary>
    /// nameof keeps this string identical to the record's type name.
    /// </summary>
    public const string Name = nameof(ScanZebraSettingsCommand);
};

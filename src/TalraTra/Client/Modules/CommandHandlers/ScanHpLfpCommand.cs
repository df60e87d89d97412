using TalraTra.Client.Modules.AgentConfigurations.Tenants;

namespace TalraTra.Client.Modules.CommandHandlers;

public record ScanHpLfpCommand(CommandId Id, TenantId TenantId, string PrinterId, int Priority = 0) : ScanCommand(Id, TenantId, PrinterId, Priority)
{
    /// <summary>
    /// Hides the base Name, so this type reports its own name rather than the base command's.
    /// </summary>
    public new const string Name = nameof(ScanHpLfpCommand);

    public new static ScanHpLfpCommand EMPTY => new(new CommandId(Guid.Empty), new TenantId(Guid.Empty), string.Empty);
}

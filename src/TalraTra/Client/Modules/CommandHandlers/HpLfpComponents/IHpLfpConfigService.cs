/*
 * Gathers the configuration, customer and printer that an HP LFP scan needs.
 */
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.Printers;

namespace TalraTra.Client.Modules.CommandHandlers.HpLfpComponents;

public interface IHpLfpConfigService
{
    /// <summary>
    /// The nullable tuple lets implementations return null instead of the three parts, which
    /// callers must check.
    /// </summary>
    Task<(CustomerConfiguration, CustomerInfo, Printer)?> GetConfig(ScanHpLfpCommand command, CancellationToken ct);
}

/*
 * Handles HP LFP data collected for a printer, together with its customer configuration.
 */
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.Printers;
using TalraTra.HPLFP.Definition;

namespace TalraTra.Client.Modules.CommandHandlers.HpLfpComponents;

public interface IOnHpLfpCollectSuccessService
{
    Task Handle(LfpData lfpData, Printer printer, CustomerConfiguration customerConfiguration, CancellationToken ct);
}

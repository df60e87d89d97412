/*
 * Runs the activation commands for the agent and for its configurations.
 */
using TalraTra.Client.Modules.AgentConfigurations.Customers;

namespace TalraTra.Client.Modules.AgentConfigurations;

public interface IAgentConfigurationsService
{
    Task Execute(ActivateAgentCommand command, CancellationToken ct);
    Task Execute(ActivateConfigurationsCommand command, CancellationToken ct);
}

/*
 * Declares the connectors service contract, whose Execute overloads are chosen by argument type:
 * proxy, connector config, services configuration or log level.
 */
using TalraTra.Client.Modules.AgentConfigurations;

namespace TalraTra.Client.Modules.Connectors;

public interface IConnectorsService
{
    Task Execute(SetProxyCommand setProxyCommand);
    Task Execute(SetConnectorConfigCommand model);
    Task Execute(SetServicesConfigurationCommand model);
    /// <summary>
    /// Applies the given log level.
    /// </summary>
    Task Execute(string LogLevel);
}

using TalraTra.Client.Modules.AgentConfigurations;

namespace TalraTra.Client.Modules.Connectors;

public interface IConnectorsService
{
    Task Execute(SetProxyCommand registerConnectorCommand);
    Task Execute(SetConnectorConfigCommand model);
    Task Execute(SetServicesConfigurationCommand model);
    /// <summary>
    /// Applies the given log level.
    /// </summary>
    Task Execute(string LogLevel);
}

/*
 * Immutable value record grouping a connector's identity, optional proxy credentials and backend
 * connection settings.
 */
namespace TalraTra.Client.Modules.Connectors;

public record Connector(
    ConnectorId Id,
    
    string? ProxyServer,
    string? ProxyPort,
    string? ProxyUsername,
    string? ProxyPassword,
    
    string BackendUrl,
    bool IsMqttEnabled,
    int PingInterval,
    string LogLevel
);

namespace TalraTra.Client.Modules.Connectors;

/// <summary>
/// Backend address, MQTT switch, polling interval and SNMP agent mode to write to the settings.
/// </summary>
public record SetConnectorConfigCommand(string RemoteUrl, bool UseMqtt, int PingInterval, bool SnmpAgentUseBlocking);

/// <summary>
/// The optional services to switch on or off.
/// </summary>
public record SetServicesConfigurationCommand(
    bool DisableEnvironmentInformation,
    bool DisableNetworkingInformation,
    bool DisableRemoteWs,
    bool DisableMqtt,
    bool DisableAutomaticUpdate,
    bool DisableZebraUpdate);

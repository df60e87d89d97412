/*
 * Immutable records for MQTT setup: an id wrapper, the connection settings (credentials, PEM
 * certificates, TLS/WebSocket options, timing) and topic subscriptions with their quality of
 * service.
 */
namespace TalraTra.Client.Modules.Mqtt;

public record MqttConfigurationId(string Value);

public record MqttConfiguration(
    string ClientId,
    string CaRootPemCert,
    string ClientPemCert,
    string ClientKeyPemCert,
    string Username,
    string Password,
    string Host,
    int Port,
    bool UseTls,
    bool UseWss,
    string WssUri,
    int AutoReconnectDelay,
    int KeepAlivePeriod,
    int SslProtocolVersion,
    IEnumerable<Subscription> Subscriptions);
    
public record Subscription(string TopicFilter, QualityOfService Qos);

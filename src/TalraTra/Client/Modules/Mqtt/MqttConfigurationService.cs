/*
 * Gets the MQTT settings from the remote side through the gRPC proxy and saves each non-null
 * result to the repository before returning it. A null remote result skips storage and comes back
 * as null. Upsert hands the record to the repository and can be called on its own.
 */
using TalraTra.Client.Modules.GrpcClient;

using TalraTra.Common.Rules;
using TalraTra.Common.Rules.Definition;

using Google.Protobuf.Collections;

namespace TalraTra.Client.Modules.Mqtt;

/// <inheritdoc cref="IMqttConfigurationService"/>
public class MqttConfigurationService : IMqttConfigurationService
{
    private readonly IMqttConfigurationsRepository repository;
    private readonly IGrpcProxy proxy;

    /// <inheritdoc />
    public MqttConfigurationService(IMqttConfigurationsRepository repository, IGrpcProxy proxy)
    {
        this.proxy = proxy;
        this.repository = repository;
    }
    
    /// <inheritdoc cref="IMqttConfigurationService.Get"/>
    public async Task<MqttConfiguration> Get(CancellationToken ct)
    {
        var configuration = await proxy.GetRemoteMqttConfiguration(ct);
        if (configuration != null)
        {
            // Saving is awaited before the return, so a storage failure surfaces as an exception
            // from Get and the fetched value is not handed back.
            await Upsert(configuration, ct);
            return configuration;
        }

        return null;
    }
    
    private static readonly MqttConfigurationId ConfigurationId = new("mqtt");

    /// <inheritdoc cref="IMqttConfigurationService.Upsert"/>
    public Task Upsert(MqttConfiguration configuration, CancellationToken ct) => repository.Upsert(configuration);

    /// <summary>
    /// Mutable property-bag shape covering a subset of the record's fields, with subscriptions as
    /// an array and quality of service held as an int.
    /// </summary>
    private class MqttConfigurationValue
    {
        public string ClientId { get; set; }
        public string CaRootPemCert { get; set; }
        public string ClientPemCert { get; set; }
        public string ClientKeyPemCert{ get; set; }
        public string Password { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public MqttSubscriptionValue[] Subscriptions { get; set; }
    }
    private class MqttSubscriptionValue
    {
        public string TopicFilter { get; set; }
        public int QualityOfService { get; set; }
    }
}

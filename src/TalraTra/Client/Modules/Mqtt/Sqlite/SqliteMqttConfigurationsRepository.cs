using Dapper;
using Newtonsoft.Json;
using TalraTra.Client.Infrastructure;

namespace TalraTra.Client.Modules.Mqtt.Sqlite;

/// <summary>
/// The MQTT configuration stored as one JSON document under its id.
/// </summary>
public class SqliteMqttConfigurationsRepository : IMqttConfigurationsRepository
{
    private static readonly MqttConfigurationId ConfigurationId = new("mqtt");
    private readonly IConnectionFactory factory;

    public SqliteMqttConfigurationsRepository(IConnectionFactory factory)
    {
        this.factory = factory;
    }

    public async Task<MqttConfiguration> Get(MqttConfigurationId id)
    {
        using var connection = await factory.GetReadyConnection();
        var document = await connection.QuerySingleOrDefaultAsync<string>(
            "SELECT Document FROM MqttConfigurations WHERE Id = @Value", new { id.Value });
        return document is null ? null : JsonConvert.DeserializeObject<MqttConfiguration>(document);
    }

    public async Task Upsert(MqttConfiguration configuration)
    {
        using var connection = await factory.GetReadyConnection();
        await connection.ExecuteAsync(@"
INSERT INTO MqttConfigurations (Id, Document) VALUES (@Value, @Document)
ON CONFLICT(Id) DO UPDATE SET Document = @Document",
            new { ConfigurationId.Value, Document = JsonConvert.SerializeObject(configuration) });
    }
}

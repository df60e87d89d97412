using Dapper;
using Newtonsoft.Json;
using TalraTra.Client.Infrastructure;

namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations.Sqlite;

/// <summary>
/// Customer configurations stored as JSON documents, one row per configuration id.
/// </summary>
public class SqliteCustomerConfigurationsRepository : ICustomerConfigurationsRepository
{
    private readonly IConnectionFactory factory;

    public SqliteCustomerConfigurationsRepository(IConnectionFactory factory)
    {
        this.factory = factory;
    }

    public async Task<CustomerConfiguration> Get(CustomerConfigurationId id)
    {
        using var connection = await factory.GetReadyConnection();
        var document = await connection.QuerySingleOrDefaultAsync<string>(CustomerConfigurationsQueries.Get, new { id.Value });
        return document is null ? null : JsonConvert.DeserializeObject<CustomerConfiguration>(document);
    }

    public async Task<CustomerConfiguration[]> GetAll()
    {
        using var connection = await factory.GetReadyConnection();
        var documents = await connection.QueryAsync<string>(CustomerConfigurationsQueries.GetAll);
        return documents.Select(JsonConvert.DeserializeObject<CustomerConfiguration>).ToArray();
    }

    public async Task Insert(CustomerConfiguration configuration)
    {
        using var connection = await factory.GetReadyConnection();
        await connection.ExecuteAsync(CustomerConfigurationsQueries.Insert, new
        {
            configuration.Id.Value,
            configuration.CustomerId,
            Document = JsonConvert.SerializeObject(configuration)
        });
    }

    public async Task DeleteAll(int customerId)
    {
        using var connection = await factory.GetReadyConnection();
        await connection.ExecuteAsync(CustomerConfigurationsQueries.DeleteAll, new { CustomerId = customerId });
    }
}

public static class CustomerConfigurationsQueries
{
    public static readonly string Get = "SELECT Document FROM CustomerConfigurations WHERE Id = @Value";
    public static readonly string GetAll = "SELECT Document FROM CustomerConfigurations ORDER BY Id";
    public static readonly string Insert = @"
INSERT INTO CustomerConfigurations (Id, CustomerId, Document) VALUES (@Value, @CustomerId, @Document)
ON CONFLICT(Id) DO UPDATE SET CustomerId = @CustomerId, Document = @Document";
    public static readonly string DeleteAll = "DELETE FROM CustomerConfigurations WHERE CustomerId = @CustomerId";
}

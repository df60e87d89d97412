using Dapper;
using Newtonsoft.Json;
using TalraTra.Client.Infrastructure;

namespace TalraTra.Client.Modules.AgentConfigurations.Customers.Sqlite;

/// <summary>
/// Customers registered by this agent, one row per customer id.
/// </summary>
public class SqliteCustomersRepository : ICustomersRepository
{
    private readonly IConnectionFactory factory;

    public SqliteCustomersRepository(IConnectionFactory factory)
    {
        this.factory = factory;
    }

    public async Task<CustomerInfo[]> GetAll()
    {
        using var connection = await factory.GetReadyConnection();
        var documents = await connection.QueryAsync<CustomerDocument>(CustomersQueries.GetAll);
        return documents.Select(x => x.ToResource()).ToArray();
    }

    public async Task<CustomerInfo[]> GetAllRegisteredAndStaged()
    {
        using var connection = await factory.GetReadyConnection();
        var documents = await connection.QueryAsync<CustomerDocument>(CustomersQueries.GetAllRegisteredAndStaged);
        return documents.Select(x => x.ToResource()).ToArray();
    }

    public async Task Upsert(CustomerInfo info)
    {
        using var connection = await factory.GetReadyConnection();
        await connection.ExecuteAsync(CustomersQueries.Upsert, CustomerDocument.From(info));
    }

    public async Task<CustomerInfo> Get(int customerId)
    {
        using var connection = await factory.GetReadyConnection();
        var document = await connection.QuerySingleOrDefaultAsync<CustomerDocument>(CustomersQueries.Get, new { Id = customerId });
        return document?.ToResource();
    }

    public async Task<bool> DeleteById(int customerId)
    {
        using var connection = await factory.GetReadyConnection();
        return await connection.ExecuteAsync(CustomersQueries.Delete, new { Id = customerId }) > 0;
    }

    public async Task<CustomerInfo> GetByCode(string customerCode)
    {
        using var connection = await factory.GetReadyConnection();
        var document = await connection.QueryFirstOrDefaultAsync<CustomerDocument>(CustomersQueries.GetByCode, new { CustomerCode = customerCode });
        return document?.ToResource();
    }

    /// <summary>
    /// The number of customers with HP SDS and the number with Universal Print.
    /// </summary>
    public async Task<(int, int)> HaveServicesEnabled()
    {
        using var connection = await factory.GetReadyConnection();
        var counts = await connection.QuerySingleAsync<(long HpSds, long UniversalPrint)>(CustomersQueries.CountServicesEnabled);
        return ((int)counts.HpSds, (int)counts.UniversalPrint);
    }

    private class CustomerDocument
    {
        public int Id { get; set; }
        public string CustomerCode { get; set; }
        public string Identifier { get; set; }
        public string? License { get; set; }
        public string Status { get; set; }
        public bool IsHpSds { get; set; }
        public bool IsUniversalPrint { get; set; }
        public string? PaperCutConfig { get; set; }

        public static CustomerDocument From(CustomerInfo info) => new()
        {
            Id = info.Id.Value,
            CustomerCode = info.CustomerCode,
            Identifier = info.Identifier,
            License = info.License,
            Status = info.Status,
            IsHpSds = info.IsHpSds,
            IsUniversalPrint = info.IsUniversalPrint,
            PaperCutConfig = info.PaperCutConfig is null ? null : JsonConvert.SerializeObject(info.PaperCutConfig)
        };

        public CustomerInfo ToResource() => new(new CustomerInfoId(Id), CustomerCode, Identifier, License, Status,
            IsHpSds, IsUniversalPrint,
            PaperCutConfig is null ? null : JsonConvert.DeserializeObject<PaperCutConfig>(PaperCutConfig));
    }
}

public static class CustomersQueries
{
    private const string Select =
        "SELECT Id, CustomerCode, Identifier, License, Status, IsHpSds, IsUniversalPrint, PaperCutConfig FROM Customers";

    public static readonly string GetAll = Select + " ORDER BY Id";
    public static readonly string GetAllRegisteredAndStaged = Select + " WHERE Status IN ('Registered', 'Staged') ORDER BY Id";
    public static readonly string Get = Select + " WHERE Id = @Id";
    public static readonly string GetByCode = Select + " WHERE CustomerCode = @CustomerCode ORDER BY Id";
    public static readonly string Delete = "DELETE FROM Customers WHERE Id = @Id";
    public static readonly string CountServicesEnabled =
        "SELECT IFNULL(SUM(IsHpSds), 0) AS HpSds, IFNULL(SUM(IsUniversalPrint), 0) AS UniversalPrint FROM Customers";
    public static readonly string Upsert = @"
INSERT INTO Customers (Id, CustomerCode, Identifier, License, Status, IsHpSds, IsUniversalPrint, PaperCutConfig)
VALUES (@Id, @CustomerCode, @Identifier, @License, @Status, @IsHpSds, @IsUniversalPrint, @PaperCutConfig)
ON CONFLICT(Id) DO UPDATE SET CustomerCode = @CustomerCode, Identifier = @Identifier, License = @License,
    Status = @Status, IsHpSds = @IsHpSds, IsUniversalPrint = @IsUniversalPrint, PaperCutConfig = @PaperCutConfig";
}

using Dapper;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Utilities;
using Newtonsoft.Json;

using System.Linq;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules.Sqlite;

public class SqliteDiscoveryRulesRepository : IDiscoveryRulesRepository
{
    private readonly IConnectionFactory factory;
    private readonly ICipherService cipherService;

    /// <summary>
    /// Without a supplied cipher service CipherServiceNoEncryption is used, so the field-level
    /// Encrypt and Decrypt calls below always have a target.
    /// </summary>
    public SqliteDiscoveryRulesRepository(IConnectionFactory factory, ICipherService? cipherService = null)
    {
        this.factory = factory;
        this.cipherService = cipherService ?? new CipherServiceNoEncryption();
    }

    /// <summary>
    /// Returns null when no row matches the id and also when the stored JSON is the literal text
    /// null.
    /// </summary>
    public async Task<DiscoveryRulesConfiguration?> Get(DiscoveryRulesConfigurationId id)
    {
        using var connection = await factory.GetReadyConnection();

        var document = await connection.QuerySingleOrDefaultAsync<string>(DiscoveryRulesQueries.Get, new
        {
            id = id.Value
        });

        if (document is null)
        {
            return null;
        }

        var documentObj = JsonConvert.DeserializeObject<DiscoveryRulesConfigurationDocument>(document);

        return documentObj?.ToResource(cipherService);
    }

    /// <summary>
    /// Rows are deserialized and mapped in query order; no rows give an empty array.
    /// </summary>
    public async Task<DiscoveryRulesConfiguration[]> GetAll()
    {
        using var connection = await factory.GetReadyConnection();

        var documents = await connection.QueryAsync<string>(DiscoveryRulesQueries.GetAll);

        return documents.Select(document => JsonConvert.DeserializeObject<DiscoveryRulesConfigurationDocument>(document))
            .Select((document) => document.ToResource(cipherService))
            .ToArray();
    }

    /// <summary>
    /// The document is built before the connection is opened; the anonymous object's members take
    /// the names Value, CustomerId and document, which are the parameter names Dapper binds.
    /// </summary>
    public async Task Insert(DiscoveryRulesConfiguration configuration)
    {
        var document = configuration.ToDocument(cipherService);

        using var connection = await factory.GetReadyConnection();

        await connection.ExecuteAsync(DiscoveryRulesQueries.Insert, new
        {
            configuration.Id.Value,
            configuration.CustomerId,
            document = JsonConvert.SerializeObject(document)
        });
    }

    public async Task DeleteAll(int customerId)
    {
        using var connection = await factory.GetReadyConnection();

        await connection.ExecuteAsync(DiscoveryRulesQueries.DeleteAll, new { customerId });
    }

    /// <summary>
    /// No rows yield null rather than an empty array; otherwise each row's four stored fields are
    /// decrypted into a CustomerExclusion.
    /// </summary>
    public async Task<CustomerExclusion[]?> GetExclusions(int customerId)
    {
        using var connection = await factory.GetReadyConnection();

        var documents = await connection.QueryAsync<CustomerExclusionDocument>(ExclusionsQueries.GetByCustomer, new { customerId });

        if (documents is null || !documents.Any())
        {
            return default;
        }

        return documents.Select(x => new CustomerExclusion(
            cipherService.Decrypt(x.IpAddress),
            cipherService.Decrypt(x.SerialNumber),
            cipherService.Decrypt(x.MacAddress),
            cipherService.Decrypt(x.Hostname)
        )).ToArray();
    }

    /// <summary>
    /// Every exclusion gets a fresh GUID string as its row id and each field is encrypted
    /// separately; Dapper runs the insert once per element, so an empty array inserts nothing.
    /// </summary>
    public async Task InsertExclusions(CustomerExclusion[] exclusions, int customerId)
    {
        using var connection = await factory.GetReadyConnection();

        var documents = exclusions.ToList().Select(value => new CustomerExclusionDocument
        {
            Id = System.Guid.NewGuid().ToString(),
            CustomerId = customerId,
            IpAddress = cipherService.Encrypt(value.IpAddress),
            SerialNumber = cipherService.Encrypt(value.SerialNumber),
            MacAddress = cipherService.Encrypt(value.MacAddress),
            Hostname = cipherService.Encrypt(value.Hostname)
        });

        await connection.ExecuteAsync(ExclusionsQueries.Insert, documents);
    }

    public async Task DeleteAllExclusions(int customerId)
    {
        using var connection = await factory.GetReadyConnection();

        await connection.ExecuteAsync(ExclusionsQueries.DeleteAll, new { customerId });
    }

    /// <summary>
    /// Same shape as GetExclusions: null when the customer has no rows, otherwise three decrypted
    /// fields per override.
    /// </summary>
    public async Task<CustomerOverride[]?> GetOverrides(int customerId)
    {
        using var connection = await factory.GetReadyConnection();

        var documents = await connection.QueryAsync<CustomerOverridesDocument>(OverridesQueries.GetByCustomer, new { customerId });

        if (documents is null || !documents.Any())
        {
            return default;
        }

        return documents.Select(x => new CustomerOverride(
            cipherService.Decrypt(x.MacAddressOrIpAddress),
            cipherService.Decrypt(x.Brand),
            cipherService.Decrypt(x.Model)
        )).ToArray();
    }

    /// <summary>
    /// Like InsertExclusions: one row per override with a new GUID id and each field encrypted,
    /// executed once per element.
    /// </summary>
    public async Task InsertOverrides(CustomerOverride[] overrides, int customerId)
    {
        using var connection = await factory.GetReadyConnection();

        var documents = overrides.ToList().Select(value => new CustomerOverridesDocument
        {
            Id = System.Guid.NewGuid().ToString(),
            CustomerId = customerId,
            MacAddressOrIpAddress = cipherService.Encrypt(value.MacAddressOrIpAddress),
            Brand = cipherService.Encrypt(value.Brand),
            Model = cipherService.Encrypt(value.Model),
        });

        await connection.ExecuteAsync(OverridesQueries.Insert, documents);
    }

    public async Task DeleteAllOverrides(int customerId)
    {
        using var connection = await factory.GetReadyConnection();

        await connection.ExecuteAsync(OverridesQueries.DeleteAll, new { customerId });
    }
}

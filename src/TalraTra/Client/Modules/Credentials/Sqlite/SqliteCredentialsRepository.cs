using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Utilities;

namespace TalraTra.Client.Modules.Credentials.Sqlite;

public class SqliteCredentialsRepository : ICredentialsRepository
{
    private readonly IConnectionFactory factory;
    private readonly ICipherService cipherService;

    public SqliteCredentialsRepository(IConnectionFactory factory, ICipherService? cipherService = null)
    {
        this.factory = factory;
        // With no cipher service supplied, the repository falls back to CipherServiceNoEncryption,
        // so callers without one still get a working instance.
        this.cipherService = cipherService ?? new CipherServiceNoEncryption();
    }

    public async Task<Credential?> Get(CredentialId id)
    {
        using var connection = await factory.GetReadyConnection();

        // QuerySingleOrDefaultAsync gives null when no row matches and throws when more than one
        // does.
        var document = await connection.QuerySingleOrDefaultAsync<CredentialDocument>(
            sql: CredentialsQueries.GetById,
            param: new { Id = id.Value }
        );

        return document?.ToResource(cipherService);
    }

    /// <summary>
    /// Rows are fetched together before the first yield, but the connection stays open until the
    /// caller finishes or disposes the enumeration.
    /// </summary>
    public async IAsyncEnumerable<Credential> GetByCustomerId(int customerId)
    {
        using var connection = await factory.GetReadyConnection();

        var documents = await connection.QueryAsync<CredentialDocument>(
            sql: CredentialsQueries.GetByCustomerId,
            param: new { CustomerId = customerId }
        );

        if (documents is not null)
        {
            foreach (var document in documents)
            {
                yield return document.ToResource(cipherService);
            }
        }
    }

    public async Task Upsert(Credential credential)
    {
        // The document is built before the connection is opened, so a failed conversion never
        // opens one.
        var document = credential.ToDocument(cipherService);

        using var connection = await factory.GetReadyConnection();

        await connection.ExecuteAsync(
            sql: CredentialsQueries.Upsert,
            param: document
        );
    }

    public async Task<int> DeleteAllByCustomerId(int customerId)
    {
        using var connection = await factory.GetReadyConnection();

        // Returns the count of affected rows, so zero means the customer had no stored
        // credentials.
        return await connection.ExecuteAsync(
            sql: CredentialsQueries.DeleteAll,
            param: new { CustomerId = customerId }
        );
    }

    public async Task<int> DeleteById(CredentialId id)
    {
        using var connection = await factory.GetReadyConnection();

        return await connection.ExecuteAsync(
            sql: CredentialsQueries.DeleteById,
            param: new { Id = id.Value }
        );
    }

    public async Task<Credential[]> GetAllConfiguredCredentials()
    {
        using var connection = await factory.GetReadyConnection();

        var documents = await connection.QueryAsync<CredentialDocument>(
            sql: CredentialsQueries.GetAllConfiguredCredentials,
            param: new { }
        );

        // A query with no rows gives an empty array rather than null.
        return documents.Select(x => x.ToResource(cipherService)).ToArray();
    }

}

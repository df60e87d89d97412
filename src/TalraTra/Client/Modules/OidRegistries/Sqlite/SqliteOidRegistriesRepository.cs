/*
 * Stores OID registry values in SQLite through Dapper, keyed by brand, model and category, with
 * table version also used when reading and replacing. Values go through the cipher service on the
 * way in and out. Get and Delete switch to all-category queries when the category is All. Each
 * method opens and disposes its own connection from the factory.
 */
using System.Data.Common;

using Dapper;

using Microsoft.Data.Sqlite;

using TalraTra.Client.Infrastructure;
using TalraTra.Client.Utilities;

namespace TalraTra.Client.Modules.OidRegistries.Sqlite;

/// <summary>
/// OidRegistries repository in sqlite database
/// </summary>
public class SqliteOidRegistriesRepository : IOidRegistriesRepository
{
    private readonly IConnectionFactory factory;
    private readonly ICipherService cipherService;

    public SqliteOidRegistriesRepository(IConnectionFactory factory, ICipherService? cipherService = null)
    {
        this.factory = factory;
        // Falls back to a CipherServiceNoEncryption instance so the Encrypt and Decrypt calls
        // below always have a service to call.
        this.cipherService = cipherService ?? new CipherServiceNoEncryption();
    }

    /// <summary>
    /// Get values associated to an OidRegistryId
    /// </summary>
    public async Task<OidRegistry?> Get(OidRegistryId id)
    {
        using var connection = await factory.GetReadyConnection();
        // Category is sent as its interpolated text form, so the stored column is matched as a
        // string rather than as the raw category value.
        var rows = await connection.QueryAsync<string>(
            id.Category == OidRegistryCategories.All
                ? OidRegistryQueries.GetAllByKeys
                : OidRegistryQueries.GetByKeys,
            new
            {
                id.Brand,
                id.Model,
                Category = $"{id.Category}",
                id.OidTableVersion
            });

        // No matching rows yields null rather than a registry with an empty value list.
        if (rows == null || !rows.Any())
            return null;

        return new OidRegistry(id, cipherService.Decrypt(rows.ToArray()));
    }

    /// <summary>
    /// Insert values related to OidRegistryId id
    /// </summary>
    public async Task Upsert(OidRegistry registry)
    {
        using var connection = await factory.GetReadyConnection();
        // Delete and insert share this transaction so a reader never sees the registry half
        // replaced.
        using var tx = await connection.BeginTransactionAsync();

        try
        {
            // Clears existing rows for the same keys first, which turns the insert below into a
            // full replace.
            await connection.ExecuteAsync(
                OidRegistryQueries.DeleteByKeys,
                new
                {
                    registry.Id.Brand,
                    registry.Id.Model,
                    Category = $"{registry.Id.Category}",
                    registry.Id.OidTableVersion
                }, tx);

            // Blank or whitespace values are dropped. If every value is blank, the old rows are
            // still deleted and nothing is inserted.
            var documents = registry.Values.Where(value => !string.IsNullOrWhiteSpace(value))
                .Select(value => new OidRegistryDocument
                {
                    Brand = registry.Id.Brand,
                    Model = registry.Id.Model,
                    Category = $"{registry.Id.Category}",
                    Value = cipherService.Encrypt(value),
                    OidTableVersion = registry.Id.OidTableVersion
                });

            // Dapper runs the insert once per document in the sequence, all within the
            // transaction.
            await connection.ExecuteAsync(
                OidRegistryQueries.Insert, documents, tx);

            await tx.CommitAsync();
        }
        catch(Exception e)
        {
            // Commit is inside the try block, so a failed commit is also rolled back before being
            // rethrown.
            await tx.RollbackAsync();

            // The original exception text goes into the message and its HResult becomes the error
            // code. The original is not attached as an inner exception.
            throw new SqliteException(
                $"Error inserting oid registry item (Brand = {registry.Id.Brand} - Model = {registry.Id.Model} - Category = {registry.Id.Category}, {e}",
                e.HResult);
        }
    }

    /// <summary>
    /// Delete all values related to OidRegistryId id
    /// </summary>
    public async Task<int> Delete(OidRegistryId id)
    {
        using var connection = await factory.GetReadyConnection();

        // Returns the number of rows deleted as reported by the command.
        return await connection.ExecuteAsync(
            id.Category == OidRegistryCategories.All
                ? OidRegistryQueries.DeleteAllByKeys
                : OidRegistryQueries.DeleteByKeys,
            new
            {
                id.Brand,
                id.Model,
                Category = $"{id.Category}"
            });
    }

    /// <summary>
    /// Delete all registries
    /// </summary>
    public async Task<int> DeleteAll()
    {
        using var connection = await factory.GetReadyConnection();

        return await connection.ExecuteAsync(OidRegistryQueries.DeleteAll);
    }
}

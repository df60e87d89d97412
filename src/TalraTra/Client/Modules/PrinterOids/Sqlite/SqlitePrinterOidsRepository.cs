using Dapper;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.PrinterOids.Sqlite;

/// <summary>
/// The last values read from each printer, per category.
/// </summary>
public class SqlitePrinterOidsRepository : IPrinterOidsRepository
{
    private readonly IConnectionFactory factory;

    public SqlitePrinterOidsRepository(IConnectionFactory factory)
    {
        this.factory = factory;
    }

    /// <summary>
    /// A printer with no stored values gives an empty set, never null.
    /// </summary>
    public async Task<PrinterOid> Get(PrinterOidId id)
    {
        using var connection = await factory.GetReadyConnection();

        var documents = await connection.QueryAsync<PrinterOidDocument>(PrinterOidQueries.Get,
            new { id.PrinterId, Category = $"{id.Category}" });

        return new PrinterOid(id, documents.Select(x => new OidValue(x.Key, x.Value)).ToArray());
    }

    /// <summary>
    /// Replaces the printer's stored values of the category.
    /// </summary>
    public async Task Upsert(PrinterOid printerOids)
    {
        using var connection = await factory.GetReadyConnection();
        using var tx = await connection.BeginTransactionAsync();

        var category = $"{printerOids.Id.Category}";
        await connection.ExecuteAsync(PrinterOidQueries.DeleteByPrinterId,
            new { printerOids.Id.PrinterId, Category = category }, tx);
        await connection.ExecuteAsync(PrinterOidQueries.Insert,
            printerOids.Values.Select(x => new PrinterOidDocument
            {
                PrinterId = printerOids.Id.PrinterId,
                Category = category,
                Key = x.Key,
                Value = x.Value
            }), tx);

        await tx.CommitAsync();
    }

    public async Task<int> DeleteAllByPrinterId(string printerId, OidRegistryCategories category)
    {
        using var connection = await factory.GetReadyConnection();

        return await connection.ExecuteAsync(
            category == OidRegistryCategories.All ? PrinterOidQueries.DeleteAllByPrinterId : PrinterOidQueries.DeleteByPrinterId,
            new { PrinterId = printerId, Category = $"{category}" });
    }

    public async Task<int> Delete(string brand, string model, OidRegistryCategories category)
    {
        using var connection = await factory.GetReadyConnection();

        return await connection.ExecuteAsync(PrinterOidQueries.DeleteByBrandAndModel,
            new { Brand = brand, Model = model, Category = $"{category}" });
    }

    public async Task<int> DeleteAll()
    {
        using var connection = await factory.GetReadyConnection();

        return await connection.ExecuteAsync(PrinterOidQueries.DeleteAll);
    }
}

public static class PrinterOidQueries
{
    public static readonly string Get = @"
SELECT PrinterId, Category, Key, Value FROM PrinterOids WHERE PrinterId = @PrinterId AND Category = @Category ORDER BY RowId";
    public static readonly string Insert = @"
INSERT INTO PrinterOids (PrinterId, Category, Key, Value) VALUES (@PrinterId, @Category, @Key, @Value)";
    public static readonly string DeleteByPrinterId = "DELETE FROM PrinterOids WHERE PrinterId = @PrinterId AND Category = @Category";
    public static readonly string DeleteAllByPrinterId = "DELETE FROM PrinterOids WHERE PrinterId = @PrinterId";
    public static readonly string DeleteByBrandAndModel = @"
DELETE FROM PrinterOids WHERE Category = @Category
AND PrinterId IN (SELECT Id FROM Printers WHERE Brand = @Brand AND Model = @Model)";
    public static readonly string DeleteAll = "DELETE FROM PrinterOids";
}

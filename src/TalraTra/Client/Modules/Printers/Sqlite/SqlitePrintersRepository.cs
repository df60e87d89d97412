using Dapper;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.Printers.Sqlite;
/// <summary>
/// The cipher service is optional so callers can build the repository with only a connection
/// factory.
/// </summary>
public class SqlitePrintersRepository(IConnectionFactory factory, ICipherService? cipherService = null) : IPrintersRepository
{
    private readonly IConnectionFactory factory = factory;
    private readonly ICipherService cipherService = cipherService ?? new CipherServiceNoEncryption();

    public async Task<Printer?> Get(PrinterId id, CustomerConfigurationId customerConfigurationId, CancellationToken ct)
    {
        using var connection = await factory.GetReadyConnection(ct);

        // Dapper's QuerySingleOrDefaultAsync yields null when no row matches and throws when more
        // than one row comes back, so the id and customer configuration pair is expected to
        // identify at most one printer.
        var result = await connection.QuerySingleOrDefaultAsync<PrinterDocument>(
            PrinterQueries.GetById,
            new
            {
                Id = id.Value,
                CustomerConfigurationId = customerConfigurationId.Value
            }
        );

        return result?.ToResource(cipherService);
    }

    /// <summary>
    /// Matches on printer id alone, with no customer configuration filter; like Get, it throws if
    /// the query returns more than one row.
    /// </summary>
    public async Task<Printer?> GetFirst(PrinterId id, CancellationToken ct)
    {
        using var connection = await factory.GetReadyConnection(ct);

        var result = await connection.QuerySingleOrDefaultAsync<PrinterDocument>(
            PrinterQueries.GetFirst,
            new
            {
                Id = id.Value
            }
        );

        return result?.ToResource(cipherService);
    }

    public async IAsyncEnumerable<Printer> GetAllByCustomerConfigurationId(int customerId, int customerConfigurationId, string? filterByBrand = null, bool scanNotManaged = false, bool? filterByIsHPLFP = null, CancellationToken ct = default)
    {
        // A null cursor makes the first query start from the beginning; later queries pass the id
        // of the last printer yielded.
        string? lastRowId = null;
        // Starts true so the loop runs at least once; it stops only after a query returns an empty
        // page, which costs one extra query past the last page.
        var hasResults = true;

        // The using spans the whole loop, so the connection stays open until the caller finishes
        // or abandons the enumeration.
        using var connection = await factory.GetReadyConnection(ct);
        while (hasResults)
        {
            var results = await connection.QueryAsync<PrinterDocument>(
                PrinterQueries.GetPageByCustomerConfigurationId,
                new
                {
                    LastRowId = lastRowId,
                    CustomerId = customerId,
                    CustomerConfigurationId = customerConfigurationId,
                    FilterByBrand = filterByBrand,
                    ScanNotManaged = scanNotManaged,
                    FilterByIsHPLFP = filterByIsHPLFP
                }
            );

            // Dapper's QueryAsync buffers by default, so Any and the foreach read the same
            // in-memory page without querying again.
            hasResults = results.Any();
            foreach (var row in results)
            {
                var printer = row.ToResource(this.cipherService);

                yield return printer;

                // Example: if a page ends with the printer whose id is "P42", the next query runs
                // with LastRowId "P42" and resumes after it.
                lastRowId = printer.Id.Value;
            }
        }
    }

    public async Task<int> DeleteAllByCustomerIdAndStatus(int customerId, PrinterStatus status, CancellationToken ct)
    {
        // The status is passed as its enum member name, so the query compares it with text rather
        // than a number.
        var statusStr = status.ToString();

        using var connection = await this.factory.GetReadyConnection(ct);

        return await connection.ExecuteAsync(
            PrinterQueries.DeleteAllByCustomerIdAndStatus,
            new
            {
                CustomerId = customerId,
                Status = statusStr,
            }
       );
    }

    /// <summary>
    /// Pages exactly as GetAllByCustomerConfigurationId does, but filters only by customer id.
    /// </summary>
    public async IAsyncEnumerable<Printer> GetAllByCustomerId(int customerId, CancellationToken ct)
    {
        string? lastRowId = null;
        bool hasResults = true;

        using var connection = await this.factory.GetReadyConnection(ct);
        while (hasResults)
        {
            var results = await connection.QueryAsync<PrinterDocument>(
                PrinterQueries.GetPageByCustomerId,
                new
                {
                    LastRowId = lastRowId,
                    CustomerId = customerId
                }
            );

            hasResults = results.Any();
            foreach (var row in results)
            {
                var printer = row.ToResource(this.cipherService);

                yield return printer;

                lastRowId = printer.Id.Value;
            }
        }
    }

    /// <summary>
    /// Returns one page chosen by offset and pageSize, with no loop over later pages; callers move
    /// the offset themselves.
    /// </summary>
    public async IAsyncEnumerable<Printer> GetAllDistinct(int? customerId, int pageSize = 50, int offset = 0, string? search = null, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
    {
        using var connection = await this.factory.GetReadyConnection(ct);
        var results = await connection.QueryAsync<PrinterDocument>(
            PrinterQueries.GetAllDistinct,
            new
            {
                Offset = offset,
                CustomerId = customerId,
                PageSize = pageSize,
                Search = search is not null ? $"%{search}%" : null
            }
        );

        foreach (var row in results)
        {
            var printer = row.ToResource(this.cipherService);

            yield return printer;
        }
    }

    /// <summary>
    /// The ipOrMac value is bound only to the Mac parameter, scoped to one customer configuration.
    /// </summary>
    public async Task<Printer?> GetByMac(string ipOrMac, int customerConfigurationId, CancellationToken ct)
    {
        using var connection = await this.factory.GetReadyConnection(ct);

        var result = await connection.QuerySingleOrDefaultAsync<PrinterDocument>(
            PrinterQueries.GetByMac,
            new
            {
                Mac = ipOrMac,
                CustomerConfigurationId = customerConfigurationId
            }
        );

        return result?.ToResource(cipherService);
    }

    public async Task Upsert(Printer printer, CancellationToken ct)
    {
        // The conversion, including any encryption by the cipher service, runs before a connection
        // is opened.
        PrinterDocument document = printer.ToDocument(cipherService);

        using var connection = await this.factory.GetReadyConnection(ct);

        // Dapper binds the document's properties as query parameters by name, so the Upsert
        // query's parameter names must match PrinterDocument.
        await connection.ExecuteAsync(PrinterQueries.Upsert, document);
    }

    /// <summary>
    /// Returns the number of rows the delete affected, or zero when the customer has no printers.
    /// </summary>
    public async Task<int> DeleteAllByCustomerId(int customerId, CancellationToken ct)
    {
        using var connection = await this.factory.GetReadyConnection(ct);

        return await connection.ExecuteAsync(
            PrinterQueries.DeleteAllByCustomerId,
            new
            {
                CustomerId = customerId
            }
        );
    }

    /// <summary>
    /// Returns the affected row count for the given customer configuration, or zero when nothing
    /// matched.
    /// </summary>
    public async Task<int> DeleteAllByCustomerConfigurationId(int customerConfigurationId, CancellationToken ct)
    {
        using var connection = await this.factory.GetReadyConnection(ct);

        return await connection.ExecuteAsync(
            PrinterQueries.DeleteAllByCustomerConfigurationId,
            new
            {
                CustomerConfigurationId = customerConfigurationId
            }
        );
    }

    public async Task<int> Delete(int printerId, int customerId, CancellationToken ct)
    {
        using var connection = await this.factory.GetReadyConnection(ct);

        // Deletes through the Delete query, filtered by both printer id and customer id, and
        // returns the number of rows removed.
        return await connection.ExecuteAsync(
            PrinterQueries.Delete,
            new
            {
                PrinterId = printerId,
                CustomerId = customerId
            }
        );
    }

    /// <summary>
    /// Sends the full and no-change flags for the attributes, errors, meters and supplies
    /// categories together; the zebra settings flags are not among them and are written only by
    /// UpsertPrinterScanZebraSettingsIndex.
    /// </summary>
    public async Task UpsertPrinterScanAllIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct)
    {
        using var connection = await this.factory.GetReadyConnection(ct);
        await connection.ExecuteAsync(
                PrinterQueries.UpsertPrinterScanAllIndex,
                new
                {
                    PrinterId = id.Value,
                    AttributesFull = scanIndex.AttributesFull,
                    AttributesNoChange = scanIndex.AttributesNoChange,
                    ErrorsFull = scanIndex.ErrorsFull,
                    ErrorsNoChange = scanIndex.ErrorsNoChange,
                    MetersFull = scanIndex.MetersFull,
                    MetersNoChange = scanIndex.MetersNoChange,
                    SuppliesFull = scanIndex.SuppliesFull,
                    SuppliesNoChange = scanIndex.SuppliesNoChange
                }
            );
    }

    /// <summary>
    /// Sends only the meters pair of flags from scanIndex; the other fields of scanIndex are
    /// ignored.
    /// </summary>
    public async Task UpsertPrinterScanMetersIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct)
    {
        using var connection = await this.factory.GetReadyConnection(ct);
        await connection.ExecuteAsync(
                PrinterQueries.UpsertPrinterScanMetersIndex,
                new
                {
                    PrinterId = id.Value,
                    MetersFull = scanIndex.MetersFull,
                    MetersNoChange = scanIndex.MetersNoChange,
                }
            );
    }

    /// <summary>
    /// Sends only the supplies pair of flags from scanIndex for this printer id.
    /// </summary>
    public async Task UpsertPrinterScanSuppliesIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct)
    {
        using var connection = await this.factory.GetReadyConnection(ct);
        await connection.ExecuteAsync(
                PrinterQueries.UpsertPrinterScanSuppliesIndex,
                new
                {
                    PrinterId = id.Value,
                    SuppliesFull = scanIndex.SuppliesFull,
                    SuppliesNoChange = scanIndex.SuppliesNoChange
                }
            );
    }

    /// <summary>
    /// Sends only the errors pair of flags from scanIndex for this printer id.
    /// </summary>
    public async Task UpsertPrinterScanErrorsIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct)
    {
        using var connection = await this.factory.GetReadyConnection(ct);
        await connection.ExecuteAsync(
                PrinterQueries.UpsertPrinterScanErrorsIndex,
                new
                {
                    PrinterId = id.Value,
                    ErrorsFull = scanIndex.ErrorsFull,
                    ErrorsNoChange = scanIndex.ErrorsNoChange
                }
            );
    }

    /// <summary>
    /// Sends only the attributes pair of flags from scanIndex for this printer id.
    /// </summary>
    public async Task UpsertPrinterScanAttributesIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct)
    {
        using var connection = await this.factory.GetReadyConnection(ct);
        await connection.ExecuteAsync(
                PrinterQueries.UpsertPrinterScanAttributesIndex,
                new
                {
                    PrinterId = id.Value,
                    AttributesFull = scanIndex.AttributesFull,
                    AttributesNoChange = scanIndex.AttributesNoChange
                }
            );
    }

    /// <summary>
    /// Sends only the zebra settings pair of flags, the one pair that UpsertPrinterScanAllIndex
    /// leaves out.
    /// </summary>
    public async Task UpsertPrinterScanZebraSettingsIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct)
    {
        using var connection = await this.factory.GetReadyConnection(ct);
        await connection.ExecuteAsync(
                PrinterQueries.UpsertPrinterScanZebraSettingsIndex,
                new
                {
                    PrinterId = id.Value,
                    ZebraSettingsFull = scanIndex.ZebraSettingsFull,
                    ZebraSettingsNoChange = scanIndex.ZebraSettingsNoChange
                }
            );
    }
}

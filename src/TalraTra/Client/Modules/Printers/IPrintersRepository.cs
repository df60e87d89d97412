/*
 * Printer storage keyed by PrinterId, customer and customer configuration: single lookups,
 * streamed listings, deletes at several scopes, upserts and six scan-index upserts named after
 * OidRegistryCategories values, with none for Unknown, NotManaged or HpLfpOpenXml. Listings return
 * IAsyncEnumerable, so results arrive as the caller iterates with await foreach and the token can
 * stop them partway.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

namespace TalraTra.Client.Modules.Printers;

public interface IPrintersRepository
{
    Task<Printer> Get(PrinterId id, CustomerConfigurationId customerConfigurationId, CancellationToken ct);
    /// <summary>
    /// filterByBrand, scanNotManaged and filterByIsHPLFP are optional, defaulting to null, false
    /// and null, so the token must be passed by name when any of them is skipped.
    /// </summary>
    IAsyncEnumerable<Printer> GetAllByCustomerConfigurationId(int customerId, int customerConfigurationId, string filterByBrand = null, bool scanNotManaged = false, bool? filterByIsHPLFP = null, CancellationToken ct = default);
    IAsyncEnumerable<Printer> GetAllByCustomerId(int customerId, CancellationToken ct);
    Task<int> DeleteAllByCustomerIdAndStatus(int customerId, PrinterStatus status, CancellationToken ct);
    Task Upsert(Printer printer, CancellationToken ct);
    Task<Printer> GetByMac(string ipOrMac, int customerConfigurationId, CancellationToken ct);
    Task<int> DeleteAllByCustomerId(int customerId, CancellationToken ct);
    /// <summary>
    /// Pages through printers with pageSize 50 and offset 0 by default; customerId is nullable and
    /// search is optional.
    /// </summary>
    IAsyncEnumerable<Printer> GetAllDistinct(int? customerId, int pageSize = 50, int offset = 0, string search = null, CancellationToken ct = default);
    Task<int> Delete(int printerId, int customerId, CancellationToken ct);
    /// <summary>
    /// Scoped by customerConfigurationId alone, while the IPrintersService version also takes
    /// customerId.
    /// </summary>
    Task<int> DeleteAllByCustomerConfigurationId(int customerConfigurationId, CancellationToken ct);
    Task<Printer> GetFirst(PrinterId id, CancellationToken ct);
    Task UpsertPrinterScanAllIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct);
    Task UpsertPrinterScanMetersIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct);
    Task UpsertPrinterScanSuppliesIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct);
    Task UpsertPrinterScanErrorsIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct);
    Task UpsertPrinterScanAttributesIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct);
    Task UpsertPrinterScanZebraSettingsIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct);
}

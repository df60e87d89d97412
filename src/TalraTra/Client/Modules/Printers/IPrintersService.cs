/*
 * Printer service whose signatures match IPrintersRepository's lookups, listings, deletes, upserts
 * and six scan-index upserts, plus the PrinterStatus values used for status-scoped deletes.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.OidRegistries;

namespace TalraTra.Client.Modules.Printers;

/// <summary>
/// Managed is 0, so a default or unset status reads as Managed.
/// </summary>
public enum PrinterStatus
{
    Managed = 0,
    NotManaged = 1,
    Deleted = 2
}

public interface IPrintersService
{
    Task<Printer> Get(PrinterId id, CustomerConfigurationId customerConfigurationId, CancellationToken ct);
    Task<Printer> GetFirst(PrinterId id, CancellationToken ct);
    /// <summary>
    /// Unlike the repository version, this one has no filterByIsHPLFP parameter; the HPLFP listing
    /// is the separate GetHPLFPByCustomerConfigurationId.
    /// </summary>
    IAsyncEnumerable<Printer> GetAllByCustomerConfigurationId(int customerId, int customerConfigurationId, string filterByBrand = null, bool scanNotManaged = false, CancellationToken ct = default);
    /// <summary>
    /// Takes the same customer, configuration, scanNotManaged and token parameters as the general
    /// listing, but no brand filter.
    /// </summary>
    IAsyncEnumerable<Printer> GetHPLFPByCustomerConfigurationId(int customerId, int customerConfigurationId, bool scanNotManaged = false, CancellationToken ct = default);
    IAsyncEnumerable<Printer> GetAllByCustomerId(int customerId, CancellationToken ct);
    /// <summary>
    /// Deletes by customer and PrinterStatus and returns an int, like the other deletes.
    /// </summary>
    Task<int> DeleteAllByCustomerIdAndStatus(int customerId, PrinterStatus status, CancellationToken ct);
    IAsyncEnumerable<Printer> GetAllDistinct(int? customerId, int pageSize = 50, int offset = 0, string search = null, CancellationToken ct = default);
    Task Upsert(Printer printer, CancellationToken ct);
    Task<Printer> GetByMac(string ipOrMac, int customerConfigurationId, CancellationToken ct);
    Task<int> Delete(int printerId, int customerId, CancellationToken ct);
    Task<int> DeleteAllByCustomerId(int customerId, CancellationToken ct);
    /// <summary>
    /// Takes customerId as well as customerConfigurationId, whereas the IPrintersRepository delete
    /// takes the configuration id only.
    /// </summary>
    Task<int> DeleteAllByCustomerConfigurationId(int customerId, int customerConfigurationId, CancellationToken ct);
    Task UpsertPrinterScanAllIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct);
    Task UpsertPrinterScanMetersIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct);
    Task UpsertPrinterScanSuppliesIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct);
    Task UpsertPrinterScanErrorsIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct);
    Task UpsertPrinterScanAttributesIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct);
    Task UpsertPrinterScanZebraSettingsIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct);
}

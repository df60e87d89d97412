using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.Printers.Sqlite;

namespace TalraTra.Client.Modules.Printers;

public class PrintersService : IPrintersService
{
    private readonly IPrintersRepository repository;

    public PrintersService(IPrintersRepository repository)
    {
        this.repository = repository;
    }

    public Task<Printer> Get(PrinterId id, CustomerConfigurationId customerConfigurationId, CancellationToken ct) =>
        repository.Get(id, customerConfigurationId, ct);

    public Task<Printer> GetFirst(PrinterId id, CancellationToken ct) => repository.GetFirst(id, ct);

    public IAsyncEnumerable<Printer> GetAllByCustomerConfigurationId(int customerId, int customerConfigurationId,
        string filterByBrand = null, bool scanNotManaged = false, CancellationToken ct = default) =>
        repository.GetAllByCustomerConfigurationId(customerId, customerConfigurationId, filterByBrand, scanNotManaged, null, ct);

    public IAsyncEnumerable<Printer> GetHPLFPByCustomerConfigurationId(int customerId, int customerConfigurationId,
        bool scanNotManaged = false, CancellationToken ct = default) =>
        repository.GetAllByCustomerConfigurationId(customerId, customerConfigurationId, null, scanNotManaged, true, ct);

    public IAsyncEnumerable<Printer> GetAllByCustomerId(int customerId, CancellationToken ct) =>
        repository.GetAllByCustomerId(customerId, ct);

    public Task<int> DeleteAllByCustomerIdAndStatus(int customerId, PrinterStatus status, CancellationToken ct) =>
        repository.DeleteAllByCustomerIdAndStatus(customerId, status, ct);

    public IAsyncEnumerable<Printer> GetAllDistinct(int? customerId, int pageSize = 50, int offset = 0, string search = null,
        CancellationToken ct = default) =>
        repository.GetAllDistinct(customerId, pageSize, offset, search, ct);

    public Task Upsert(Printer printer, CancellationToken ct) => repository.Upsert(printer, ct);

    public Task<Printer> GetByMac(string ipOrMac, int customerConfigurationId, CancellationToken ct) =>
        repository.GetByMac(ipOrMac, customerConfigurationId, ct);

    public Task<int> Delete(int printerId, int customerId, CancellationToken ct) => repository.Delete(printerId, customerId, ct);

    public Task<int> DeleteAllByCustomerId(int customerId, CancellationToken ct) => repository.DeleteAllByCustomerId(customerId, ct);

    public Task<int> DeleteAllByCustomerConfigurationId(int customerId, int customerConfigurationId, CancellationToken ct) =>
        repository.DeleteAllByCustomerConfigurationId(customerConfigurationId, ct);

    public Task UpsertPrinterScanAllIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct) =>
        repository.UpsertPrinterScanAllIndex(id, scanIndex, ct);

    public Task UpsertPrinterScanMetersIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct) =>
        repository.UpsertPrinterScanMetersIndex(id, scanIndex, ct);

    public Task UpsertPrinterScanSuppliesIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct) =>
        repository.UpsertPrinterScanSuppliesIndex(id, scanIndex, ct);

    public Task UpsertPrinterScanErrorsIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct) =>
        repository.UpsertPrinterScanErrorsIndex(id, scanIndex, ct);

    public Task UpsertPrinterScanAttributesIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct) =>
        repository.UpsertPrinterScanAttributesIndex(id, scanIndex, ct);

    public Task UpsertPrinterScanZebraSettingsIndex(PrinterId id, PrinterScanIndex scanIndex, CancellationToken ct) =>
        repository.UpsertPrinterScanZebraSettingsIndex(id, scanIndex, ct);
}

public static class PrintersContainerExtensions
{
    public static void AddPrintersComponents(this IServiceCollection services)
    {
        services.AddSingleton<IPrintersRepository, SqlitePrintersRepository>();
        services.AddSingleton<IPrintersService, PrintersService>();
    }
}

/*
 * Stores PrinterOid records by PrinterOidId and deletes them in bulk, either per printer id or per
 * brand and model, each narrowed by an OidRegistryCategories value; no method takes a
 * CancellationToken.
 */
using System.Threading.Tasks;
using TalraTra.Client.Modules.OidRegistries;

namespace TalraTra.Client.Modules.PrinterOids;

public interface IPrinterOidsRepository
{
    Task<PrinterOid> Get(PrinterOidId id);
    Task Upsert(PrinterOid printerOids);
    Task<int> DeleteAllByPrinterId(string printerId, OidRegistryCategories category);
    Task<int> Delete(string brand, string model, OidRegistryCategories category);
    Task<int> DeleteAll();
}

/*
 * Detects and uploads OID changes for one printer and category. CalculateChangedOids compares a
 * fresh snapshot with the one in the local repository, and CalculatePrinterScanIndex advances the
 * matching full or no-change counter. Upsert or UpsertHPLFP then uploads through the gRPC proxy
 * and writes the fresh snapshot back to the repository only if the upload succeeds and something
 * changed. PrinterOidsCycleReset deletes the stored snapshot once a category has gone unchanged
 * for thirteen hours' worth of scans, and the delete methods pass straight to the repository.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.Printers;
using TalraTra.HPLFP;
using TalraTra.HPLFP.Definition;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.PrinterOids;

public class PrinterOidsService : IPrinterOidsService
{
    /// <summary>
    /// Holds the snapshot that comparisons run against; this class writes to it only after a
    /// successful upload.
    /// </summary>
    private readonly IPrinterOidsRepository printerOidsRepository;
    private readonly IGrpcProxy proxy;
    /// <summary>
    /// Supplies the customer record that is sent with every upload.
    /// </summary>
    private readonly ICustomersRepository customersRepository;

    public PrinterOidsService(IPrinterOidsRepository repository, IGrpcProxy proxy, ICustomersRepository customersRepository)
    {
        this.printerOidsRepository = repository;
        this.proxy = proxy;
        this.customersRepository = customersRepository;
    }

    public async Task<(OidValue[] Values, string[] Missing)> CalculateChangedOids(PrinterOid printerOids, OidRegistryCategories category,
        CancellationToken ct)
    {
        // Loads the stored snapshot for the same id, which serves as the baseline for the
        // comparison.
        var storedOidsForCompare = await printerOidsRepository.Get(printerOids.Id);

        // For an id of category All, the stored values are ignored, so any non-empty fresh
        // snapshot counts as changed and no keys are reported missing.
        if (printerOids.Id.Category == OidRegistryCategories.All)
        {
            storedOidsForCompare = new PrinterOid(storedOidsForCompare.Id, Array.Empty<OidValue>());
        }

        // Compare current OIDs vs OIDs stored in local db
        (OidValue[] Values, string[] Missing) changedValues = printerOids.HasDifferentOidValues(storedOidsForCompare)
            ? (printerOids.Values, storedOidsForCompare.GetMissingOid(printerOids))
            : !printerOids.HasDifferentOidValues(storedOidsForCompare)
                ? (Array.Empty<OidValue>(), Array.Empty<string>())
                : (printerOids.Values, Array.Empty<string>());

        // A difference returns every fresh value, not only the changed ones, plus the stored keys
        // that no longer appear; no difference returns two empty arrays. Example: stored {A=1,B=2}
        // and fresh {A=1,C=3} give Values {A=1,C=3} and Missing {B}; stored {A=1} and fresh {A=2}
        // give Values {A=2} and no missing keys. For the Errors category parameter (not the id's
        // category), missing keys are dropped whenever values are sent.
        if (category == OidRegistryCategories.Errors && changedValues.Values.Any() && changedValues.Missing.Any())
        {
            changedValues.Missing = Array.Empty<string>();
        }

        return changedValues;
    }

    public async Task<bool> Upsert(PrinterOid printerOids, string oidTableVersion, OidValue[] changedValues, string[] missingOid, int fullIndex, int noChangeIndex,
        CancellationToken ct)
    {
        // The envelope carries the caller's full and no-change counters along with the changed
        // values and missing keys.
        var envelope = new ChangedOidValuesEnvelope(printerOids.Id, changedValues, missingOid, fullIndex, noChangeIndex);
        var customerInfo = await customersRepository.Get(printerOids.Id.CustomerId);
        var responseResult = await proxy.Upload(envelope, customerInfo, oidTableVersion, ct);

        // The snapshot is saved only after the server accepts the upload. A failed upload keeps
        // the old snapshot, so the next comparison runs against it and sends the difference again.
        if (responseResult)
        {
            // An unchanged cycle has nothing new to store, so the repository write is skipped.
            if (changedValues.Length != 0)
            {
                await printerOidsRepository.Upsert(printerOids);
            }

            return true;
        }

        return false;
    }

    public async Task<bool> UpsertHPLFP(LfpData lfpData, PrinterOid printerOids, OidValue[] changedValues, CancellationToken ct)
    {
        // The payload is always converted with ToZip64 before it is wrapped.
        var useZip64 = true;
        if (useZip64)
        {
            lfpData = lfpData.ToZip64();
        }

        // With no changed values, the envelope carries LfpData.EMPTY and a true flag in place of
        // the data; otherwise it carries the converted data and false.
        var hpLfpEnvelope = new HPLFPEnvelope(
            printerOids.Id.CustomerId,
            printerOids.Id,
            changedValues.Any() ? lfpData : LfpData.EMPTY, !changedValues.Any()
        );

        var customerInfo = await customersRepository.Get(printerOids.Id.CustomerId);
        // ConfigureAwait(false) lets the method resume on any thread; the success handling then
        // follows Upsert.
        var responseResult = await proxy.Upload(hpLfpEnvelope, customerInfo, ct).ConfigureAwait(false);
        if (responseResult)
        {
            if (changedValues.Length != 0)
            {
                await printerOidsRepository.Upsert(printerOids);
            }

            return true;
        }

        return false;
    }

    public async Task NotifyPrinterIsOffline(PrinterOid printerOids, string oidTableVersion, CancellationToken ct)
    {
        // Sends an empty change set with -99 for both counters; the upload result is discarded and
        // the local snapshot is left unchanged.
        var envelope = new ChangedOidValuesEnvelope(printerOids.Id, Array.Empty<OidValue>(), Array.Empty<string>(), -99, -99);
        var customerInfo = await customersRepository.Get(printerOids.Id.CustomerId);
        await proxy.Upload(envelope, customerInfo, oidTableVersion, ct);
    }

    /// <summary>
    /// The three delete methods forward to the repository and return its result;
    /// PrinterOidsCycleReset also uses this one.
    /// </summary>
    public Task<int> DeleteAllByPrinterId(string printerId, CancellationToken ct, OidRegistryCategories category = OidRegistryCategories.All)
    {
        return printerOidsRepository.DeleteAllByPrinterId(printerId, category);
    }

    public Task<int> Delete(string brand, string model, OidRegistryCategories category, CancellationToken ct)
    {
        return printerOidsRepository.Delete(brand, model, category);
    }

    public Task<int> DeleteAll(CancellationToken ct)
    {
        return printerOidsRepository.DeleteAll();
    }

    /// <summary>
    /// Derives the next scan counters from the printer's current ones and returns a new index
    /// without assigning it back to the printer. Any changed value counts as a full scan, and no
    /// changed values count as a no-change scan.
    /// </summary>
    public (PrinterScanIndex Index, int Full, int NoChange) CalculatePrinterScanIndex(
        Printer printer,
        OidValue[] changedValues,
        OidRegistryCategories category,
        CancellationToken ct)
    {
        var full = 0;
        var noChange = 0;
        var updateFullIndex = changedValues.Length != 0;
        var updateNoChangeIndex = !updateFullIndex;
        var attributesFull = printer.PrinterScanIndex.AttributesFull;
        var attributesNoChange = printer.PrinterScanIndex.AttributesNoChange;
        var errorsFull = printer.PrinterScanIndex.ErrorsFull;
        var errorsNoChange = printer.PrinterScanIndex.ErrorsNoChange;
        var metersFull = printer.PrinterScanIndex.MetersFull;
        var metersNoChange = printer.PrinterScanIndex.MetersNoChange;
        var suppliesFull = printer.PrinterScanIndex.SuppliesFull;
        var suppliesNoChange = printer.PrinterScanIndex.SuppliesNoChange;
        var zebraSettingsFull = printer.PrinterScanIndex.ZebraSettingsFull;
        var zebraSettingsNoChange = printer.PrinterScanIndex.ZebraSettingsNoChange;
        // Supplies and HpLfpOpenXml share the supplies counters. All advances every pair and
        // returns -1 for both counts. A category without a case leaves every counter as it was and
        // returns 0 for both.
        switch (category)
        {
            case OidRegistryCategories.Meters:
                UpdateIndex(ref metersFull, ref metersNoChange, updateFullIndex, updateNoChangeIndex);
                full = metersFull;
                noChange = metersNoChange;
                break;
            case OidRegistryCategories.Errors:
                UpdateIndex(ref errorsFull, ref errorsNoChange, updateFullIndex, updateNoChangeIndex);
                full = errorsFull;
                noChange = errorsNoChange;
                break;
            case OidRegistryCategories.Supplies:
            case OidRegistryCategories.HpLfpOpenXml:
                UpdateIndex(ref suppliesFull, ref suppliesNoChange, updateFullIndex, updateNoChangeIndex);
                full = suppliesFull;
                noChange = suppliesNoChange;
                break;
            case OidRegistryCategories.Attributes:
                UpdateIndex(ref attributesFull, ref attributesNoChange, updateFullIndex, updateNoChangeIndex);
                full = attributesFull;
                noChange = attributesNoChange;
                break;
            case OidRegistryCategories.ZebraSettings:
                UpdateIndex(ref zebraSettingsFull, ref zebraSettingsNoChange, updateFullIndex, updateNoChangeIndex);
                full = zebraSettingsFull;
                noChange = zebraSettingsNoChange;
                break;
            case OidRegistryCategories.All:
                UpdateIndex(ref metersFull, ref metersNoChange, updateFullIndex, updateNoChangeIndex);
                UpdateIndex(ref errorsFull, ref errorsNoChange, updateFullIndex, updateNoChangeIndex);
                UpdateIndex(ref suppliesFull, ref suppliesNoChange, updateFullIndex, updateNoChangeIndex);
                UpdateIndex(ref attributesFull, ref attributesNoChange, updateFullIndex, updateNoChangeIndex);
                UpdateIndex(ref zebraSettingsFull, ref zebraSettingsNoChange, updateFullIndex, updateNoChangeIndex);
                full = -1;
                noChange = -1;
                break;
        }

        var index = new PrinterScanIndex(attributesFull, attributesNoChange, errorsFull, errorsNoChange, metersFull, metersNoChange, suppliesFull,
            suppliesNoChange, zebraSettingsFull, zebraSettingsNoChange);
        return (index, full, noChange);
    }

    /// <summary>
    /// A changed scan increments full and resets noChange to 0; an unchanged scan increments only
    /// noChange. Example: full 3 and noChange 5 become 4 and 0 after a change, or 3 and 6 without
    /// one.
    /// </summary>
    private void UpdateIndex(ref int full, ref int noChange, bool updateFullIndex, bool updateNoChangeIndex)
    {
        full = updateFullIndex ? full + 1 : full;
        noChange = updateFullIndex ? 0 : updateNoChangeIndex ? noChange + 1 : noChange;
    }

    /// <summary>
    /// Clears the stored snapshot for one category once its no-change counter reaches the number of
    /// scans that fit into thirteen hours. Categories without a case, such as ZebraSettings and
    /// All, return without deleting anything.
    /// </summary>
    public async Task PrinterOidsCycleReset(Printer printer, CustomerConfiguration customerConfiguration, OidRegistryCategories category, CancellationToken ct)
    {
        var scanInterval = TimeSpan.Zero;
        var noChangeCount = 0;

        switch (category)
        {
            case OidRegistryCategories.Meters:
                scanInterval = customerConfiguration.SchedulerSettings.Meters;
                noChangeCount = printer.PrinterScanIndex.MetersNoChange;
                break;
            case OidRegistryCategories.Attributes:
                scanInterval = customerConfiguration.SchedulerSettings.Attributes;
                noChangeCount = printer.PrinterScanIndex.AttributesNoChange;
                break;
            case OidRegistryCategories.Errors:
                scanInterval = customerConfiguration.SchedulerSettings.Errors;
                noChangeCount = printer.PrinterScanIndex.ErrorsNoChange;
                break;
            case OidRegistryCategories.Supplies:
            case OidRegistryCategories.HpLfpOpenXml:
                scanInterval = customerConfiguration.SchedulerSettings.Supplies;
                noChangeCount = printer.PrinterScanIndex.SuppliesNoChange;
                break;
            default:
                return;
        }

        // Both operands are truncated to whole minutes and divided as integers, so the interval
        // must be at least one minute. Example: 15 minutes gives 780 / 15 = 52 scans, and 45
        // minutes gives 17 after truncation.
        var resetCount = (int)TimeSpan.FromHours(13).TotalMinutes / (int)scanInterval.TotalMinutes;
        if (noChangeCount >= resetCount)
        {
            // Only the stored snapshot for this category is removed; the scan counters on the
            // printer are not changed here.
            await DeleteAllByPrinterId(printer.Id.Value, ct, category);
        }
    }
}

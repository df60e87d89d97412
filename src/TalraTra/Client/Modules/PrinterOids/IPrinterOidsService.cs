/*
 * Contract for the per-printer OID cycle: compare a fresh OID snapshot with the stored one,
 * advance per-category scan counters, upload changes or an offline notice, and delete stored
 * snapshots. CalculatePrinterScanIndex yields Full and NoChange counts in the form Upsert takes as
 * fullIndex and noChangeIndex, and both upload methods store the fresh snapshot only after the
 * upload succeeds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.Printers;
using TalraTra.Snmp.Definition;
using TalraTra.HPLFP.Definition;

namespace TalraTra.Client.Modules.PrinterOids;

public interface IPrinterOidsService
{
    Task PrinterOidsCycleReset(
        Printer printer,
        CustomerConfiguration customerConfiguration,
        OidRegistryCategories category,
        CancellationToken ct
    );

    /// <summary>
    /// Missing holds keys that exist in the stored snapshot but not in the given one.
    /// </summary>
    Task<(OidValue[] Values, string[] Missing)> CalculateChangedOids(
        PrinterOid printerOids,
        OidRegistryCategories category,
        CancellationToken ct
    );

    Task<bool> Upsert(
        PrinterOid printerOids,
        string oidTableVersion,
        OidValue[] changedValues,
        string[] missingOid,
        int fullIndex,
        int noChangeIndex,
        CancellationToken ct
    );

    Task<bool> UpsertHPLFP(
            LfpData lfpData,
            PrinterOid printerOids,
            OidValue[] changedValues,
            CancellationToken ct
    );

    Task NotifyPrinterIsOffline(
        PrinterOid printerOids,
        string oidTableVersion,
        CancellationToken ct
    );

    Task<int> DeleteAllByPrinterId(string printerId, CancellationToken ct, OidRegistryCategories category = OidRegistryCategories.All);
    Task<int> Delete(string brand, string model, OidRegistryCategories category, CancellationToken ct);
    Task<int> DeleteAll(CancellationToken ct);
    (PrinterScanIndex Index, int Full, int NoChange) CalculatePrinterScanIndex(Printer printer, OidValue[] changedValues, OidRegistryCategories category, CancellationToken ct);
}

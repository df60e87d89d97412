/*
 * Fetches the individual XML pages for one printer and pairs each page with a hash. Every request
 * is built by the DesignJet request factory, sent through the wake-up handler using the shared
 * LfpClient's HttpClient, and turned into XmlContent. A null anywhere on that path becomes a null
 * result with a warning in the log. Accounting is fetched as several requests: the extender widens
 * the range from the last collection up to now, and the splitter cuts that range into chunks that
 * are requested one after another.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TalraTra.HPLFP.Definition;
using TalraTra.HPLFP.Interfaces;

namespace TalraTra.HPLFP;

internal class HpLfpCollectorParts : IHpLfpCollectorParts
{
    private readonly IAccountingDateRangeExtender _AccountingDateRangeExtender;
    private readonly IDateRangeSplitter _DateRangeSplitter;

    private readonly LfpClient _LfpClient;
    private readonly IDesignJetWithWakeup _DesignJetWithWakeup;
    private readonly IWakeUpHandler _WakeUpHandler;
    private readonly ILogger<HpLfpCollectorParts> _Logger;

    public HpLfpCollectorParts(
        IAccountingDateRangeExtender accountingDateRangeExtender,
        IDateRangeSplitter dateRangeSplitter,
        LfpClient lfpClient,
        IDesignJetWithWakeup designJetWithWakeup,
        IWakeUpHandler wakeUpHandler,
        ILogger<HpLfpCollectorParts> logger)
    {
        _AccountingDateRangeExtender = accountingDateRangeExtender;
        _DateRangeSplitter = dateRangeSplitter;
        _LfpClient = lfpClient;
        _DesignJetWithWakeup = designJetWithWakeup;
        _WakeUpHandler = wakeUpHandler;
        _Logger = logger;
    }
    
    /// <summary>
    /// Returns null as soon as any chunk fails and discards the chunks already fetched, so callers
    /// receive either every chunk or none. An empty split gives an empty list.
    /// </summary>
    public async Task<List<LfpAccounting>?> GetAccountingRange(HpLfpParm parm, HttpProtocol protocol, CancellationToken ct)
    {
        List<LfpAccounting> accountings = new List<LfpAccounting>();

        DateRange dateRange = _AccountingDateRangeExtender.Extend(parm.LastCollected, parm.Now);

        foreach(DateRange splitDateRange in _DateRangeSplitter.SplitDateRange(dateRange))
        {
            // Cancellation is checked before each chunk, so a long range can be stopped between
            // requests.
            ct.ThrowIfCancellationRequested();

            LfpAccounting? accounting = await GetAccounting(parm, splitDateRange, protocol, ct);
            if(accounting == null)
            {
                return null;
            }

            accountings.Add(accounting);
        }

        return accountings;
    }

    private async Task<XmlContent?> GetPage(LfpHost hostIP, Func<LfpHost, HttpRequestMessage> req, HttpProtocol protocol, CancellationToken ct)
    {
        // A null from the handler means the page could not be obtained. The result of
        // XmlContent.Create is passed on unchanged.
        GetPageResult? getPageResult = await _WakeUpHandler.GetPage(_LfpClient.Client, hostIP, req, protocol, ct);
        if(getPageResult == null)
        {
            return null;
        }

        return XmlContent.Create(getPageResult.Body);
    }

    /// <summary>
    /// Fetches one accounting chunk. The date range is baked into the request URL, and each call
    /// rebuilds the LfpHost from parm.
    /// </summary>
    public async Task<LfpAccounting?> GetAccounting(HpLfpParm parm, DateRange dateRange, HttpProtocol protocol, CancellationToken ct)
    {
        var msg = "Device LFP Accounting";
        _Logger.LogInformation($"{msg,-25}: {parm.Address,-15} {dateRange}");

        Func<LfpHost, HttpRequestMessage> request = _DesignJetWithWakeup.Accounting(dateRange, protocol);

        LfpHost lfpHost = parm.HostIP();
        XmlContent? xmlContent = await GetPage(lfpHost, request, protocol, ct);
        if(xmlContent == null)
        {
            _Logger.LogWarning($"{msg,-25}: returned null");
            return null;
        }

        // The hash is computed over the result of RemoveTimestamp rather than over the page as
        // fetched. The record then receives both the fetched content and that hash.
        var xmlContentRaw = xmlContent.RemoveTimestamp();
        var xmlContentHash = xmlContentRaw.GetHash();

        return new LfpAccounting(xmlContent, xmlContentHash);
    }

    /// <summary>
    /// Follows the same fetch-and-hash steps as GetAccounting, for the status page, with no date
    /// range.
    /// </summary>
    public async Task<LfpStatus?> GetStatus(HpLfpParm parm, HttpProtocol protocol, CancellationToken ct)
    {
        var msg = "Device LFP Status";
        _Logger.LogInformation($"{msg,-25}: {parm.Address,-15} ");

        Func<LfpHost, HttpRequestMessage> request = _DesignJetWithWakeup.Status(protocol);

        LfpHost lfpHost = parm.HostIP();
        XmlContent? xmlContent = await GetPage(lfpHost, request, protocol, ct);
        if(xmlContent == null)
        {
            _Logger.LogWarning($"{msg,-25}: returned null");
            return null;
        }

        var xmlContentRaw = xmlContent.RemoveTimestamp();
        var xmlContentHash = xmlContentRaw.GetHash();

        return new LfpStatus(xmlContent, xmlContentHash);
    }

    /// <summary>
    /// Follows the same fetch-and-hash steps as GetAccounting, for the usage page, with no date
    /// range.
    /// </summary>
    public async Task<LfpUsage?> GetUsage(HpLfpParm parm, HttpProtocol protocol, CancellationToken ct)
    {
        var msg = "Device LFP Usage";
        _Logger.LogInformation($"{msg,-25}: {parm.Address,-15} ");

        Func<LfpHost, HttpRequestMessage> request = _DesignJetWithWakeup.Usage(protocol);

        LfpHost lfpHost = parm.HostIP();
        XmlContent? xmlContent = await GetPage(lfpHost, request, protocol, ct);
        if(xmlContent == null)
        {
            _Logger.LogWarning($"{msg,-25}: returned null");
            return null;
        }

        var xmlContentRaw = xmlContent.RemoveTimestamp();
        var xmlContentHash = xmlContentRaw.GetHash();

        return new LfpUsage(xmlContent, xmlContentHash);
    }
}

/*
 * Collects one printer's status page, usage page and, optionally, its accounting pages, and packs
 * them into an LfpData reply. Collect tries HTTPS first and falls back to plain HTTP when the
 * HTTPS attempt does not give an Ok reply, so a device is queried at most twice. Each attempt goes
 * through CollectWithProtocol. That method calls the parts object in the order accounting, status,
 * usage, checks cancellation before each call, and turns any exception into a failure reply
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TalraTra.HPLFP.Definition;

namespace TalraTra.HPLFP;

internal class HpLfpCollector : IHpLfpCollector
{
    private readonly IHpLfpCollectorParts _HpLfpCollectorParts;
    private readonly ILogger<HpLfpCollector> _Logger;

    public HpLfpCollector(IHpLfpCollectorParts hpLfpCollectorParts, ILogger<HpLfpCollector> logger)
    {
        _HpLfpCollectorParts = hpLfpCollectorParts;
        _Logger = logger;
    }

    private async Task<ICollectHttpReply> CollectWithProtocol(HpLfpParm parm, HttpProtocol protocol, CancellationToken ct)
    {
        try
        {
            var msg = "Device collecting LFP";
            _Logger.LogInformation($"{msg,-25}: {parm.Address,-15} ");
            _Logger.LogInformation("");

            //  Are we doing accounting
            IEnumerable<LfpAccounting>? lfpAccounting = null;
            // Accounting is fetched only when UseAccounting is set; otherwise lfpAccounting stays
            // null and is never passed on.
            if (parm.UseAccounting)
            {
                ct.ThrowIfCancellationRequested();
                lfpAccounting = await _HpLfpCollectorParts.GetAccountingRange(parm, protocol, ct);
            }

            ct.ThrowIfCancellationRequested();
            var lfpStatus = await _HpLfpCollectorParts.GetStatus(parm, protocol, ct);
            ct.ThrowIfCancellationRequested();
            var lfpUsage = await _HpLfpCollectorParts.GetUsage(parm, protocol, ct);

            LfpData? lfpData = null;
            // The UseAccounting test is repeated so that the accounting overload of Create is used
            // only when accounting was requested.
            if (parm.UseAccounting)
            {
                lfpData = LfpData.Create(lfpStatus, lfpUsage, lfpAccounting);
            }
            else
            {
                lfpData = LfpData.Create(lfpStatus, lfpUsage);
            }
            

            // A null from Create becomes a failure reply carrying an Exception with no message.
            if (lfpData == null)
            {
                return new CollectHttpReplyFail.WithException(new Exception());
            }

            return new CollectHttpReplyOk<LfpData>(lfpData);
        }
        catch (Exception e)
        {
            return new CollectHttpReplyFail.WithException(e);
        }
    }

    public async Task<ICollectHttpReply> Collect(HpLfpParm parm, CancellationToken ct)
    {
        ICollectHttpReply httpReply = await CollectWithProtocol(parm, HttpProtocol.Https, ct);
        if (httpReply is CollectHttpReplyOk<LfpData>)
        {
            return httpReply;
        }

        // This also runs after a failure caused by cancellation. The first cancellation check in
        // this second attempt then throws again, and that is returned as a failure too.
        return await CollectWithProtocol(parm, HttpProtocol.Http, ct);
    }
}

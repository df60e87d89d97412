/*
 * Splits the walker interface between two injected strategies: WalkV1V2 goes to the next-based
 * walker, while BulkWalkV2 and BulkWalkV3 go to the bulk walker, which receives the v3 report
 * unchanged. No state is kept beyond the two references, and each call returns the delegate's task
 * without awaiting it.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SyriVik.Snmp;
using TalraTra.Snmp.Definition;

// ReSharper disable LogMessageIsNotStructured

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;

internal class SnmpWalker2 : ISnmpWalker2
{
    private readonly ISnmpWalkerByNext2 byNext;
    private readonly ISnmpWalkerByBulk2 byBulk;

    public SnmpWalker2(ISnmpWalkerByNext2 byNext, ISnmpWalkerByBulk2 byBulk, ILogger<SnmpWalker>? logger)
    {
        logger ??= new NullLogger<SnmpWalker>();

        this.byNext = byNext;
        this.byBulk = byBulk;
    }

    /// <summary>
    /// The next-based path takes its start as an SnmpOid, while both bulk paths take an
    /// ObjectIdentifier.
    /// </summary>
    public Task<IEnumerable<ISnmpVariable>> WalkV1V2(WalkV1V2Context context,
        SnmpOid startOid, 
        CancellationToken ct)
    {
        return byNext.WalkV1V2(context, startOid, ct);
    }

    public Task<IEnumerable<ISnmpVariable>> BulkWalkV2(BulkWalkV2Context context,
        ObjectIdentifier startOid, 
        CancellationToken ct)
    {
        return byBulk.BulkWalkV2(context, startOid, ct);
    }

    public Task<IEnumerable<ISnmpVariable>> BulkWalkV3(BulkWalkV3Context context,
        ObjectIdentifier startOid,
        ISnmpMessage report, 
        CancellationToken ct)
    {
        return byBulk.BulkWalkV3(context, startOid, report, ct);
    }
}

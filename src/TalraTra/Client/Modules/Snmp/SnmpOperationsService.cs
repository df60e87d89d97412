/*
 * Runs SNMP GET and WALK requests through the injected library service and converts the returned
 * variables into OidValue arrays with SnmpHelpers.FormatVariables. The walk-by-printer path first
 * asks the library whether the device responds on the detection OIDs, and returns an empty array
 * without walking when it does not. The get-by-printer path goes straight to Get with no such
 * check. Logging falls back to a no-op logger, so callers may omit it.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.Snmp;

public class SnmpOperationsService : ISnmpOperationsService
{
    private readonly ILogger<SnmpOperationsService> logger;
    private readonly ISnmpLibService snmplib;

    public SnmpOperationsService(
        ISnmpLibService snmplib,
        ILogger<SnmpOperationsService>? logger = null
    )
    {
        // Without an injected logger, a NullLogger lets every log call below run without null
        // checks.
        this.logger = logger ?? new NullLogger<SnmpOperationsService>();
        this.snmplib = snmplib;
    }

    /// <summary>
    /// Bundles the common parameters and detection OIDs into one request for the library's online
    /// check, then inverts the answer so the caller can use it as an early-exit guard.
    /// </summary>
    private async Task<bool> IsPrinterOffline(
        ICommonParm common,
        IEnumerable<SnmpOid> detectionOids,
        CancellationToken ct)
    {
        var onLine = await snmplib.IsPrinterOnline
        (
            new(common, detectionOids),
            ct
        );
        return !onLine;
    }

    public async Task<OidValue[]> WalkByPrinterConfiguration(
        ICommonParm common,
        IEnumerable<SnmpOid> detectionOids,
        SnmpOid rootOid,
        SnmpWalkOptions snmpWalkOptions,
        CancellationToken ct
        )
    {
        logger.LogInformation("SNMP WALK By Printer Configuration running at: {time} on {endPoint}", DateTimeOffset.Now, common.EndPoint);
        var isPrinterOffline = await IsPrinterOffline(common, detectionOids, ct);

        // An offline printer returns an empty array rather than throwing, so the caller gets the
        // same result as for a walk that found no variables.
        if (isPrinterOffline)
            return Array.Empty<OidValue>();
        var result = await Walk(common, rootOid, snmpWalkOptions, ct);
        logger.LogInformation("SNMP WALK By Printer Configuration ending at: {time} on {endPoint}", DateTimeOffset.Now, common.EndPoint);
        return result;
    }

    public async Task<OidValue[]> GetByPrinterConfiguration(
        ICommonParm common,
        IEnumerable<SnmpOid> detectionOids,
        SnmpOid rootOid,
        CancellationToken ct
    )
    {
        logger.LogInformation("SNMP GET By Printer Configuration running at: {time} on {endPoint} on{oid}", DateTimeOffset.Now, common.EndPoint, rootOid);
        // Unlike the walk path, this calls Get without checking first whether the printer is
        // online.
        var result = await Get(common, rootOid, ct);
        logger.LogDebug("SNMP GET By Printer Configuration ending at: {time} on {endPoint} on{oid}", DateTimeOffset.Now, common.EndPoint, rootOid);
        return result;
    }
    public async Task<OidValue[]> Get(
        ICommonParm common,
        SnmpOid oid,
        CancellationToken ct
    )
    {
        logger.LogDebug("SNMP GET running at: {time} on {ipAddress} on {oid}", DateTimeOffset.Now, common.EndPoint, oid);
        var snmpVariable = await snmplib.Get(common, oid, ct);
        logger.LogInformation("SNMP GET ending at: {time} on {endPoint} on {oid}", DateTimeOffset.Now, common.EndPoint, oid);
        // A null variable from the library becomes an empty array. Otherwise the single variable
        // is wrapped in a list so it goes through the same formatter that Walk uses.
        if (snmpVariable is null)
            return Array.Empty<OidValue>();
        else
            return SnmpHelpers.FormatVariables(new List<SyriVik.Snmp.ISnmpVariable>() { snmpVariable }).ToArray();
    }

    public async Task<OidValue[]> Walk(
        ICommonParm common,
        SnmpOid oid,
        SnmpWalkOptions snmpWalkOptions,
        CancellationToken ct
    )
    {
        var variables = await snmplib.Walk(common, oid, snmpWalkOptions, ct);
        // The logged count is taken from the formatted list, so it may differ from the raw number
        // of variables the library returned.
        var response = SnmpHelpers.FormatVariables(variables);
        logger.LogDebug("SNMP WALK ending at: {time} on {ipAddress} found {x} oids", DateTimeOffset.Now, common.EndPointAndOptions.EndPoint, response.Count);
        return response.ToArray();
    }
}

/*
 * Walks an SNMP agent's MIB with repeated GetBulk requests over v2c or v3, collecting variables
 * from a start OID onward. Each round sends the last variable received as the next seed through a
 * retry wrapper that repeats only timed-out requests. A single-attempt method turns each reply
 * into a result: a value, a timeout, an error status, or, for v3, a report error or a reply with
 * no variables. The walk ends on endOfMibView, on the first OID outside the start subtree when the
 * walk mode asks for it, or when a round fails or yields nothing; in that last case the collected
 * list is emptied if the context asks for it. For v3 the public entry first fetches a discovery
 * report, and the report from each reply is passed into the next request.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.SharpSnmp.Messaging;
using System.Globalization;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;

/// <summary>
/// Holds no per-walk state: each walk keeps its own list, seed and report, so the socket and the
/// logger are the only shared fields.
/// </summary>
internal class SnmpWalkerByBulk : ISnmpWalkerByBulk
{
    /// <summary>
    /// Sends every GetReport and GetBulk request the walks make.
    /// </summary>
    private readonly IOptimizedSocket optimizedSocket;
    private readonly ISnmpLogger logger;

    /// <summary>
    /// Without a logger, output goes to a NullLogger, so the logging calls still run but are
    /// discarded.
    /// </summary>
    public SnmpWalkerByBulk(IOptimizedSocket optimizedSocket, ILogger<SnmpWalkerByBulk>? logger = null)
    {
        this.optimizedSocket = optimizedSocket;
        this.logger = new SnmpLogger(logger ?? new NullLogger<SnmpWalkerByBulk>());
    }

    /// <summary>
    /// Returns what was gathered in every case. A failure shows only as a shorter list, or an empty
    /// one with ClearResultOnError, since no error value is given to the result here.
    /// </summary>
    public async Task<WalkResultAndError> BulkWalkV2(BulkWalkV2Context context, SnmpOid snmpOid, CancellationToken ct)
    {
        ObjectIdentifier startOid = new ObjectIdentifier(snmpOid.ToDottedString()!);
        var endPoint = context.EndPoint;
        logger.LogTrace("Start BulkWalk {endpoint} {startoid}", "BulkWalkV2", 57, endPoint, startOid);
        List<Variable> all = new List<Variable>();
        // The seed carries only the OID with a null value; GetBulk asks for the OIDs that follow
        // it.
        Variable seed = new Variable(startOid, null);

        List<Variable> response;
        var firstResult = await BulkHasNextV2(context, seed, ct).ConfigureAwait(false);
        // A reply with zero variables is treated as a failure, which also keeps response from ever
        // being empty below, so response[^1] always has an element.
        if (firstResult is GetBulkV2Result.Value firstValue && !firstValue.Variables.Any())
            firstResult = null;

        if (firstResult is GetBulkV2Result.Value firstBatch)
            response = firstBatch.Variables.ToList();
        else
        {
            logger.LogTrace("Error on first oid {endpoint}", "BulkWalkV2", 79, endPoint);
            if (context.ClearResultOnError)
                all.Clear();
            return new WalkResultAndError(VariableFactory.Create(all));
        }

        // The trailing dot keeps siblings out: for start 1.3.6.1.2.1.1 the mask is
        // "1.3.6.1.2.1.1.", so 1.3.6.1.2.1.1.5.0 matches while 1.3.6.1.2.1.10.1 does not, though
        // both begin with the same text.
        var subTreeMask = string.Format(CultureInfo.InvariantCulture, "{0}.", startOid);

        // Each round processes one batch, then asks for the next one after its last OID; the loop
        // is left only by a return inside the batch or by the break when a request fails or
        // returns nothing.
        while (true)
        {
            var i = 0;
            foreach (var v in response)
            {
                var oid = v.Id.ToString()!;

                // endOfMibView ends the walk normally: what was gathered so far is returned and
                // ClearResultOnError is not applied.
                if (v.Data.TypeCode == SnmpType.EndOfMibView)
                {
                    logger.LogTrace("Found EndOfMibView {endpoint}", "BulkWalkV2", 95, endPoint);
                    return new WalkResultAndError(VariableFactory.Create(all));
                }
                else if (context.WalkMode == Lextm.SharpSnmpLib.Messaging.WalkMode.WithinSubtree && !oid.StartsWith(subTreeMask, StringComparison.Ordinal))
                {
                    logger.LogTrace("Out if sub tree {endpoint} {oid} {subtree}", "BulkWalkV2", 101, endPoint, seed.Id!, subTreeMask);
                    return new WalkResultAndError(VariableFactory.Create(all));
                }
                else
                {
                    all.Add(v);
                    logger.LogTrace("Found next {endpoint} {index} {oid}", "BulkWalkV2", 107, endPoint, i, v.Id!);
                    i++;
                }
            }

            // The last variable of the batch becomes the next seed, so the next request continues
            // right after it.
            seed = response[^1];
            logger.LogTrace("Query next bulk {endpoint} {oid}", "BulkWalkV2", 112, endPoint, seed.Id!);
            var nextResult = await BulkHasNextV2(context, seed, ct).ConfigureAwait(false);
            if (nextResult is GetBulkV2Result.Value nextValue && !nextValue.Variables.Any())
                nextResult = null;

            if (nextResult is GetBulkV2Result.Value nextBatch)
                response = nextBatch.Variables.ToList();
            else
                break;
        }

        // Reached only when a later request timed out after its retries, returned an error, or
        // returned no variables; the variables collected before it are kept unless
        // ClearResultOnError is set.
        if (context.ClearResultOnError)
            all.Clear();
        return new WalkResultAndError(VariableFactory.Create(all));
    }

    /// <summary>
    /// Same walk as the v2c version, with the v3 report threaded through each request and a running
    /// total for the log messages.
    /// </summary>
    private async Task<WalkResultAndError> BulkWalkV3(BulkWalkV3Context context, SnmpOid snmpOid, ISnmpMessage report, CancellationToken ct)
    {
        ObjectIdentifier startOid = new ObjectIdentifier(snmpOid.ToDottedString()!);
        var endPoint = context.EndPointAndOptions.EndPoint;
        logger.LogTrace("Start BulkWalk {endpoint} {startoid}", "BulkWalkV3", 141, endPoint, startOid);
        // total counts the variables added and so always equals all.Count; it appears only in log
        // messages.
        int total = 0;
        List<Variable> all = new List<Variable>();
        Variable seed = new Variable(startOid, null);

        IList<Variable> response;
        // Starts as the discovery report and is replaced by the report returned with each
        // successful batch, so every request uses the one from the reply before it.
        ISnmpMessage currentReport = report;

        var firstResult = await BulkHasNextV3(context, seed, currentReport, ct).ConfigureAwait(false);
        if (firstResult is GetBulkV3Result.Value firstValue && !firstValue.Variables.Any())
            firstResult = null;

        if (firstResult is GetBulkV3Result.Value firstBatch)
        {
            response = firstBatch.Variables;
            currentReport = firstBatch.ReportMessage;
        }
        else
        {
            // Timeout, ErrorReport and every other failure, including an empty first batch, return
            // the same empty result; the branches differ only in their log call.
            if (firstResult is GetBulkV3Result.Timeout)
            {
                logger.LogDebug("End BulkWalk (timedout) {endpoint} {startoid} found {total}", "BulkWalkV3", 166, endPoint, startOid, total);
                if (context.ClearResultOnError)
                    all.Clear();
                return new WalkResultAndError(VariableFactory.Create(all));
            }

            if (firstResult is GetBulkV3Result.ErrorReport)
            {
                logger.LogDebug("End BulkWalk (timedout) {endpoint} {startoid} found {total}", "BulkWalkV3", 204, endPoint, startOid, total);
                if (context.ClearResultOnError)
                    all.Clear();
                return new WalkResultAndError(VariableFactory.Create(all));
            }

            logger.LogDebug("End BulkWalk (timedout) {endpoint} {startoid} found {total}", "BulkWalkV3", 211, endPoint, startOid, total);
            if (context.ClearResultOnError)
                all.Clear();
            return new WalkResultAndError(VariableFactory.Create(all));

        }

        var subTreeMask = string.Format(CultureInfo.InvariantCulture, "{0}.", startOid);

        while (true)
        {
            logger.LogDebug("Found next {endpoint} {max} oids", "BulkWalkV3", 219, endPoint, response.Count);
            var i = 0;
            foreach (var v in response)
            {
                var oid = v.Id.ToString()!;

                // As in the v2c walk, endOfMibView and leaving the subtree both return the
                // collected variables without applying ClearResultOnError.
                if (v.Data.TypeCode == SnmpType.EndOfMibView)
                {
                    logger.LogDebug("End BulkWalk (EndOfMibView) {endpoint} {startoid} found {total}", "BulkWalkV3", 226, endPoint, startOid, total);
                    return new WalkResultAndError(VariableFactory.Create(all));
                }
                else if (context.WalkMode == Lextm.SharpSnmpLib.Messaging.WalkMode.WithinSubtree && !oid.StartsWith(subTreeMask, StringComparison.Ordinal))
                {
                    logger.LogDebug("End BulkWalk (SubTree) {endpoint} {startoid} found {total}", "BulkWalkV3", 232, endPoint, startOid, total);
                    return new WalkResultAndError(VariableFactory.Create(all));
                }
                else
                {
                    all.Add(v);
                    total++;
                    logger.LogTrace("Found next {endpoint} {index} {oid}", "BulkWalkV3", 238, endPoint, i, v.Id!);
                    i++;
                }
            }

            // response is never empty here, because empty batches are turned into failures both
            // before the loop and at its end.
            seed = response[^1];
            var nextResult = await BulkHasNextV3(context, seed, currentReport, ct).ConfigureAwait(false);
            if (nextResult is GetBulkV3Result.Value nextValue && !nextValue.Variables.Any())
                nextResult = null;

            if (nextResult is GetBulkV3Result.Value nextBatch)
            {
                response = nextBatch.Variables;
                currentReport = nextBatch.ReportMessage;
            }
            else
                break;
        }

        // Reached when a later request failed or returned nothing; partial results are kept unless
        // ClearResultOnError is set.
        logger.LogDebug("End BulkWalk (timedout) {endpoint} {startoid} found {total}", "BulkWalkV3", 259, endPoint, startOid, total);
        if (context.ClearResultOnError)
            all.Clear();
        return new WalkResultAndError(VariableFactory.Create(all));
    }

    public async Task<WalkResultAndError> BulkWalkV3(BulkWalkV3Context context, SnmpOid snmpOid, CancellationToken ct)
    {
        // A V3 walk needs a discovery report from the agent first. Without one nothing is
        // requested and an empty result carries No_Report.
        var reportEnvelope = await optimizedSocket.GetReport(context.EndPointAndOptions, SnmpType.GetBulkRequestPdu, ct);
        if (reportEnvelope is null)
        {
            logger.LogDebug("No initial reportEnvelop in WalkV3 GetReport", "BulkWalkV3", 275);
            return new WalkResultAndError(Array.Empty<IVariable>(), TalraTra.Snmp.Definition.OperationResult.FailErrorMessage.No_Report);
        }

        // Only the report message is passed on; the walk runs in the private overload and its
        // result is returned unchanged.
        var report = reportEnvelope.ReportMessage;
        return await this.BulkWalkV3(context, snmpOid, report, ct);
    }


    /// <summary>
    /// Sends one v2c GetBulk with the context's community and MaxRepetitions. A null reply is a
    /// timeout, a non-zero error status an Error, and anything else a Value holding the PDU's
    /// variables, which may be empty.
    /// </summary>
    private async Task<GetBulkV2Result> BulkHasNextV2Once(BulkWalkV2Context context, Variable seed, CancellationToken ct)
    {
        var reply = await optimizedSocket.GetBulkV2(context.EndPointAndOptions, context.Community, seed, context.MaxRepetitions, ct).ConfigureAwait(false);
        if (reply is null)
        {
            logger.LogDebug("Operation Timed out. Timeout:{timeout} ip:{ip} oid:{oid}", "BulkHasNextV2Once", 294, context.SendToOptions.Timeout, context.EndPoint, seed.Id!);
            return new GetBulkV2Result.Timeout();
        }

        var pdu = reply.Pdu();
#pragma warning disable CS0618 // Type or member is obsolete
        var errorCode = pdu.ErrorStatus.ToErrorCode();
#pragma warning restore CS0618 // Type or member is obsolete
        if (errorCode != ErrorCode.NoError)
        {
            logger.LogDebug("ErrorStatus: ip:{ip} oid:{oid} {error}", "BulkHasNextV2Once", 301, context.EndPoint, seed.Id!, errorCode);
            return new GetBulkV2Result.Error(errorCode);
        }

        return new GetBulkV2Result.Value(pdu.Variables);
    }

    /// <summary>
    /// Sends one v3 GetBulk with the given report and returns the reply's variables together with
    /// the report the socket hands back for the next request. A notInTimeWindow report causes one
    /// resend; any other report, or a report answering the resend, becomes ErrorReport.
    /// </summary>
    private async Task<GetBulkV3Result> BulkHasNextV3Once(BulkWalkV3Context context, Variable seed, ISnmpMessage report, CancellationToken ct)
    {
        var (reply, nextReport) = await optimizedSocket.GetBulkV3(context.EndPointAndOptions, seed, context.MaxRepetitions, context.SettingsV3, report, ct).ConfigureAwait(false);
        if (reply is null)
        {
            logger.LogDebug("Operation Timed out. ip:{ip} oid:{oid}", "BulkHasNextV3Once", 338, context.EndPointAndOptions.EndPoint, seed.Id!);
            return new GetBulkV3Result.Timeout();
        }

        // The agent answered with a report instead of data; the OID of its first variable
        // identifies the report type.
        if (reply is ReportMessage reportMessage)
        {
            var reportPdu = reportMessage.Pdu();
            if (reportPdu.Variables.Count == 0)
            {
                logger.LogDebug("Report has no vars: ip:{ip} oid:{oid}", "BulkHasNextV3Once", 345, context.EndPointAndOptions.EndPoint, seed.Id!);
                return new GetBulkV3Result.ErrorNoVars();
            }

            var reportError = reportPdu.Variables[0].Id;
            // notInTimeWindow is the only report handled by resending: under the v3 user security
            // model this report carries the agent's current time values, so the request is sent
            // once more with it as the report.
            if (reportError != Messenger.NotInTimeWindow)
            {
                logger.LogDebug("Report error: ip:{ip} oid:{oid} errorid:{errorid} errormsg:{errormsg} ", "BulkHasNextV3Once", 353, context.EndPointAndOptions.EndPoint, seed.Id!, reportError, Messenger.GetErrorMessage(reportError));
                return new GetBulkV3Result.ErrorReport(reportError);
            }

            //BulkRequest
            (reply, nextReport) = await optimizedSocket.GetBulkV3(context.EndPointAndOptions, seed, context.MaxRepetitions, context.SettingsV3, reportMessage, ct).ConfigureAwait(false);
            // A timeout on the resend is returned directly; only the retry wrapper may call this
            // method again.
            if (reply is null)
            {
                logger.LogDebug("Operation Timed out. ip:{ip} oid:{oid}", "BulkHasNextV3Once", 379, context.EndPointAndOptions.EndPoint, seed.Id!);
                return new GetBulkV3Result.Timeout();
            }
            // The reply to the resent request is no walk data when it is another report; one
            // without variables ends below as ErrorNoVars.
            if (reply is ReportMessage secondReport && secondReport.Pdu().Variables.Count > 0)
                return new GetBulkV3Result.ErrorReport(secondReport.Pdu().Variables[0].Id);
        }

        // The error status is checked on the first reply and on the reply to a resent request.
        var pdu = reply.Pdu();
        var errorCode = pdu.ErrorStatus.ToErrorCode();
        if (errorCode != ErrorCode.NoError)
        {
            logger.LogDebug("ErrorCode: ip:{ip} oid:{oid} errorstatus:{errorstatus} errormsg:{errormsg} ", "BulkHasNextV3Once", 385, context.EndPointAndOptions.EndPoint, seed.Id!, pdu.ErrorStatus.ToErrorCode());
            return new GetBulkV3Result.Error(pdu.ErrorStatus.ToErrorCode());
        }

        IList<Variable> response = reply.Pdu().Variables;

        if (response.Count == 0)
        {
            logger.LogDebug("Message has no vars: ip:{ip} oid:{oid}", "BulkHasNextV3Once", 395, context.EndPointAndOptions.EndPoint, seed.Id!);
            return new GetBulkV3Result.ErrorNoVars();
        }

        // nextReport comes from whichever request produced this reply, which is the resend if
        // there was one.
        return new GetBulkV3Result.Value(response, nextReport);
    }

    /// <summary>
    /// Retries only timeouts; errors, report errors and values return at once. TryCount counts
    /// attempts, not retries: with TryCount 3 a request that keeps timing out is sent three times
    /// with two delays, and the third Timeout is returned. TryCount 0 or less still sends once.
    /// </summary>
    private async Task<GetBulkV2Result> BulkHasNextV2(BulkWalkV2Context context, Variable seed, CancellationToken token)
    {
        var tryCount = context.WalkRetry.TryCount;
        var delay = context.WalkRetry.DelayOnRetry;
        do
        {
            var r = await BulkHasNextV2Once(context, seed, token);
            tryCount--;
            if (r is not GetBulkV2Result.Timeout || tryCount <= 0)
                return r;
            // Cancelling the token during the delay makes Task.Delay throw, so the walk ends with
            // an exception rather than a result.
            await Task.Delay(delay, token).ConfigureAwait(false);
        } while (true);
    }

    /// <summary>
    /// Same retry rule as the v2c wrapper; the same report is reused on every attempt.
    /// </summary>
    private async Task<GetBulkV3Result> BulkHasNextV3(BulkWalkV3Context context, Variable seed, ISnmpMessage report, CancellationToken token)
    {
        var tryCount = context.WalkRetry.TryCount;
        var delay = context.WalkRetry.DelayOnRetry;
        do
        {
            var r = await BulkHasNextV3Once(context, seed, report, token);
            tryCount--;
            if (r is not GetBulkV3Result.Timeout || tryCount <= 0)
                return r;
            await Task.Delay(delay, token).ConfigureAwait(false);
        } while (true);
    }
}

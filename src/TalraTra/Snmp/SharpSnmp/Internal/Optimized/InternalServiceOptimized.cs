/*
 * Runs SNMP gets, walks and protocol probes through an injected socket abstraction and walker, and
 * turns replies into result objects with the converter. v1/v2c gets go straight to the socket,
 * while a v3 get may take two round trips when the agent first answers with a report. Walks are
 * routed by protocol settings: v1 always walks by next requests, v2c uses bulk or next requests
 * depending on the walk options, and v3 first obtains a report and then bulk-walks with it. The
 * socket is shared by every call and released in DisposeAsync.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SyriVik.Snmp;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;
using TalraTra.Snmp.SharpSnmp.Internal.Blocked;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;

// ReSharper disable LogMessageIsNotStructured

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

internal sealed class InternalServiceOptimized : InternalService, ISnmpLibServiceInternal, IAsyncDisposable
{
    private readonly IOptimizedSocket optimizedSocket;
    private readonly ISnmpWalker snmpWalker;
    private readonly ILogger<InternalServiceBlocking> logger;
    private readonly IMessageToResultConverter messageToResultConverter;

    public InternalServiceOptimized(IOptimizedSocket optimizedSocket, ISnmpWalker snmpWalker,
        IMessageToResultConverter messageToResultConverter,
        ILogger<InternalServiceBlocking>? logger = null)
    {
        this.optimizedSocket = optimizedSocket;
        this.snmpWalker = snmpWalker;
        this.messageToResultConverter = messageToResultConverter;
        this.logger = logger ?? new NullLogger<InternalServiceBlocking>();
    }

    public override async Task<IGetResult> InternalGetV1V2Async(GetParmV1V2 parm, CancellationToken ct)
    {
        var reply = await optimizedSocket.GetV1V2(parm, ct);

        // A null reply is reported as a plain failure, and v1/v2c gets make no further attempt to
        // diagnose it.
        if (reply == null)
            return GetResult.Factory.Fail();

        return messageToResultConverter.ToGetResult(reply, parm.Oid, parm.Encoding);
    }

    public override async Task<IGetResult> InternalGetV3Async(GetParmV3 parm, CancellationToken ct)
    {
        // This overload discovers the agent's engine data with a get request first.
        var reply = await optimizedSocket.GetV3(parm, ct)
            .ConfigureAwait(false);

        if (reply == null)
        {
            logger.LogDebug("Unable to get reply from {address} {protocol} 1", parm.EndPoint, parm.SettingsV3);
            return GetResult.Factory.Fail();
        }

        // A report instead of a response shows that the agent speaks v3 but did not answer the
        // get, and its first bound variable gives the reason.
        if (reply is ReportMessage)
        {
            logger.LogDebug("Reply was a report from {address} {protocol}", parm.EndPoint, parm.SettingsV3);

            // With no variables there is no reason to inspect, so the agent counts as v3-capable
            // but the get has failed.
            if (reply.Pdu().Variables.Count == 0)
            {
                logger.LogDebug("Reply has no vars from {address} {protocol}", parm.EndPoint, parm.SettingsV3);
                return GetResult.Factory.HasV3ButFail();
            }

            var vb = reply.Pdu().Variables[0];

            // Only a not-in-time-window report leads to a retry. Authentication failure and
            // unknown security name each get their own result, and any other report id is logged
            // with its error text and ends in HasV3ButFail.
            if (vb.Id != Messenger.NotInTimeWindow)
            {
                if (vb.Id == Messenger.AuthenticationFailure)
                {
                    logger.LogDebug("AuthenticationFailure from {address} {protocol}", parm.EndPoint, parm.SettingsV3);
                    return GetResult.Factory.HasV3ButAuthenticationFailure();
                }

                if (vb.Id == Messenger.UnknownSecurityName)
                {
                    logger.LogDebug("UnknownSecurityName from {address} {protocol}", parm.EndPoint, parm.SettingsV3);
                    return GetResult.Factory.HasV3ButUnknownSecurityName();
                }

                logger.LogDebug("Reply NotInTimeWindow expected from {address} {protocol} {error}",
                    parm.EndPoint,
                    parm.SettingsV3,
                    Messenger.GetErrorMessage(vb.Id));

                return GetResult.Factory.HasV3ButFail();
            }

            // Retries the get with the first report passed along. This is the last attempt: a
            // second reply is not checked for being a report and goes straight to the converter.
            reply = await optimizedSocket.GetV3(parm, reply, ct).ConfigureAwait(false);

            // A missing second reply still shows that the agent speaks v3, so it maps to
            // HasV3ButFail rather than Fail.
            if (reply == null)
            {
                logger.LogDebug("Unable to get reply from {address} {protocol} 1", parm.EndPoint, parm.SettingsV3);
                return GetResult.Factory.HasV3ButFail();
            }
        }

        return messageToResultConverter.ToGetResult(reply, parm.Oid, parm.Encoding);
    }

    public async Task<bool> InternalHasV3(HasV3Parm parm, CancellationToken ct)
    {
        // v3 is detected only by whether a get-request probe brings back a report at all, and the
        // report's contents are not examined.
        var v3Report = await optimizedSocket.GetReport(parm.EndPointAndOptions, SnmpType.GetRequestPdu, ct);

        return v3Report != null;
    }

    public async Task<bool> InternalHasProtocol(GetParm parm, CancellationToken ct)
    {
        // Only SnmpException becomes false, and other exceptions, cancellation included, reach the
        // caller.
        try
        {
            var res = await InternalGet(parm, ct);
            return res is IGetResultOk;
        }
        catch (SnmpException)
        {
            return false;
        }
    }

    private async Task<IWalkResult> WalkV1Async(WalkParm parm, IProtocolSettingsV1V2 settingsV1, CancellationToken ct)
    {
        // v1 has no bulk request, so it walks with next requests using the community from
        // settings, stays within the start OID's subtree, and maps ClearResultOnError to clearing
        // on timeout.
        var context = new WalkV1V2Context(parm.Common.EndPointAndOptions,
            VersionCode.V1,
            new OctetString(settingsV1.Community.Value),
            WalkMode.WithinSubtree,
            WalkRetry.DEFAULT,
            parm.Common.Encoding,
            clearResultOnTimeout: parm.WalkOptions.ClearResultOnError);

        var variables = await snmpWalker.WalkV1V2(context, OidHelper.ToObjectIdentifier(parm.Oid), ct)
            .ConfigureAwait(false);

        // An empty walk is reported as failure, so a start OID with nothing below it looks the
        // same as an unreachable agent.
        if (variables.Any())
        {
            return WalkResult.Factory.Ok(variables.ToInterface(parm.Common.Encoding));
        }

        return WalkResult.Factory.Fail();
    }

    private async Task<IWalkResult> WalkV2Async(WalkParm parm, IProtocolSettingsV1V2 settingsV2, CancellationToken ct)
    {
        IEnumerable<Variable> variables;

        // UseBulkWalk selects the bulk walker with MaxRepetitions. Otherwise v2c walks with next
        // requests as v1 does, only with VersionCode.V2.
        if (parm.WalkOptions.UseBulkWalk)
        {
            var context = new BulkWalkV2Context(parm.Common.EndPointAndOptions,
                new OctetString(settingsV2.Community.Value),
                maxRepetitions: parm.WalkOptions.MaxRepetitions,
                WalkMode.WithinSubtree,
                WalkRetry.DEFAULT,
                parm.Common.Encoding,
                clearResultOnTimeout: parm.WalkOptions.ClearResultOnError);

            variables = await snmpWalker.BulkWalkV2(context, OidHelper.ToObjectIdentifier(parm.Oid), ct)
                .ConfigureAwait(false);
        }
        else
        {
            var context = new WalkV1V2Context(parm.Common.EndPointAndOptions,
                VersionCode.V2,
                community: new OctetString(settingsV2.Community.Value),
                WalkMode.WithinSubtree,
                WalkRetry.DEFAULT,
                parm.Common.Encoding,
                clearResultOnTimeout: parm.WalkOptions.ClearResultOnError);

            variables = await snmpWalker
                .WalkV1V2(context, OidHelper.ToObjectIdentifier(parm.Oid), ct)
                .ConfigureAwait(false);
        }

        if (variables.Any())
        {
            return WalkResult.Factory.Ok(variables.ToInterface(parm.Common.Encoding));
        }

        return WalkResult.Factory.Fail();
    }

    private async Task<IWalkResult> WalkV3Async(WalkParm parm,
        IProtocolSettingsV3 settingsV3,
        CancellationToken ct)
    {
        // A report is fetched first with a get-bulk probe and its message is handed to the bulk
        // walker. Without a report the walk fails before the walker is called.
        var report = await optimizedSocket.GetReport(parm.Common.EndPointAndOptions, SnmpType.GetBulkRequestPdu, ct);

        if (report == null)
        {
            return WalkResult.Factory.Fail();
        }

        // v3 walks are always bulk walks, and UseBulkWalk is not consulted here.
        var context = new BulkWalkV3Context(parm.Common.EndPointAndOptions,
            parm.WalkOptions.MaxRepetitions,
            settingsV3,
            WalkMode.WithinSubtree,
            WalkRetry.DEFAULT,
            parm.Common.Encoding,
            clearResultOnTimeout: parm.WalkOptions.ClearResultOnError);

        var variables = await
            snmpWalker.BulkWalkV3(context, OidHelper.ToObjectIdentifier(parm.Oid), report.ReportMessage, ct)
                .ConfigureAwait(false);

        if (variables.Any())
        {
            return WalkResult.Factory.Ok(variables.ToInterface(parm.Common.Encoding));
        }

        return WalkResult.Factory.Fail();
    }

    public async Task<IWalkResult> InternalWalk(WalkParm parm, CancellationToken ct)
    {
        switch (parm.Common.ProtocolSettings)
        {
            // IsV1 is tested before IsV2. v1/v2 settings that report neither, and any other
            // settings type, fall through to Fail.
            case IProtocolSettingsV1V2 settingsV1 when settingsV1.IsV1:
                return await WalkV1Async(parm, settingsV1, ct).ConfigureAwait(false);

            case IProtocolSettingsV1V2 settingsV2 when settingsV2.IsV2:
                return await WalkV2Async(parm, settingsV2, ct).ConfigureAwait(false);

            case IProtocolSettingsV3 settingsV3:
                return await WalkV3Async(parm, settingsV3, ct).ConfigureAwait(false);
        }

        return WalkResult.Factory.Fail();
    }

    /// <summary>
    /// The socket is owned by this service and is disposed with it when it is disposable.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (optimizedSocket is IAsyncDisposable disposable)
            await disposable.DisposeAsync();
    }
}

/*
 * Performs one SNMP Get and turns the outcome into an IGetResult. InternalGet picks the v1/v2 or
 * v3 path from the runtime type of the protocol settings and returns a plain failure for any other
 * settings. Both paths call IOptimizedSocket, treat a null reply as a timeout, and pass a usable
 * reply to IMessageToResultConverter. The v3 path also inspects report replies: it resends once
 * when the agent reports NotInTimeWindow and maps the other known report errors to distinct HasV3
 * results.
 */
using Lextm.SharpSnmpLib.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized
{
    internal sealed class SnmpLibGetServiceInternal : ISnmpLibGetServiceInternal
    {
        private readonly IOptimizedSocket optimizedSocket;
        private readonly IMessageToResultConverter messageToResultConverter;
        private readonly ILogger<SnmpLibGetServiceInternal> logger;

        public SnmpLibGetServiceInternal(
            IOptimizedSocket optimizedSocket,
            IMessageToResultConverter messageToResultConverter,
            ILogger<SnmpLibGetServiceInternal>? logger = null)
        {
            this.optimizedSocket = optimizedSocket;
            this.messageToResultConverter = messageToResultConverter;
            this.logger = logger ?? new NullLogger<SnmpLibGetServiceInternal>();
        }

        public async Task<IGetResult> InternalGet(ISnmpLibService.GetParm parm, CancellationToken ct)
        {
            // The first matching case wins, so a settings object implementing both interfaces
            // takes the v1/v2 path.
            switch (parm.Common.ProtocolSettings)
            {
                case IProtocolSettingsV1V2 r:
                    return await InternalGetV1V2Async(new(parm.Common.EndPointAndOptions, parm.Oid, r, parm.Common.Encoding), ct);
                case IProtocolSettingsV3 r:
                    return await InternalGetV3Async(new(parm.Common.EndPointAndOptions, parm.Oid, r, parm.Common.Encoding), ct);
                default:
                    return GetResult.Factory.Fail();
            }
        }

        private async Task<IGetResult> InternalGetV1V2Async(IOptimizedSocket.GetParmV1V2 parm, CancellationToken ct)
        {
            var r = await optimizedSocket.GetV1V2(parm, ct);
            if (r is null)
            {
                // A null reply means OptimizedSocket received no usable reply before its retries
                // ran out; this is reported as FailErrorTimeout.
                return GetResult.Factory.Fail(FailErrorTimeout.Instance);
            }

            return messageToResultConverter.ToGetResult(r, parm.Oid, parm.Encoding);
        }

        private async Task<IGetResult> InternalGetV3Async(IOptimizedSocket.GetParmV3 parm, CancellationToken ct)
        {
            // One call performs both the report round trip and the request. Null here covers a
            // timeout on either round trip, or a first reply that was not a report.
            var r = await optimizedSocket.GetV3(parm, ct).ConfigureAwait(false);
            if (r is null)
            {
                logger.LogDebug("Unable to get reply from {address} {protocol} 1", parm.EndPoint, parm.SettingsV3);
                return GetResult.Factory.Fail(FailErrorTimeout.Instance);
            }
            // A report in place of a response carries the reason for rejection as the OID of its
            // first variable.
            if (r is ReportMessage)
            {
                logger.LogDebug("Reply was a report from {address} {protocol}", parm.EndPoint, parm.SettingsV3);
                // With no variables there is no reason OID, and Variables[0] below would throw.
                // This case is reported as HasV3ButFail.
                if (r.Pdu().Variables.Count == 0)
                {
                    logger.LogDebug("Reply has no vars from {address} {protocol}", parm.EndPoint, parm.SettingsV3);
                    return GetResult.Factory.HasV3ButFail();
                }

                var reportError = r.Pdu().Variables[0].Id;
                // NotInTimeWindow leads to a single resend using this report. The second reply is
                // not checked for being a report again; whatever arrives goes to the converter at
                // the end.
                if (reportError == Messenger.NotInTimeWindow)
                {
                    r = await optimizedSocket.GetV3(parm, r, ct).ConfigureAwait(false);
                    if (r is null)
                    {
                        logger.LogDebug("Unable to get reply from {address} {protocol} 1", parm.EndPoint, parm.SettingsV3);
                        // A timeout on the resend gives HasV3ButFail rather than FailErrorTimeout,
                        // because a v3 report was already received from this agent.
                        return GetResult.Factory.HasV3ButFail();
                    }
                }
                else if (reportError == Messenger.UnsupportedSecurityLevel)
                {
                    logger.LogDebug("UnsupportedSecurityLevel from {address} {protocol}", parm.EndPoint, parm.SettingsV3);
                    return GetResult.Factory.HasV3UnsupportedSecurityLevel_1();
                }
                else if (reportError == Messenger.UnknownSecurityName)
                {
                    logger.LogDebug("UnknownSecurityName from {address} {protocol}", parm.EndPoint, parm.SettingsV3);
                    return GetResult.Factory.HasV3ButUnknownSecurityName_3();
                }
                else if (reportError == Messenger.UnknownEngineId)
                {
                    logger.LogDebug("UnknownEngineId from {address} {protocol}", parm.EndPoint, parm.SettingsV3);
                    return GetResult.Factory.HasV3UnknownEngineId_4();
                }
                else if (reportError == Messenger.AuthenticationFailure)
                {
                    logger.LogDebug("AuthenticationFailure from {address} {protocol}", parm.EndPoint, parm.SettingsV3);
                    return GetResult.Factory.HasV3ButAuthenticationFailure_5();
                }
                else if (reportError == Messenger.DecryptionError)
                {
                    logger.LogDebug("DecryptionError from {address} {protocol}", parm.EndPoint, parm.SettingsV3);
                    return GetResult.Factory.HasV3DecryptionError_6();
                }
                else
                {
                    // Any report OID not listed above ends here; the log includes the library's
                    // text for that OID.
                    logger.LogDebug("Reply NotInTimeWindow expected from {address} {protocol} {error}", parm.EndPoint, parm.SettingsV3, Messenger.GetErrorMessage(reportError));
                    return GetResult.Factory.HasV3ButFail();
                }
            }

            // Responses, and replies that are neither reports nor responses, go to the converter.
            return messageToResultConverter.ToGetResult(r, parm.Oid, parm.Encoding);
        }
    }
}

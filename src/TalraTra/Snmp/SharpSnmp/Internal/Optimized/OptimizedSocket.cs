/*
 * Sends SNMP requests built by an injected parameter factory and turns each exchange into either a
 * reply message or null. Every public operation follows the same path. The factory builds a
 * SendAndReceiveParm, SendAndReceive runs the socket sender under the retry policy carried in that
 * parameter's options, and SendAndReceiveMessage turns a timeout into null. The SNMPv3 Get and
 * GetNext overloads that take no report first send a report request, then use the returned
 * ReportMessage to build the real request, so the two round trips must run in that order. Two
 * small adapters put result conversion and report messages behind interfaces.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;
using System.Net;
using System.Text;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized
{
    /// <summary>
    /// Forwards to the message's ToGetResult extension, putting conversion behind the interface
    /// that SnmpLibGetServiceInternal depends on.
    /// </summary>
    internal class MessageToResultConverter : IMessageToResultConverter
    {
        public IGetResult ToGetResult(ISnmpMessage message, SnmpOid oid, Encoding encoding)
        {
            return message.ToGetResult(oid, encoding);
        }
    }

    /// <summary>
    /// Wraps a report received from an agent; GetReport creates one only after checking that the
    /// reply really is a ReportMessage.
    /// </summary>
    internal class ReportMessageEnvelope : IReportMessageEnvelope
    {
        public ReportMessageEnvelope(ReportMessage reportMessage)
        {
            ReportMessage = reportMessage;
        }

        public ReportMessage ReportMessage { get; }
    }

    internal sealed class OptimizedSocket : IOptimizedSocket
    {
        private readonly ISocketSender socketSender;
        /// <summary>
        /// Builds every request parameter, including the options whose Retry policy SendAndReceive
        /// runs.
        /// </summary>
        private readonly ISendAndReceiveParmFactory sendAndReceiveParmFactory;
        private readonly ILogger<OptimizedSocket> logger;

        public OptimizedSocket(
            ISocketSender socketSender,
            ISendAndReceiveParmFactory sendAndReceiveParmFactory,
            ILogger<OptimizedSocket>? logger = null)
        {
            this.socketSender = socketSender;
            this.sendAndReceiveParmFactory = sendAndReceiveParmFactory;
            // A missing logger is replaced, so later LogDebug calls need no null checks.
            this.logger = logger ?? new NullLogger<OptimizedSocket>();
        }

        /// <summary>
        /// The policy passes the attempt index n, which is 0 on the first try, so only later
        /// attempts are logged as retries. The predicate accepts any result that is not a timeout,
        /// and the Timeout factory is supplied as the timeout value.
        /// </summary>
        private ValueTask<SendAndReceiveResult> SendAndReceive(SendAndReceiveParm parm, CancellationToken ct)
        {
            return parm.Options.Retry.ExecuteAsync(
                n =>
                {
                    if (n > 0)
                    {
                        logger.LogDebug("Retry {retry} {address}", n, parm.EndPointAndOptions.EndPoint);
                    }
                    return socketSender.SendAndReceiveRaw(parm, ct);
                },
                r => r.IsTimeout == false,
                SendAndReceiveResult.Factory.Timeout);
        }

        /// <summary>
        /// Passes a received message through unchanged and maps the timeout case to null, so every
        /// caller reads null as "no reply".
        /// </summary>
        private async ValueTask<ISnmpMessage?> SendAndReceiveMessage(SendAndReceiveParm parm, CancellationToken ct)
        {
            return (await SendAndReceive(parm, ct)).Map(
                _ => _,
                () => (ISnmpMessage?)null);
        }

        public ValueTask<ISnmpMessage?> GetV1V2(IOptimizedSocket.IGetParmV1V2 parm, CancellationToken ct)
        {
            var p = sendAndReceiveParmFactory.GetV1V2(parm);
            return SendAndReceiveMessage(p, ct);
        }

        /// <summary>
        /// Skips the report round trip: the caller supplies a report from an earlier exchange, as
        /// SnmpLibGetServiceInternal does when it resends after NotInTimeWindow.
        /// </summary>
        public ValueTask<ISnmpMessage?> GetV3(IOptimizedSocket.IGetParmV3 parm, ISnmpMessage report, CancellationToken ct)
        {
            var p = sendAndReceiveParmFactory.GetV3(parm, report);
            return SendAndReceiveMessage(p, ct);
        }

        public ValueTask<ISnmpMessage?> GetNextV3(IOptimizedSocket.IGetParmV3 parm, ISnmpMessage report, CancellationToken ct)
        {
            var r = sendAndReceiveParmFactory.GetNextV3(parm, report);
            return SendAndReceiveMessage(r, ct);
        }

        /// <summary>
        /// Two round trips: a report request tagged GetRequestPdu, then the real request built from
        /// that report. A timeout, or a first reply that is not a ReportMessage, returns null
        /// before the second request is sent.
        /// </summary>
        public async ValueTask<ISnmpMessage?> GetV3(IOptimizedSocket.IGetParmV3 parm, CancellationToken ct)
        {
            var reportParm = sendAndReceiveParmFactory.GetReport(parm.EndPointAndOptions, SnmpType.GetRequestPdu);
            var report = await SendAndReceiveMessage(reportParm, ct) as ReportMessage;
            if (report is null) return null;
            var requestParm = sendAndReceiveParmFactory.GetV3(parm, report);
            return await SendAndReceiveMessage(requestParm, ct);
        }

        /// <summary>
        /// Same two-step sequence as GetV3, except that the report request is tagged
        /// GetNextRequestPdu and the second request is built by the factory's GetNextV3.
        /// </summary>
        public async ValueTask<ISnmpMessage?> GetNextV3(IOptimizedSocket.IGetParmV3 parm, CancellationToken ct)
        {
            var reportParm = sendAndReceiveParmFactory.GetReport(parm.EndPointAndOptions, SnmpType.GetNextRequestPdu);
            var report = await SendAndReceiveMessage(reportParm, ct) as ReportMessage;
            if (report is null) return null;
            var requestParm = sendAndReceiveParmFactory.GetNextV3(parm, report);
            return await SendAndReceiveMessage(requestParm, ct);
        }

        public ValueTask<ISnmpMessage?> GetNextV1V2(IEndPointAndOptions endPointAndOptions, OctetString community, Variable nextOid, VersionCode versionCode, CancellationToken ct)
        {
            var p = sendAndReceiveParmFactory.GetNextV1V2(endPointAndOptions, community, nextOid, versionCode);
            return SendAndReceiveMessage(p, ct);
        }

        public ValueTask<ISnmpMessage?> GetBulkV2(IEndPointAndOptions endPointAndOptions, OctetString community, Variable nextOid, int maxRepetitions, CancellationToken ct)
        {
            var p = sendAndReceiveParmFactory.GetBulkV2(endPointAndOptions, community, nextOid, maxRepetitions);
            return SendAndReceiveMessage(p, ct);
        }

        /// <summary>
        /// Returns the reply (null on timeout) together with the request message the factory built,
        /// taken from parm.Request.
        /// </summary>
        public async ValueTask<(ISnmpMessage?, ISnmpMessage)> GetBulkV3
            (IEndPointAndOptions endPointAndOptions
            , Variable nextOid
            , int maxRepetitions
            , IProtocolSettingsV3 protocolSettingsV3
            , ISnmpMessage report
            , CancellationToken ct)
        {
            var parm = sendAndReceiveParmFactory.GetBulkV3(endPointAndOptions, nextOid, maxRepetitions, protocolSettingsV3, report);
            var r = await SendAndReceiveMessage(parm, ct);
            return (r, parm.Request.TheSnmpMessage);
        }

        /// <summary>
        /// Returns null both on timeout and on a reply of another type, logging which case
        /// occurred; only a ReportMessage is wrapped.
        /// </summary>
        public async ValueTask<IReportMessageEnvelope?> GetReport(IEndPointAndOptions endPointAndOptions, SnmpType snmpType, CancellationToken ct)
        {
            var p = sendAndReceiveParmFactory.GetReport(endPointAndOptions, snmpType);
            var r = await SendAndReceiveMessage(p, ct);
            if (r is null)
            {
                logger.LogDebug("V3 GetReport response is null");
                return null;
            }
            if (r is not ReportMessage)
            {
                logger.LogDebug("V3 GetReport is not a ReportMessage but is: {type}", r.GetType());
                return null;
            }
            return new ReportMessageEnvelope((r as ReportMessage)!);
        }
    }
}

/*
 * Walks an SNMP subtree and returns the collected variables as an IWalkResult. The protocol
 * settings decide the route. v1 always uses a get-next walk. v2c uses either a bulk walk or a
 * get-next walk, both run by the injected walker. v3 either runs a bulk walk through the walker or
 * steps through the subtree itself with get-next requests sent over the optimized socket. Every
 * route returns Ok when at least one variable was gathered, even if an error stopped the walk part
 * way, and Fail otherwise.
 */
using Lextm.SharpSnmpLib.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SyriVik.Snmp;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;
using TalraTra.Snmp.IO;
using TalraTra.Snmp.IO.Definition;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;
using TalraTra.Snmp.SharpSnmp.Priv;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static TalraTra.Snmp.Definition.ISnmpLibService;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized
{
    internal sealed class SnmpLibWalkServiceInternal : ISnmpLibWalkServiceInternal
    {
        private readonly IOptimizedSocket optimizedSocket;
        private readonly ISnmpWalker snmpWalker;
        private readonly ILogger<SnmpLibWalkServiceInternal> logger;

        /// <summary>
        /// The logger falls back to a NullLogger, so the debug logging further down needs no null
        /// check.
        /// </summary>
        public SnmpLibWalkServiceInternal(IOptimizedSocket optimizedSocket, ISnmpWalker snmpWalker, ILogger<SnmpLibWalkServiceInternal>? logger = null)
        {
            this.optimizedSocket = optimizedSocket;
            this.snmpWalker = snmpWalker;
            this.logger = logger ?? new NullLogger<SnmpLibWalkServiceInternal>();
        }

        /// <summary>
        /// A v1/v2 settings object whose version is neither V1 nor V2c matches no case and falls
        /// through to the default failure.
        /// </summary>
        public async Task<IWalkResult> InternalWalk(WalkParm parm, CancellationToken ct)
        {
            switch (parm.Common.ProtocolSettings)
            {
                case IProtocolSettingsV1V2 x when x.Version is SnmpVersion.V1:
                    return await WalkV1Async(parm, x, ct).ConfigureAwait(false);
                case IProtocolSettingsV1V2 x when x.Version is SnmpVersion.V2c:
                    return await WalkV2Async(parm, x, ct).ConfigureAwait(false);
                case IProtocolSettingsV3 x:
                    return await WalkV3Async(parm, x, ct).ConfigureAwait(false);
                default:
                    return WalkResult.Factory.Fail(null);
            }
        }

        /// <summary>
        /// The walk stays within the subtree rooted at parm.Oid. ClearResultOnError is passed to
        /// the walker, which decides whether a failing walk keeps the variables it has already
        /// read.
        /// </summary>
        private async Task<IWalkResult> WalkV1Async(WalkParm parm, IProtocolSettingsV1V2 settingsV1, CancellationToken ct)
        {
            WalkV1V2Context context = new
            (
                parm.Common.EndPointAndOptions,
                Lextm.SharpSnmpLib.VersionCode.V1,
                new Lextm.SharpSnmpLib.OctetString(settingsV1.Community.Value),
                Lextm.SharpSnmpLib.Messaging.WalkMode.WithinSubtree,
                WalkRetry.DEFAULT,
                parm.Common.Encoding,
                parm.WalkOptions.ClearResultOnError
            );
            WalkResultAndError result = await snmpWalker.WalkV1V2(context, parm.Oid, ct).ConfigureAwait(false);
            // Partial results win: a walk that gathered variables and then failed returns Ok and
            // carries the error, and only an empty result becomes Fail.
            if (result.Variables.Any())
                return WalkResult.Factory.Ok(result.Variables.ToInterface(parm.Common.Encoding), result.FailError);
            return WalkResult.Factory.Fail(result.FailError);
        }

        private async Task<IWalkResult> WalkV2Async(WalkParm parm, IProtocolSettingsV1V2 settingsV2, CancellationToken ct)
        {
            WalkResultAndError result;
            // The bulk context takes BulkBatchSize as its batch size and no encoding, while the
            // get-next context takes the encoding.
            if (parm.WalkOptions.UseBulkWalk)
            {
                BulkWalkV2Context context = new
                (
                    parm.Common.EndPointAndOptions,
                    new Lextm.SharpSnmpLib.OctetString(settingsV2.Community.Value),
                    parm.WalkOptions.BulkBatchSize,
                    Lextm.SharpSnmpLib.Messaging.WalkMode.WithinSubtree,
                    WalkRetry.DEFAULT,
                    parm.WalkOptions.ClearResultOnError
                );
                result = await snmpWalker.BulkWalkV2(context, parm.Oid, ct).ConfigureAwait(false);
            }
            else
            {
                WalkV1V2Context context = new
                (
                    parm.Common.EndPointAndOptions,
                    Lextm.SharpSnmpLib.VersionCode.V2,
                    new Lextm.SharpSnmpLib.OctetString(settingsV2.Community.Value),
                    Lextm.SharpSnmpLib.Messaging.WalkMode.WithinSubtree,
                    WalkRetry.DEFAULT,
                    parm.Common.Encoding,
                    parm.WalkOptions.ClearResultOnError
                );
                result = await snmpWalker.WalkV1V2(context, parm.Oid, ct).ConfigureAwait(false);
            }
            if (result.Variables.Any())
                return WalkResult.Factory.Ok(result.Variables.ToInterface(parm.Common.Encoding), result.FailError);
            return WalkResult.Factory.Fail(result.FailError);
        }

        private async Task<IWalkResult> WalkV3Async(WalkParm parm, IProtocolSettingsV3 settingsV3, CancellationToken ct)
        {
            // This option bypasses the walker entirely and uses the socket-based get-next loop
            // below.
            if (parm.WalkOptions.UseWalkByNextV3)
                return await WalkV3ByNextAsync(parm, settingsV3, ct).ConfigureAwait(false);

            BulkWalkV3Context context = new
            (
                parm.Common.EndPointAndOptions,
                parm.WalkOptions.BulkBatchSize,
                settingsV3,
                Lextm.SharpSnmpLib.Messaging.WalkMode.WithinSubtree,
                WalkRetry.DEFAULT,
                parm.WalkOptions.ClearResultOnError
            );
            WalkResultAndError result = await snmpWalker.BulkWalkV3(context, parm.Oid, ct).ConfigureAwait(false);
            if (result.Variables.Any())
                return WalkResult.Factory.Ok(result.Variables.ToInterface(parm.Common.Encoding), result.FailError);
            return WalkResult.Factory.Fail(result.FailError);
        }

        /// <summary>
        /// Sends one v3 get-next request per step, starting at parm.Oid and continuing from each
        /// returned OID. The loop ends when the agent reports endOfMibView, when no variable comes
        /// back, or when the returned OID leaves the subtree. The gathered variables are returned
        /// as Ok with a null error, and if there are none the walk fails.
        /// </summary>
        private async Task<IWalkResult> WalkV3ByNextAsync(WalkParm parm, IProtocolSettingsV3 settingsV3, CancellationToken ct)
        {
            IList<ISnmpVariable> variables = new List<ISnmpVariable>();
            // The starting OID's text is kept fixed for the subtree test, while oid advances with
            // each step.
            string startOid = parm.Oid.ToString();
            SnmpOid oid = parm.Oid;
            while (true)
            {
                IOptimizedSocket.GetParmV3 nextParm = new(parm.Common.EndPointAndOptions, oid, settingsV3, parm.Common.Encoding);
                Lextm.SharpSnmpLib.Messaging.ISnmpMessage? message = await optimizedSocket.GetNextV3(nextParm, ct).ConfigureAwait(false);
                // Only the first varbind is inspected. A null message does not match this pattern,
                // so it reaches the null check below.
                if (message?.Pdu().Variables.FirstOrDefault()?.Data.TypeCode is Lextm.SharpSnmpLib.SnmpType.EndOfMibView)
                {
                    if (variables.Any())
                        return WalkResult.Factory.Ok(variables, null);
                    else return WalkResult.Factory.Fail(null);
                }

                ISnmpVariable? result = message?.ToSnmpVariable(parm.Common.Encoding);
                // A null message or a response with no variable ends the walk with what was gathered,
                // or as a failure if nothing was.
                if (result is null)
                {
                    logger.LogDebug("No initial reportEnvelop in WalkV3ByNextAsync GetNextV3");
                    if (variables.Any())
                        return WalkResult.Factory.Ok(variables, null);
                    else return WalkResult.Factory.Fail(null);
                }

                // The trailing dot prevents false prefix matches: with start 1.3.6.1.2.1.1, the
                // reply 1.3.6.1.2.1.10.1 does not start with "1.3.6.1.2.1.1." and so ends the
                // walk.
                if (!result.ToDottedString().StartsWith(startOid + ".", StringComparison.Ordinal))
                {
                    if (variables.Any())
                        return WalkResult.Factory.Ok(variables, null);
                    else return WalkResult.Factory.Fail(null);
                }

                variables.Add(result);
                // The next request continues from the OID just returned.
                oid = SnmpOid.Factory.Create(result.ToDottedString());
            }
        }
    }
}

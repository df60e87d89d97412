/*
 * Builds the SendAndReceiveParm for each kind of SNMP request. Each builder creates a SharpSnmpLib
 * get, get-next, get-bulk or discovery message, wraps it in SnmpMessage, and pairs it with the
 * endpoint and an options selector. Get and get-next requests select the get send options, while
 * bulk requests select the bulk ones. The v3 builders also take a report message and a privacy
 * provider, which the injected finder looks up from the v3 settings. Request and message IDs come
 * from the library's Messenger counters, so every call produces a new ID.
 */
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.SharpSnmp.Priv;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using System.Collections.Generic;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized
{
    internal class SendAndReceiveParmFactory : ISendAndReceiveParmFactory
    {
        private readonly IPrivacyProviderFinder privacyProviderFinder;

        public SendAndReceiveParmFactory(IPrivacyProviderFinder privacyProviderFinder)
        {
            this.privacyProviderFinder = privacyProviderFinder;
        }

        /// <summary>
        /// The community and version come from the v1/v2 settings; the message factory creates the
        /// request, and the result is sent with the get send options.
        /// </summary>
        public SendAndReceiveParm GetV1V2(IOptimizedSocket.IGetParmV1V2 parm)
        {
            GetRequestMessage m = SharpSnmpMessageFactory.Create_GetRequestMessageV1V2
            (
                parm.SettingsV1V2.Version,
                parm.SettingsV1V2.Community.Value,
                parm.Oid
            );
            return new SendAndReceiveParm(parm.EndPointAndOptions, new SnmpMessage(m), OptionsSelector.SnmpGet);
        }

        public SendAndReceiveParm GetV3(IOptimizedSocket.IGetParmV3 parm, ISnmpMessage report)
        {
            GetRequestMessage m = SharpSnmpMessageFactory.Create_GetRequestMessageV3
            (
                parm.SettingsV3.Username.Value,
                parm.SettingsV3.ContextName.Value,
                parm.Oid,
                privacyProviderFinder.GetPrivacyProvider(parm.SettingsV3),
                report
            );
            return new SendAndReceiveParm(parm.EndPointAndOptions, new SnmpMessage(m), OptionsSelector.SnmpGet);
        }

        /// <summary>
        /// Builds a get-next request the same way GetV3 builds a get request, and likewise selects
        /// the get send options rather than the bulk ones.
        /// </summary>
        public SendAndReceiveParm GetNextV3(IOptimizedSocket.IGetParmV3 parm, ISnmpMessage report)
        {
            GetNextRequestMessage m = SharpSnmpMessageFactory.Create_GetNextRequestMessageV3
            (
                parm.SettingsV3.Username.Value,
                parm.SettingsV3.ContextName.Value,
                parm.Oid,
                privacyProviderFinder.GetPrivacyProvider(parm.SettingsV3),
                report
            );
            return new SendAndReceiveParm(parm.EndPointAndOptions, new SnmpMessage(m), OptionsSelector.SnmpGet);
        }

        public SendAndReceiveParm GetNextV1V2
        (
            IEndPointAndOptions endPointAndOptions,
            OctetString community,
            Variable nextOid,
            VersionCode versionCode
        )
        {
            // Only the OID of nextOid is carried over; a new Variable without a value is sent,
            // because a get-next request names OIDs only.
            var list = new List<Variable> { new(nextOid.Id) };
            var request = new GetNextRequestMessage
            (
                Messenger.NextRequestId,
                versionCode,
                community,
                list
            );
            return new SendAndReceiveParm(endPointAndOptions, new SnmpMessage(request), OptionsSelector.SnmpGet);
        }

        public SendAndReceiveParm GetBulkV2
        (
            IEndPointAndOptions endPointAndOptions,
            OctetString community,
            Variable nextOid,
            int maxRepetitions
        )
        {
            var list = new List<Variable> { new(nextOid.Id) };
            // Non-repeaters is 0, so the single listed OID is treated as repeating: with
            // maxRepetitions 10 the agent may answer with up to ten successor varbinds.
            var request = new GetBulkRequestMessage
            (
                Messenger.NextRequestId,
                VersionCode.V2,
                community,
                0,
                maxRepetitions,
                list
            );
            return new SendAndReceiveParm(endPointAndOptions, new SnmpMessage(request), OptionsSelector.SnmpBulk);
        }

        public SendAndReceiveParm GetBulkV3
        (
            IEndPointAndOptions endPointAndOptions,
            Variable nextOid,
            int maxRepetitions,
            IProtocolSettingsV3 protocolSettingsV3,
            ISnmpMessage report
        )
        {
            // Unlike the v2 bulk request, a v3 bulk request also needs a message ID, the user name
            // and context as OctetString, the privacy provider, the maximum message size and the
            // report.
            var privacyProvider = privacyProviderFinder.GetPrivacyProvider(protocolSettingsV3);
            var username = new OctetString(protocolSettingsV3.Username.Value);
            var context = new OctetString(protocolSettingsV3.ContextName.Value);
            var list = new List<Variable> { new(nextOid.Id) };
            var request = new GetBulkRequestMessage
            (
                VersionCode.V3,
                Messenger.NextMessageId,
                Messenger.NextRequestId,
                username,
                context,
                0,
                maxRepetitions,
                list,
                privacyProvider,
                Messenger.MaxMessageSize,
                report
            );
            return new SendAndReceiveParm(endPointAndOptions, new SnmpMessage(request), OptionsSelector.SnmpBulk);
        }

        /// <summary>
        /// Builds the library's discovery message for the given PDU type with fresh message and
        /// request IDs, and sends it with the get send options.
        /// </summary>
        public SendAndReceiveParm GetReport(IEndPointAndOptions endPointAndOptions, SnmpType snmpType)
        {
            var req = new Discovery
                (Messenger.NextMessageId, Messenger.NextRequestId, Messenger.MaxMessageSize, snmpType)
                .TheDiscoveryMessage;
            return new SendAndReceiveParm(endPointAndOptions, new SnmpMessage(req), OptionsSelector.SnmpGet);
        }
    }
}

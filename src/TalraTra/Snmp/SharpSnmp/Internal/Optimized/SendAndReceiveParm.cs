/*
 * Bundles endpoint, request and selector; Options picks the endpoint's send options matching the
 * selector.
 */
using TalraTra.Snmp.Definition;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized
{
    internal record struct SendAndReceiveParm(IEndPointAndOptions EndPointAndOptions, IMessage Request, OptionsSelector OptionsSelector)
    {
        public ISnmpSendToOption Options => EndPointAndOptions.SendToOptions.For(OptionsSelector);
    }
}

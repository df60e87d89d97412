/*
 * Adapts one SendAndReceiveParm to the IAddParm view that the pending-request table reads: the
 * target address, timeout, user registry and message id, plus the outgoing UDP request.
 */
using Lextm.SharpSnmpLib.Messaging;

using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;
internal class AddParm(SendAndReceiveParm parm) : IPendingRequestsForAllAgents.IAddParm
    {
    public SnmpAddress Address => parm.EndPointAndOptions.EndPoint.Address;
    public ISnmpTimeout Timeout => parm.Options.Timeout;
    public IUserRegistry UserRegistry => parm.Request.UserRegistry;
    public MessageId_Values MessageId => parm.Request.MessageId();
    /// <summary>
    /// Serializes the request again on every call and pairs the bytes with the endpoint they are
    /// sent to.
    /// </summary>
    public UdpRequest GetUdpRequest() => new(parm.Request.ToBytes(), parm.EndPointAndOptions.EndPoint);
    }

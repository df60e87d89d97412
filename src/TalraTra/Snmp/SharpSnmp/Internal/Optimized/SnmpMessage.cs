/*
 * Adapts a SharpSnmpLib message to IMessage by forwarding the ID, the bytes and the user registry
 * to it.
 */
using Lextm.SharpSnmpLib.Messaging;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized
{
    internal class SnmpMessage : IMessage
    {
        private ISnmpMessage snmpMessage;

        public SnmpMessage(ISnmpMessage snmpMessage)
        {
            this.snmpMessage = snmpMessage;
        }

        public int MessageId()
        {
            return snmpMessage.MessageId();
        }

        public byte[] ToBytes()
        {
            return snmpMessage.ToBytes();
        }

        /// <summary>
        /// Serializes the message again on every read, so callers needing both bytes and length
        /// should reuse one array.
        /// </summary>
        public int Length => ToBytes().Length;

        public IUserRegistry UserRegistry => snmpMessage.FindRequiredUserRegistry();

        public ISnmpMessage TheSnmpMessage => snmpMessage;
    }
}

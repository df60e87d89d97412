/*
 * Turns a received SNMP message into a get result for one OID, decoding any text with the given
 * encoding.
 */
using System.Text;
using Lextm.SharpSnmpLib.Messaging;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

internal interface IMessageToResultConverter
{
    IGetResult ToGetResult(ISnmpMessage message, SnmpOid oid, Encoding encoding);
}

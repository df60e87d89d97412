/*
 * Extension methods that turn an SnmpOid into SharpSnmpLib types through its dotted string: an
 * ObjectIdentifier, one Variable without a value, or a one-element list holding that Variable.
 */
using TalraTra.Snmp.Definition;
using Lextm.SharpSnmpLib;
using System.Collections.Generic;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized
{
    internal static class OidHelper
    {
        public static ObjectIdentifier ToObjectIdentifier(this SnmpOid oid) => new(oid.ToDottedString());

        public static IList<Variable> ToVarList(this SnmpOid oid) 
            => new List<Variable>() { new(new ObjectIdentifier(oid.ToDottedString())) };

        public static Variable ToVar(this SnmpOid oid)
            => new Variable(new ObjectIdentifier(oid.ToDottedString()));
    }
}

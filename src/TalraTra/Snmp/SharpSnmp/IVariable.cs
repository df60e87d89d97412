/*
 * Exposes one variable as its OID, raw encoded bytes and SNMP type code.
 */
using SyriVik.Snmp;
using Lextm.SharpSnmpLib;

namespace TalraTra.Snmp.SharpSnmp;

internal interface IVariable
{
    Oid Oid { get; }
    byte[] Bytes { get; }
    SnmpType TypeCode { get; }
}

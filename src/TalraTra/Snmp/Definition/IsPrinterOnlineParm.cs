using System.Collections.Generic;
using SyriVik.Snmp.Types;

namespace TalraTra.Snmp.Definition
{
    /// <summary>
    /// Parameters for IsPrinterOnline
    /// </summary>
    /// <param name="Common"> the common parameter for protocol, endpoint and options</param>
    /// <param name="Oids">the list of oid to query to get an online detection</param>
    public record IsPrinterOnlineParm(ICommonParm Common, IEnumerable<SnmpOid> Oids);
}

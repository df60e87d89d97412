using SyriVik.Snmp.Types;

namespace TalraTra.Snmp.Definition;

/// <summary>
/// Parameter class for GET operations.
/// </summary>
/// <param name="Common">Common parameters</param>
/// <param name="Oid">Oid</param>
/// <remarks>
/// Initializes a new instance of the <see cref="GetParm"/> class.
/// </remarks>
public record GetParm(ICommonParm Common, SnmpOid Oid);

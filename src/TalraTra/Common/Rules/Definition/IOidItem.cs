/*
 * Declares an OID entry tagged with the scan category it belongs to and an SNMP command type.
 */
using SyriVik.Snmp.Command;

namespace TalraTra.Common.Rules.Definition;

public enum ScanFunction
{
    Discovery,

    Meters,

    Supplies,

    Errors,

    Attributes,

    All,

    AllNotManaged,

    ZebraSettings,

    HpLfpOpenXml
}

public interface IOidItem
{
    ScanFunction Category { get; }

    string Oid { get; }

    SnmpCommandType CommandType { get; }
}

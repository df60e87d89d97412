namespace SyriVik.Snmp.Definition.Mib;

/// <summary>
/// OIDs of standard MIB objects (RFC 1213 IF-MIB).
/// </summary>
public static class OidRef
{
    public static class ifTable
    {
        public const string ifType = "1.3.6.1.2.1.2.2.1.3";
        public const string ifPhysAddress = "1.3.6.1.2.1.2.2.1.6";
    }
}

using System.Text;

namespace SyriVik.Snmp;

public static class SnmpVariableFactory
{
    /// <summary>
    /// bytes is the whole encoded value (tag, length, contents).
    /// </summary>
    public static ISnmpVariable CreateFromBytes(Oid oid, ReadOnlySpan<byte> bytes, Encoding encoding)
        => BerSnmpVariableFactory.CreateFromBytes(oid, bytes, encoding);
}

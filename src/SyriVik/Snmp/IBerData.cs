using System.Text;

namespace SyriVik.Snmp;

/// <summary>
/// An encoded value: its BER tag and the bytes of its contents (without tag and length).
/// </summary>
public interface IBerData
{
    SnmpDataType DataType { get; }

    ReadOnlySpan<byte> AsData();
}

/// <summary>
/// A variable binding: the OID and the whole encoded value (tag, length, contents).
/// </summary>
public interface ISnmpVariable : IBerData
{
    ReadOnlySpan<byte> AsBytes();

    string ToDottedString();

    ReadOnlySpan<char> ToDottedSpan();

    /// <summary>
    /// The text encoding of octet-string values.
    /// </summary>
    Encoding Encoding();
}

public interface IBerEncoder
{
    ReadOnlySpan<byte> AsInteger32(int value);
    ReadOnlySpan<byte> AsCounter32(uint value);
    ReadOnlySpan<byte> AsGauge32(uint value);
    ReadOnlySpan<byte> AsOctetString(string value, Encoding encoding);
    ReadOnlySpan<byte> AsOctetString(byte[] value);
    ReadOnlySpan<byte> AsTimeTick(uint value);
    ReadOnlySpan<byte> AsIPAddress(string value);
    ReadOnlySpan<byte> AsObjectIdentifier(string value);
}

public interface ISnmpVariableFactory
{
    ISnmpVariable CreateFromString(string oid, string value);

    ISnmpVariable CreateFromInt(string oid, int value);
}

using System.Net;
using System.Text;

namespace SyriVik.Snmp;

public static class SnmpVariableExtensions
{
    public static bool IsOctetString(this ISnmpVariable variable)
        => variable.DataType == SnmpDataType.OctetString;

    public static bool IsDataLenZero(this ISnmpVariable variable)
        => variable.AsData().Length == 0;

    /// <summary>
    /// The value's bytes in upper-case hex, joined by the separator when one is given.
    /// </summary>
    public static string ToHexString(this ISnmpVariable variable, char? separator = null)
    {
        var hex = Convert.ToHexString(variable.AsData());
        if (separator is null || hex.Length <= 2)
            return hex;
        var sb = new StringBuilder(hex.Length * 3 / 2);
        for (var i = 0; i < hex.Length; i += 2)
        {
            if (i > 0) sb.Append(separator.Value);
            sb.Append(hex, i, 2);
        }
        return sb.ToString();
    }

    /// <summary>
    /// The value as text: octet strings decoded with the variable's encoding, numbers in decimal,
    /// OIDs dotted, IP addresses dotted; empty for Null and the exception values.
    /// </summary>
    public static string AsString(this ISnmpVariable variable)
    {
        var data = variable.AsData();
        switch (variable.DataType)
        {
            case SnmpDataType.OctetString:
            case SnmpDataType.Opaque:
                return variable.Encoding().GetString(data);
            case SnmpDataType.Integer32:
                return variable.DataAsLong().ToString(System.Globalization.CultureInfo.InvariantCulture);
            case SnmpDataType.Counter32:
            case SnmpDataType.Gauge32:
            case SnmpDataType.TimeTicks:
            case SnmpDataType.Unsigned32:
            case SnmpDataType.Counter64:
                return ReadUnsigned(data).ToString(System.Globalization.CultureInfo.InvariantCulture);
            case SnmpDataType.IPAddress:
            case SnmpDataType.NetAddress:
                return data.Length == 4 ? new IPAddress(data).ToString() : Convert.ToHexString(data);
            case SnmpDataType.ObjectIdentifier:
                return DecodeOid(data);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// The number of an integer-type value (see BerDataExtensions.AsInteger); null for other types.
    /// </summary>
    public static long? GetValueAsInteger(this ISnmpVariable variable) => variable.AsInteger();

    /// <summary>
    /// Like AsString, but an octet string that is not printable text (text may end in NUL padding;
    /// only zero octets are no text) is given in hex: a MAC address colon-separated, others
    /// dash-separated.
    /// </summary>
    public static string GetValueAsString(this ISnmpVariable variable)
    {
        if (variable.IsOctetString() && !IsPrintable(variable.AsData()))
            return variable.ToHexString(variable.IsMacAddress() ? ':' : '-');
        return variable.AsString();
    }

    /// <summary>
    /// Six octets that are not all zero.
    /// </summary>
    public static bool IsMacAddress(this ISnmpVariable variable)
        => variable.IsOctetString() && variable.AsData().Length == 6 && MacAddress.TryCreate(variable.ToHexString('-')) != null;

    public static MacAddress ToMacAddress(this ISnmpVariable variable)
        => MacAddress.TryCreate(variable.ToHexString('-')) ?? throw new InvalidOperationException($"{variable.ToDottedString()} holds no MAC address");

    private static bool IsPrintable(ReadOnlySpan<byte> data)
    {
        data = data.TrimEnd((byte)0);
        if (data.IsEmpty)
            return false;
        foreach (var b in data)
        {
            if ((b < 0x20 && b != '\r' && b != '\n' && b != '\t') || b == 0x7f)
                return false;
        }
        return true;
    }

    private static ulong ReadUnsigned(ReadOnlySpan<byte> data)
    {
        ulong result = 0;
        foreach (var b in data)
            result = (result << 8) | b;
        return result;
    }

    /// <summary>
    /// The BER contents of an OBJECT IDENTIFIER in dotted form (X.690 8.19).
    /// </summary>
    internal static string DecodeOid(ReadOnlySpan<byte> data)
    {
        if (data.Length == 0)
            return string.Empty;
        var arcs = new List<ulong>();
        ulong value = 0;
        foreach (var b in data)
        {
            value = (value << 7) | (uint)(b & 0x7f);
            if ((b & 0x80) != 0)
                continue;
            if (arcs.Count == 0)
            {
                var first = value < 80 ? value / 40 : 2;
                arcs.Add(first);
                arcs.Add(value - first * 40);
            }
            else
            {
                arcs.Add(value);
            }
            value = 0;
        }
        return string.Join('.', arcs);
    }
}

namespace SyriVik.Snmp;

/// <summary>
/// BER encoder for sending base typ
/// </summary>
public class BerEncoder : IBerEncoder
{
	/// <summary>
    /// Gets the byte representation of the value
    /// </summary>
    /// <param name="orig">inth eorigin form</param>
    /// <param name="negative">whether the value is negative</param>
    /// <param name="snmpDataType">the type</param>
    /// <returns></returns>
    internal static ReadOnlySpan<byte> GetRawBytes(IEnumerable<byte> orig, bool negative, SnmpDataType snmpDataType)
    {
        // The input is little-endian as from BitConverter; it is trimmed, then reversed to
        // big-endian with the type and length in front.
        if (orig == null)
        {
            throw new ArgumentNullException(nameof(orig));
        }

        var pad = negative ? (byte)0xff : (byte)0;
        var expectedSignBit = negative ? (byte)0x80 : (byte)0;

        var bytes = new List<byte>(orig);
        // Redundant high bytes equal to the sign pad are dropped, keeping at least one byte, so 5
        // as an int shrinks to the single byte 05.
        while (bytes.Count > 1)
        {
            var value = bytes[^1];
            if (value != pad)
            {
                break;
            }
            bytes.RemoveAt(bytes.Count - 1);
        }

        // If the kept top byte's high bit disagrees with the sign, one pad byte is put back so the
        // value isn't read with the wrong sign: 200 becomes 00 C8.
        if ((bytes[^1] & 0x80) != expectedSignBit)
        {
            bytes.Add(pad);
        }

        // The length and tag are added last because Reverse moves them to the front; this short
        // form only holds lengths under 128, which four- or eight-byte inputs never reach.
        bytes.Add((byte)bytes.Count);
        bytes.Add((byte)snmpDataType);
        bytes.Reverse();
        return bytes.ToArray();
    }
    
    //https://docs.huihoo.com/apache/directory/java/mavibot-parent-1.0.0-m20.java-api/index-all.html
    private static ReadOnlySpan<byte> PayloadBytes(int length)
    {
        // Short lengths take one byte. Longer ones take 0x80 plus a count of big-endian bytes, so
        // 300 becomes 82 01 2C.
        if (length < 127)
        {
            return new byte[] { (byte)length };
        }

        var reversedLengthBytes = new byte[16];
        var i = 0;
        while(length > 0)
        {
            reversedLengthBytes[i++] = (byte)(length & 0xff);
            length >>= 8;
        };

        var resultBytes = new byte[1 + i];
        var x = 0;
        resultBytes[x++] = (byte)(0x80 | i);
        while(i > 0)
        {
            var b = reversedLengthBytes[--i];
            resultBytes[x++] = (byte)(b & 0xff);
        }

        return resultBytes;
    }

    private static byte[] Pack(byte[] data, SnmpDataType snmpDataType)
    {
        var payloadBytes = PayloadBytes(data.Length);
        var result = new byte[1 + payloadBytes.Length + data.Length];
        result[0] = (byte)snmpDataType;
        Array.Copy(payloadBytes.ToArray(), 0, result, 1, payloadBytes.Length);
        Array.Copy(data, 0, result, 1 + payloadBytes.Length, data.Length);
        return result;
    }

	#region NonStatic
	public ReadOnlySpan<byte> AsInteger32(int value)=> Integer32(value);

    /// <summary>
    /// Passing false keeps a value such as 0x80000000 unsigned by adding a leading zero byte.
    /// </summary>
    public ReadOnlySpan<byte> AsCounter32(uint value)=> GetRawBytes(BitConverter.GetBytes(value), false, SnmpDataType.Counter32);

    public ReadOnlySpan<byte> AsGauge32(uint value) => GetRawBytes(BitConverter.GetBytes(value), false, SnmpDataType.Gauge32);

    public ReadOnlySpan<byte> AsOctetString(string value, System.Text.Encoding encoding) => OctetString(value, encoding);

    public ReadOnlySpan<byte> AsOctetString(byte[] value) => OctetString(value);

    public ReadOnlySpan<byte> AsTimeTick(uint value) => GetRawBytes(BitConverter.GetBytes(value), false, SnmpDataType.TimeTicks);

    public ReadOnlySpan<byte> AsIPAddress(string value)
    {
        // A dotted IPv4 text must give at least four numbers each from 0 to 255, otherwise
        // byte.Parse or the indexing throws.
        var octets = value.Split('.').Select(p => byte.Parse(p)).ToArray();
        return new byte[] { (byte)SnmpDataType.IPAddress, 4, octets[0], octets[1], octets[2], octets[3] };
    }

    public ReadOnlySpan<byte> AsObjectIdentifier(string value)
    {
        // A lone "0" is handled here since the general path needs at least two arcs.
        if (value == "0")
        {
            return new byte[] { (byte)SnmpDataType.ObjectIdentifier, 1, 0 };
        }

        var items = value.Split('.').Select(p => uint.Parse(p)).ToArray();
        var encoded = new List<byte>();

        // The first two arcs share one subidentifier, 40*X+Y, so 1.3 becomes 43 and 2.100 becomes
        // 180 (81 34).
        encoded.AddRange(EncodeSubIdentifier(40 * items[0] + items[1]));

        for (var i = 2; i < items.Length; i++)
        {
            encoded.AddRange(EncodeSubIdentifier(items[i]));
        }

        return Pack(encoded.ToArray(), SnmpDataType.ObjectIdentifier);
    }
	#endregion NonStatic

	#region Static

	/// <summary>
    /// Returns an integer represented as a Integer32
    /// </summary>
    /// <param name="value">integer</param>
    /// <returns></returns>
    public static ReadOnlySpan<byte> Integer32(int value) => GetRawBytes(BitConverter.GetBytes(value), value < 0, SnmpDataType.Integer32);

    /// <summary>
    /// Returns a unsigned integer represented as a Counter32
    /// </summary>
    /// <param name="value">unsigned integer</param>
    /// <returns></returns>
    public static ReadOnlySpan<byte> Counter32(uint value) => GetRawBytes(BitConverter.GetBytes(value), value < 0, SnmpDataType.Counter32);

    /// <summary>
    /// Returns a unsigned integer represented as a Gauge32
    /// </summary>
    /// <param name="value">unsigned integer</param>
    /// <returns></returns>
    public static ReadOnlySpan<byte> Gauge32(uint value) => GetRawBytes(BitConverter.GetBytes(value), value < 0, SnmpDataType.Gauge32);

    /// <summary>
    /// Returns a string in the given encoding represented as a OctetString
    /// </summary>
    /// <param name="value">string</param>
    /// <param name="encoding">encoding of the string</param>
    /// <returns></returns>
    public static ReadOnlySpan<byte> OctetString(string value, System.Text.Encoding encoding) => Pack(encoding.GetBytes(value), SnmpDataType.OctetString);

    /// <summary>
    /// Returns a byte array represented as a OctetString
    /// </summary>
    /// <param name="value">byte array</param>
    /// <returns></returns>
    public static ReadOnlySpan<byte> OctetString(byte[] value) =>  Pack(value, SnmpDataType.OctetString);

 
    /// <summary>
    /// Returns a unsigned integer represented as a TimeTick
    /// </summary>
    /// <param name="value">unsigned integer</param>
    /// <returns></returns>
    public static ReadOnlySpan<byte> TimeTick(uint value) => new BerEncoder().AsTimeTick(value);

    /// <summary>
    /// Returns a Object ID represented as a ObjectIdentifier
    /// </summary>
    /// <param name="value">Object ID - i.e. 1.3.6.1.2</param>
    /// <returns></returns>
    public static ReadOnlySpan<byte> Oid(string value) => new BerEncoder().AsObjectIdentifier(value);

    /// <summary>
    /// Returns a IP Address represented as a IPAddress
    /// </summary>
    /// <param name="value">IP Address</param>
    /// <returns></returns>
    public static ReadOnlySpan<byte> IP(string value) => new BerEncoder().AsIPAddress(value);

	#endregion Static

	/// <summary>
	/// Base-128 with the continuation bit on every byte but the last, most significant group first:
	/// 300 encodes as 82 2C.
	/// </summary>
	internal static IEnumerable<byte> EncodeSubIdentifier(uint subIdentifier)
    {
        var output = new List<byte>(new[] { (byte)(subIdentifier & 0x7fu) });
        while ((subIdentifier = subIdentifier >> 7) > 0)
        {
            output.Add((byte)((subIdentifier & 0x7fu) | 0x80u));
        }

        output.Reverse();
        return output;
    }


}

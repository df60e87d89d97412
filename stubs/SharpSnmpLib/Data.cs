// Stand-in for Lextm.SharpSnmpLib (NuGet package not served here): the SNMP data types and their
// BER encoding (X.690, RFC 2578, RFC 3416), written from the agent's calls in TalraTra.Snmp.SharpSnmp.
using System.Net;
using System.Numerics;
using System.Text;

namespace Lextm.SharpSnmpLib;

/// <summary>
/// BER tags of SNMP values and PDUs.
/// </summary>
public enum SnmpType
{
    EndMarker = 0x00,
    Integer32 = 0x02,
    OctetString = 0x04,
    Null = 0x05,
    ObjectIdentifier = 0x06,
    Sequence = 0x30,
    IPAddress = 0x40,
    Counter32 = 0x41,
    Gauge32 = 0x42,
    TimeTicks = 0x43,
    Opaque = 0x44,
    NetAddress = 0x45,
    Counter64 = 0x46,
    Unsigned32 = 0x47,
    NoSuchObject = 0x80,
    NoSuchInstance = 0x81,
    EndOfMibView = 0x82,
    GetRequestPdu = 0xA0,
    GetNextRequestPdu = 0xA1,
    ResponsePdu = 0xA2,
    SetRequestPdu = 0xA3,
    TrapV1Pdu = 0xA4,
    GetBulkRequestPdu = 0xA5,
    InformRequestPdu = 0xA6,
    TrapV2Pdu = 0xA7,
    ReportPdu = 0xA8,
}

/// <summary>
/// The version field of a message: 0 for v1, 1 for v2c, 3 for v3.
/// </summary>
public enum VersionCode
{
    V1 = 0,
    V2 = 1,
    V3 = 3,
}

/// <summary>
/// The error-status of a PDU (RFC 3416).
/// </summary>
public enum ErrorCode
{
    NoError = 0,
    TooBig = 1,
    NoSuchName = 2,
    BadValue = 3,
    ReadOnly = 4,
    GenError = 5,
    NoAccess = 6,
    WrongType = 7,
    WrongLength = 8,
    WrongEncoding = 9,
    WrongValue = 10,
    NoCreation = 11,
    InconsistentValue = 12,
    ResourceUnavailable = 13,
    CommitFailed = 14,
    UndoFailed = 15,
    AuthorizationError = 16,
    NotWritable = 17,
    InconsistentName = 18,
}

public class SnmpException : Exception
{
    public SnmpException(string message) : base(message)
    {
    }

    public SnmpException(string message, Exception inner) : base(message, inner)
    {
    }
}

/// <summary>
/// One BER-encoded SNMP value.
/// </summary>
public interface ISnmpData
{
    SnmpType TypeCode { get; }

    /// <summary>
    /// Writes the whole encoding: tag, length, contents.
    /// </summary>
    void AppendBytesTo(Stream stream);
}

public static class SnmpDataExtension
{
    public static byte[] ToBytes(this ISnmpData data)
    {
        using var stream = new MemoryStream();
        data.AppendBytesTo(stream);
        return stream.ToArray();
    }
}

/// <summary>
/// Common base: a value is either built from a CLR value or decoded, in which case its original
/// bytes are written back unchanged (message hashes are taken over them).
/// </summary>
public abstract class SnmpData : ISnmpData
{
    private byte[]? raw;

    public abstract SnmpType TypeCode { get; }

    protected abstract byte[] Contents();

    internal void KeepRaw(byte[] bytes) => raw = bytes;

    public void AppendBytesTo(Stream stream)
    {
        if (raw != null)
        {
            stream.Write(raw);
            return;
        }
        Ber.Write(stream, (byte)TypeCode, Contents());
    }
}

public sealed class Integer32 : SnmpData, IEquatable<Integer32>
{
    private readonly int value;

    public Integer32(int value)
    {
        this.value = value;
    }

    public override SnmpType TypeCode => SnmpType.Integer32;

    public int ToInt32() => value;

    public ErrorCode ToErrorCode() => (ErrorCode)value;

    protected override byte[] Contents() => Ber.SignedContents(value);

    public bool Equals(Integer32? other) => other is not null && other.value == value;

    public override bool Equals(object? obj) => Equals(obj as Integer32);

    public override int GetHashCode() => value;

    public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
}

public sealed class OctetString : SnmpData, IEquatable<OctetString>
{
    private readonly byte[] bytes;

    public static readonly OctetString Empty = new(Array.Empty<byte>());

    public OctetString(string text) : this(Encoding.UTF8.GetBytes(text ?? ""))
    {
    }

    public OctetString(byte[] raw)
    {
        bytes = raw;
    }

    public override SnmpType TypeCode => SnmpType.OctetString;

    public byte[] GetRaw() => bytes;

    public string ToHexString() => Convert.ToHexString(bytes);

    public override string ToString() => Encoding.UTF8.GetString(bytes);

    protected override byte[] Contents() => bytes;

    public bool Equals(OctetString? other) => other is not null && bytes.AsSpan().SequenceEqual(other.bytes);

    public override bool Equals(object? obj) => Equals(obj as OctetString);

    public override int GetHashCode()
    {
        var hash = new HashCode();
        hash.AddBytes(bytes);
        return hash.ToHashCode();
    }

    public static bool operator ==(OctetString? left, OctetString? right) => left is null ? right is null : left.Equals(right);

    public static bool operator !=(OctetString? left, OctetString? right) => !(left == right);
}

public sealed class ObjectIdentifier : SnmpData, IEquatable<ObjectIdentifier>
{
    private readonly uint[] arcs;

    public ObjectIdentifier(string dotted)
    {
        var parts = dotted.Trim().TrimStart('.').Split('.');
        if (parts.Length < 2)
            throw new ArgumentException($"OID needs at least two arcs: '{dotted}'", nameof(dotted));
        arcs = parts.Select(p => uint.Parse(p, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    }

    public ObjectIdentifier(uint[] arcs)
    {
        this.arcs = arcs;
    }

    public override SnmpType TypeCode => SnmpType.ObjectIdentifier;

    public uint[] ToNumerical() => arcs;

    protected override byte[] Contents()
    {
        using var stream = new MemoryStream();
        WriteBase128(stream, arcs[0] * 40UL + arcs[1]);
        for (var i = 2; i < arcs.Length; i++)
            WriteBase128(stream, arcs[i]);
        return stream.ToArray();
    }

    private static void WriteBase128(Stream stream, ulong value)
    {
        Span<byte> buffer = stackalloc byte[10];
        var n = 0;
        do
        {
            buffer[n++] = (byte)(value & 0x7f);
            value >>= 7;
        } while (value > 0);
        for (var i = n - 1; i >= 0; i--)
            stream.WriteByte((byte)(buffer[i] | (i > 0 ? 0x80 : 0)));
    }

    internal static ObjectIdentifier Decode(ReadOnlySpan<byte> contents)
    {
        var result = new List<uint>();
        ulong value = 0;
        foreach (var b in contents)
        {
            value = (value << 7) | (uint)(b & 0x7f);
            if ((b & 0x80) != 0)
                continue;
            if (result.Count == 0)
            {
                var first = value < 80 ? value / 40 : 2;
                result.Add((uint)first);
                result.Add((uint)(value - first * 40));
            }
            else
            {
                result.Add((uint)value);
            }
            value = 0;
        }
        if (result.Count == 0)
            throw new SnmpException("empty object identifier");
        return new ObjectIdentifier(result.ToArray());
    }

    public override string ToString() => string.Join('.', arcs);

    public bool Equals(ObjectIdentifier? other) => other is not null && arcs.AsSpan().SequenceEqual(other.arcs);

    public override bool Equals(object? obj) => Equals(obj as ObjectIdentifier);

    public override int GetHashCode() => ToString().GetHashCode();

    public static bool operator ==(ObjectIdentifier? left, ObjectIdentifier? right) => left is null ? right is null : left.Equals(right);

    public static bool operator !=(ObjectIdentifier? left, ObjectIdentifier? right) => !(left == right);
}

/// <summary>
/// Any other value (Null, Counter32, Gauge32, TimeTicks, Counter64, IpAddress, Opaque, the v2
/// exception values...): its tag and contents.
/// </summary>
internal sealed class ScalarData : SnmpData
{
    private readonly SnmpType type;
    private readonly byte[] contents;

    public ScalarData(SnmpType type, byte[] contents)
    {
        this.type = type;
        this.contents = contents;
    }

    public override SnmpType TypeCode => type;

    protected override byte[] Contents() => contents;

    public override string ToString() => type switch
    {
        SnmpType.IPAddress when contents.Length == 4 => new IPAddress(contents).ToString(),
        SnmpType.Counter32 or SnmpType.Gauge32 or SnmpType.TimeTicks or SnmpType.Counter64 or SnmpType.Unsigned32
            => new BigInteger(contents, isUnsigned: true, isBigEndian: true).ToString(),
        _ => $"{type}: {Convert.ToHexString(contents)}"
    };

    public static readonly ScalarData Null = new(SnmpType.Null, Array.Empty<byte>());
}

public sealed class Sequence : SnmpData
{
    private readonly IList<ISnmpData> items;
    private readonly SnmpType type;
    private byte[]? lengthBytes;

    public Sequence(IEnumerable<ISnmpData> items) : this(SnmpType.Sequence, items)
    {
    }

    internal Sequence(SnmpType type, IEnumerable<ISnmpData> items)
    {
        this.type = type;
        this.items = items.ToList();
    }

    public override SnmpType TypeCode => type;

    public int Length => items.Count;

    public ISnmpData this[int index] => items[index];

    internal void KeepLengthBytes(byte[] bytes) => lengthBytes = bytes;

    /// <summary>
    /// The length octets as received (or as this encoder writes them).
    /// </summary>
    public byte[] GetLengthBytes() => lengthBytes ?? Ber.LengthBytes(Contents().Length);

    protected override byte[] Contents()
    {
        using var stream = new MemoryStream();
        foreach (var item in items)
            item.AppendBytesTo(stream);
        return stream.ToArray();
    }
}

public sealed class Variable
{
    public Variable(ObjectIdentifier id, ISnmpData? data = null)
    {
        Id = id;
        Data = data ?? ScalarData.Null;
    }

    public ObjectIdentifier Id { get; }

    public ISnmpData Data { get; }

    public override string ToString() => $"{Id} = {Data}";

    internal Sequence ToSequence() => new([Id, Data]);
}

/// <summary>
/// Decodes BER values.
/// </summary>
public static class DataFactory
{
    /// <summary>
    /// Reads one value whose tag byte (first) was already read from the stream.
    /// </summary>
    public static ISnmpData CreateSnmpData(int first, Stream stream)
    {
        if (first < 0)
            throw new SnmpException("no data");
        var (length, lengthBytes) = Ber.ReadLength(stream);
        var contents = new byte[length];
        stream.ReadExactly(contents);
        var data = Create((SnmpType)first, contents, lengthBytes);
        if (data is SnmpData snmpData)
        {
            var raw = new byte[1 + lengthBytes.Length + length];
            raw[0] = (byte)first;
            lengthBytes.CopyTo(raw, 1);
            contents.CopyTo(raw, 1 + lengthBytes.Length);
            snmpData.KeepRaw(raw);
        }
        return data;
    }

    public static ISnmpData CreateSnmpData(byte[] buffer)
    {
        using var stream = new MemoryStream(buffer);
        return CreateSnmpData(stream.ReadByte(), stream);
    }

    private static ISnmpData Create(SnmpType type, byte[] contents, byte[] lengthBytes)
    {
        switch (type)
        {
            case SnmpType.Integer32:
                return new Integer32(Ber.ReadSigned(contents));
            case SnmpType.OctetString:
                return new OctetString(contents);
            case SnmpType.ObjectIdentifier:
                return ObjectIdentifier.Decode(contents);
            case SnmpType.Sequence:
                var sequence = new Sequence(ReadAll(contents));
                sequence.KeepLengthBytes(lengthBytes);
                return sequence;
            case SnmpType.GetRequestPdu:
            case SnmpType.GetNextRequestPdu:
            case SnmpType.ResponsePdu:
            case SnmpType.SetRequestPdu:
            case SnmpType.GetBulkRequestPdu:
            case SnmpType.InformRequestPdu:
            case SnmpType.TrapV2Pdu:
            case SnmpType.ReportPdu:
                return Pdu.Decode(type, ReadAll(contents));
            default:
                if (((int)type & 0x20) != 0)
                    throw new SnmpException($"unsupported constructed type 0x{(int)type:X2}");
                return new ScalarData(type, contents);
        }
    }

    private static List<ISnmpData> ReadAll(byte[] contents)
    {
        var list = new List<ISnmpData>();
        using var stream = new MemoryStream(contents);
        int first;
        while ((first = stream.ReadByte()) != -1)
            list.Add(CreateSnmpData(first, stream));
        return list;
    }
}

/// <summary>
/// Definite-length TLV helpers (X.690 8.1).
/// </summary>
internal static class Ber
{
    public static byte[] LengthBytes(int length)
    {
        if (length < 0x80)
            return [(byte)length];
        var n = length > 0xFFFFFF ? 4 : length > 0xFFFF ? 3 : length > 0xFF ? 2 : 1;
        var result = new byte[n + 1];
        result[0] = (byte)(0x80 | n);
        for (var i = n; i > 0; i--, length >>= 8)
            result[i] = (byte)(length & 0xff);
        return result;
    }

    public static (int Length, byte[] LengthBytes) ReadLength(Stream stream)
    {
        var first = stream.ReadByte();
        if (first < 0)
            throw new SnmpException("truncated length");
        if (first < 0x80)
            return (first, [(byte)first]);
        var n = first & 0x7f;
        if (n == 0 || n > 4)
            throw new SnmpException("unsupported length form");
        var bytes = new byte[n + 1];
        bytes[0] = (byte)first;
        stream.ReadExactly(bytes, 1, n);
        var length = 0;
        for (var i = 1; i <= n; i++)
            length = (length << 8) | bytes[i];
        if (length < 0 || length > stream.Length - stream.Position)
            throw new SnmpException("length beyond the data");
        return (length, bytes);
    }

    public static void Write(Stream stream, byte tag, ReadOnlySpan<byte> contents)
    {
        stream.WriteByte(tag);
        stream.Write(LengthBytes(contents.Length));
        stream.Write(contents);
    }

    /// <summary>
    /// Two's complement, big-endian, fewest octets.
    /// </summary>
    public static byte[] SignedContents(long value) => new BigInteger(value).ToByteArray(isUnsigned: false, isBigEndian: true);

    public static int ReadSigned(ReadOnlySpan<byte> contents)
    {
        if (contents.Length == 0 || contents.Length > 5)
            throw new SnmpException("bad integer length");
        return unchecked((int)(long)new BigInteger(contents, isUnsigned: false, isBigEndian: true));
    }
}

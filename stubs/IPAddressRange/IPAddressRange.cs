// Stand-in for the NuGet package IPAddressRange (namespace NetTools; not served here): an IPv4 or
// IPv6 address range, parsed from "address", "address/prefix-length" or "address/dotted-mask",
// with the members DiscoverySubnets (006) calls.
using System.Net;
using System.Numerics;

namespace NetTools;

/// <summary>
/// The addresses from Begin to End; equal when both ends are equal. A single address has Begin and
/// End as one object.
/// </summary>
public sealed class IPAddressRange : IEquatable<IPAddressRange>
{
    public IPAddressRange(IPAddress begin, IPAddress end)
    {
        if (begin.AddressFamily != end.AddressFamily)
            throw new ArgumentException("both ends must be of one address family");
        Begin = begin;
        End = end;
    }

    public IPAddress Begin { get; }

    public IPAddress End { get; }

    /// <summary>
    /// "192.168.1.10" (one address), "192.168.1.0/24" or "192.168.1.0/255.255.255.0" (the network
    /// the address is in). Throws FormatException for anything else.
    /// </summary>
    public static IPAddressRange Parse(string text)
    {
        var parts = text.Trim().Split('/');
        if (parts.Length > 2 || !IPAddress.TryParse(parts[0], out var address))
            throw new FormatException($"Not an IP address range: '{text}'");
        if (parts.Length == 1)
            return new IPAddressRange(address, address);
        var bits = address.GetAddressBytes().Length * 8;
        int prefix;
        if (IPAddress.TryParse(parts[1], out var mask) && parts[1].Contains('.'))
        {
            prefix = PrefixOf(mask, bits) ?? throw new FormatException($"Not a network mask: '{parts[1]}'");
        }
        else if (!int.TryParse(parts[1], out prefix) || prefix < 0 || prefix > bits)
        {
            throw new FormatException($"Not a prefix length: '{parts[1]}'");
        }
        var value = ToNumber(address);
        var hostMask = (BigInteger.One << (bits - prefix)) - 1;
        var begin = value & ~hostMask & ((BigInteger.One << bits) - 1);
        return new IPAddressRange(ToAddress(begin, bits), ToAddress(begin | hostMask, bits));
    }

    /// <summary>
    /// "network/prefix-length"; throws FormatException when the range is no CIDR block.
    /// </summary>
    public string ToCidrString()
    {
        var bits = Begin.GetAddressBytes().Length * 8;
        var begin = ToNumber(Begin);
        var size = ToNumber(End) - begin + 1;
        var hostBits = (int)(size.GetBitLength() - 1);
        if (size.Sign <= 0 || !size.IsPowerOfTwo || (begin & (size - 1)) != 0)
            throw new FormatException($"{Begin}-{End} is not a CIDR block");
        return $"{Begin}/{bits - hostBits}";
    }

    private static int? PrefixOf(IPAddress mask, int bits)
    {
        var value = ToNumber(mask);
        var inverted = ((BigInteger.One << bits) - 1) ^ value;
        if (!(inverted + 1).IsPowerOfTwo)
            return null;
        return bits - (int)((inverted + 1).GetBitLength() - 1);
    }

    private static BigInteger ToNumber(IPAddress address) => new(address.GetAddressBytes(), isUnsigned: true, isBigEndian: true);

    private static IPAddress ToAddress(BigInteger value, int bits)
    {
        var bytes = new byte[bits / 8];
        var raw = value.ToByteArray(isUnsigned: true, isBigEndian: true);
        raw.CopyTo(bytes, bytes.Length - raw.Length);
        return new IPAddress(bytes);
    }

    public bool Equals(IPAddressRange? other) => other is not null && Begin.Equals(other.Begin) && End.Equals(other.End);

    public override bool Equals(object? obj) => Equals(obj as IPAddressRange);

    public override int GetHashCode() => HashCode.Combine(Begin, End);

    public override string ToString() => Begin.Equals(End) ? Begin.ToString() : $"{Begin}-{End}";
}

// Stand-in for the IPAddressRange package (namespace NetTools), which the registry here does not
// serve: only the members the agent calls, written from those callers.
using System.Collections;
using System.Net;

namespace NetTools;

/// <summary>
/// A contiguous range of IPv4 or IPv6 addresses, from Begin to End inclusive.
/// </summary>
public sealed class IPAddressRange : IEnumerable<IPAddress>, IEquatable<IPAddressRange>
{
    public IPAddressRange(IPAddress begin, IPAddress end)
    {
        if (begin.AddressFamily != end.AddressFamily || Compare(begin, end) > 0)
        {
            throw new ArgumentException($"Invalid range {begin} - {end}");
        }

        Begin = begin;
        End = end;
    }

    public IPAddress Begin { get; }
    public IPAddress End { get; }

    /// <summary>
    /// Accepts "address", "begin-end", "address/prefix length" and "address/mask".
    /// </summary>
    public static IPAddressRange Parse(string text)
    {
        text = text.Trim();
        var dash = text.IndexOf('-');
        if (dash > 0)
        {
            return new IPAddressRange(IPAddress.Parse(text[..dash].Trim()), IPAddress.Parse(text[(dash + 1)..].Trim()));
        }

        var slash = text.IndexOf('/');
        if (slash < 0)
        {
            var address = IPAddress.Parse(text);
            return new IPAddressRange(address, address);
        }

        var network = IPAddress.Parse(text[..slash]);
        var maskText = text[(slash + 1)..];
        var mask = maskText.Contains('.') || maskText.Contains(':')
            ? IPAddress.Parse(maskText).GetAddressBytes()
            : Mask(int.Parse(maskText), network.GetAddressBytes().Length);
        var bytes = network.GetAddressBytes();
        var begin = bytes.Select((b, i) => (byte)(b & mask[i])).ToArray();
        var end = bytes.Select((b, i) => (byte)(b | ~mask[i])).ToArray();
        return new IPAddressRange(new IPAddress(begin), new IPAddress(end));
    }

    public bool Contains(IPAddress address) =>
        address.AddressFamily == Begin.AddressFamily && Compare(Begin, address) <= 0 && Compare(address, End) <= 0;

    /// <summary>
    /// The range as "network/prefix length"; a range that is no CIDR block gives an exception.
    /// </summary>
    public string ToCidrString()
    {
        var begin = Begin.GetAddressBytes();
        var end = End.GetAddressBytes();
        var prefix = 0;
        while (prefix < begin.Length * 8 && Bit(begin, prefix) == Bit(end, prefix))
        {
            prefix++;
        }

        for (var i = prefix; i < begin.Length * 8; i++)
        {
            if (Bit(begin, i) != 0 || Bit(end, i) != 1)
            {
                throw new FormatException($"{this} is not a CIDR block");
            }
        }

        return $"{Begin}/{prefix}";
    }

    public IEnumerator<IPAddress> GetEnumerator()
    {
        var current = Begin.GetAddressBytes();
        var end = End.GetAddressBytes();
        while (true)
        {
            yield return new IPAddress(current);
            if (current.SequenceEqual(end))
            {
                yield break;
            }

            for (var i = current.Length - 1; i >= 0 && ++current[i] == 0; i--)
            {
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public bool Equals(IPAddressRange? other) => other is not null && Begin.Equals(other.Begin) && End.Equals(other.End);
    public override bool Equals(object? obj) => Equals(obj as IPAddressRange);
    public override int GetHashCode() => HashCode.Combine(Begin, End);
    public override string ToString() => Begin.Equals(End) ? Begin.ToString() : $"{Begin}-{End}";

    private static int Bit(byte[] bytes, int index) => (bytes[index / 8] >> (7 - index % 8)) & 1;

    private static byte[] Mask(int prefix, int length)
    {
        if (prefix < 0 || prefix > length * 8)
        {
            throw new FormatException($"Invalid prefix length {prefix}");
        }

        return Enumerable.Range(0, length)
            .Select(i => (byte)(prefix >= (i + 1) * 8 ? 0xFF : prefix <= i * 8 ? 0 : 0xFF << (8 - prefix % 8)))
            .ToArray();
    }

    private static int Compare(IPAddress a, IPAddress b)
    {
        var x = a.GetAddressBytes();
        var y = b.GetAddressBytes();
        for (var i = 0; i < x.Length; i++)
        {
            if (x[i] != y[i])
            {
                return x[i].CompareTo(y[i]);
            }
        }

        return 0;
    }
}

/*
 * Decides whether a URL string points to a host under syrivik.com. IsSyriVikDomain runs its checks
 * in order and stops at the first failure. First the raw string is screened for bad percent
 * escapes, control characters, unusual whitespace and bidirectional controls. Then it is parsed as
 * an absolute URI, and its host is checked label by label, screened for invisible characters and
 * matched against the domain pattern. Only the host is tested, so scheme, port and path don't
 * affect the result.
 */
using System.Text.RegularExpressions;

namespace TalraTra.Client.Utilities;

public static class DomainVerifier
{
    public static bool IsSyriVikDomain(string url)
    {
        if (!IsValidUrl(url))
            return false;

        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            return false;

        if (!AreHostLabelsValid(uri.Host))
            return false;

        if (HostContainsDangerousUnicode(uri.Host))
            return false;

        return IsSyriVikHost(uri.Host);
    }

    static bool ContainsDangerousUnicode(string input)
    {
        if (string.IsNullOrEmpty(input))
            return false;

        int[] dangerousUnicodeChars =
        {
            0x200E, 0x200F, 0x202A, 0x202B, 0x202C, 0x202D, 0x202E, // Bidirectional controls
            0x2066, 0x2067, 0x2068, 0x2069                         // Isolate controls
        };

        foreach (char c in input)
        {
            if (dangerousUnicodeChars.Contains(c))
                return true;
        }

        return false;
    }
    static bool HasInvalidPercentEncoding(string input)
    {
        if (string.IsNullOrEmpty(input))
            return false;

        for (int i = 0; i < input.Length; i++)
        {
            if (input[i] == '%')
            {
                // A '%' needs two more characters after it. In "a%4" the '%' is at index 1, and 1
                // + 2 = 3 is not below the length 3, so the string is rejected.
                if (i + 2 >= input.Length)
                    return true;

                if (!Uri.IsHexDigit(input[i + 1]) || !Uri.IsHexDigit(input[i + 2]))
                    return true;

                i += 2; // Skip next two chars as we already checked
            }
        }

        return false;
    }

    static bool IsValidUrl(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
            return false;

        if (HasInvalidPercentEncoding(url))
            return false;

        // Tabs, newlines and other control characters are rejected here. The next check then
        // rejects any remaining whitespace except the plain space.
        if (url.Any(c => char.IsControl(c)))
            return false;

        // Check for whitespace other than plain spaces
        if (url.Any(c => char.IsWhiteSpace(c) && c != ' '))
            return false;

        if (ContainsDangerousUnicode(url))
            return false;

        return true;
    }

    static bool AreHostLabelsValid(string host)
    {
        var labels = host.Split('.');
        foreach (var label in labels)
        {
            // Empty labels reject "a..b" and a trailing dot as in "syrivik.com."; 63 is the DNS
            // limit for a label.
            if (label.Length == 0 || label.Length > 63)
                return false;

            if (label.StartsWith('-') || label.EndsWith('-'))
                return false;
        }

        return true;
    }

    static bool HostContainsDangerousUnicode(string host)
    {
        var normalized = host.ToLowerInvariant();

        foreach (char c in normalized)
        {
            if (char.IsControl(c)) // catches ASCII controls
                return true;

            // Dangerous Unicode static char ranges
            if ((c >= '\u200B' && c <= '\u200F') || // Zero-width spaces, bidi controls, left-to-right and right-to-left marks
                (c >= '\u202A' && c <= '\u202E') || // Bi-directional formatting overrides
                (c >= '\u2066' && c <= '\u2069') || // Bi-directional isolates
                c == '\u00A0' ||                   // non-breaking space
                c == '\u00AD' ||                   // soft hyphen
                c == '\uFEFF')                     // byte order mark
                return true;
        }

        return false;
    }

    static bool IsSyriVikHost(string host)
    {
        // The anchors force the host to end in syrivik.com after zero or more labels that each end
        // in a dot. So "syrivik.com" and "a.b.syrivik.com" match, but "notsyrivik.com" does not.
        var regex = new Regex(@"^([a-z0-9-]+\.)*syrivik\.com$", RegexOptions.IgnoreCase);
        return regex.IsMatch(host);
    }
}

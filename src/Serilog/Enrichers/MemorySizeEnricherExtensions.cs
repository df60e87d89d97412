/*
 * Formats a signed byte count in 1024-based units with one decimal place.
 */
using System;

namespace Serilog.Enrichers;

internal static class MemorySizeEnricherExtensions
{
    public static string ByteCountToString(this long byteCount)
    {
        var suffixes = new[] { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

        // Zero is returned early because Math.Log(0) gives negative infinity.
        if (byteCount == 0) return "0" + suffixes[0];

        var absoluteBytes = Math.Abs(byteCount);

        // E.g. 1536 gives a base-1024 log of about 1.06, so the index is 1, and 1536/1024 = 1.5
        // yields "1.5KB".
        var suffixIndex = Convert.ToInt32(Math.Floor(Math.Log(absoluteBytes, 1024)));
        var digit = Math.Round(absoluteBytes / Math.Pow(1024, suffixIndex), 1);

        return (Math.Sign(byteCount) * digit).ToString("0.0") + suffixes[suffixIndex];
    }
}

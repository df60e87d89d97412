/*
 * String helpers for removing surrounding quotes and choosing between a serial number and a MAC
 * address.
 */
using System.Diagnostics.CodeAnalysis;

namespace TalraTra.Snmp.Definition;

public static class StringHelper
{
    [return: NotNullIfNotNull(nameof(input))]
    public static string? RemoveStartingAndEndingQuotes(string? input)
    {
        if (input != null)
        {
            input = input.Trim();

            // Only one outer pair of quotes is removed, then the text is trimmed again. A single
            // quote character (length 1) is kept, and unquoted input still comes back trimmed.
            if (input.Length > 1 && input.StartsWith("\"") && input.EndsWith("\""))
            {
                return input[1..^1].Trim();
            }
        }

        return input;
    }

    public static string? GetSerialNumberOrMacAddress(string? serialNumber, string? macAddress)
    {
        // A null, empty or whitespace-only serial number falls back to the MAC address, which may
        // itself be null.
        return string.IsNullOrWhiteSpace(serialNumber) ? macAddress : serialNumber;
    }
}

/*
 * Validates and normalises MAC address text: six two-digit hex groups separated by colons or
 * hyphens, possibly mixed, stored hyphen-separated in upper case; anything else yields null.
 */
using System.Text.RegularExpressions;

namespace SyriVik.Snmp;

public class MacAddress
{
	private MacAddress(string value)
    {
        Value = value;
    }

    public string Value { get; }

    public static MacAddress? TryCreate(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        value = value.Replace(":", "-");

        Regex r = new Regex("^([a-fA-F0-9]{2}[-]){5}([0-9A-Fa-f]{2})$");
        if (!r.IsMatch(value))
        {
            return null;
        }

        // The all-zero address is rejected like malformed input.
        if (value == "00-00-00-00-00-00")
        {
            return null;
        }

        return new MacAddress(value.ToUpper());
    }

    /// <summary>
    /// Skips all validation and normalisation.
    /// </summary>
    public static MacAddress CreateForTest(string value)
    {
        return new MacAddress(value);
    }


}

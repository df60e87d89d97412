using System.Text;
using SyriVik.Snmp;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.Snmp;

/// <summary>
/// Turns the variables read from a printer into the values stored and uploaded.
/// </summary>
public static class SnmpHelpers
{
    /// <summary>
    /// One value per variable: its dotted OID and its text (MAC addresses and binary octet strings in hex).
    /// </summary>
    public static List<OidValue> FormatVariables(IList<ISnmpVariable> variables)
        => variables.Select(v => new OidValue(v.ToDottedString(), v.GetValueAsString())).ToList();

    /// <summary>
    /// An octet string as text in the configuration's encoding, cut at the first NUL (HP printers
    /// pad their texts with NULs); other types as the library prints them.
    /// </summary>
    public static string ConvertFromHexToString(ISnmpVariable variable, bool isHp, string contentType)
    {
        if (!variable.IsOctetString())
        {
            return variable.AsString();
        }

        var text = GetEncoding(contentType).GetString(variable.AsData());
        return isHp && text.IndexOf('\0') is var nul and >= 0 ? text[..nul] : text.Trim('\0');
    }

    private static Encoding GetEncoding(string contentType)
    {
        try
        {
            return string.IsNullOrEmpty(contentType) ? Encoding.UTF8 : Encoding.GetEncoding(contentType);
        }
        catch (ArgumentException)
        {
            return Encoding.UTF8;
        }
    }
}
